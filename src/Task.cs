/// <summary>
/// 每日任务(id 0-7)或宝箱(id 8-10)
/// </summary>
public class Task
{
    public enum TaskStatus
    {
        //未达成
        UNREACHED = 0,
        //已达成未领取
        UNFINISHED = 1,
        //已领取
        COMPLETED = 2,
    }

    public int id;
    /// <summary>
    /// 0累计金币 1通关次数 2宝箱
    /// </summary>
    public int type;
    public string des;
    public int neededCount;
    //金币奖励
    public int reward;
    //奖牌积分
    public int score;
    //奖励图标, 3为宝箱组合奖励
    public int rewardType;
    /// <summary>
    /// 宝箱内容: 金币, 道具数量, "类型-数量"
    /// </summary>
    public string[] packReward;
    public int curProgress;
    public TaskStatus curStatus;

    public Task(int id, int type, string des, int neededCount, int reward, int score, int rewardType, string[] packReward)
    {
        this.id = id;
        this.type = type;
        this.des = des;
        this.neededCount = neededCount;
        this.reward = reward;
        this.score = score;
        this.rewardType = rewardType;
        this.packReward = packReward;
        curProgress = 0;
        curStatus = TaskStatus.UNREACHED;
    }
}
