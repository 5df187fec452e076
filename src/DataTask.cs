/*
 * Holds the daily tasks from the Task file, their progress and state, and the day's medal score.
 * Progress comes from three feeds: CoinGain for type 0, LevelPass for type 1, and the medal score
 * for type 2 chests. A task moves from UNREACHED to UNFINISHED when its goal is met and to
 * COMPLETED when its reward is taken; every change is saved at once, and DailyReset clears it all
 * for a new day.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每日任务和积分宝箱, 每天刷新
/// </summary>
public class DataTask
{
    static Dictionary<int, Task> dailyTaskDic = new Dictionary<int, Task>();
    public static Dictionary<int, Task> DailyTaskDic { get { return dailyTaskDic; } }

    static int dailyTaskScore = 0;
    /// <summary>
    /// 当天奖牌积分 0-100
    /// </summary>
    public static int DailyTaskScore { get { return dailyTaskScore; } }

    //当天开始时的累计金币
    static int coinBase = 0;
    //宝箱里的道具: 磁铁
    const int packPropID = 203;

    public static void Init()
    {
        string jsonStr = DataHelper.ReadFile("Task");
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(jsonStr);

        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable table = (Hashtable)arr[i];
            int id = int.Parse(table["id"].ToString());
            int type = int.Parse(table["type"].ToString());
            string des = table["des"].ToString();
            int neededCount = int.Parse(table["neededCount"].ToString());
            int reward = int.Parse(table["reward"].ToString());
            int score = int.Parse(table["score"].ToString());
            int rewardType = int.Parse(table["rewardType"].ToString());
            // packReward has the form coins/count/id-num and is read only for type 2 tasks;
            // "100/2/0-0" gives 100 coins, 2 magnets and no extra prop.
            string[] packReward = table["packReward"].ToString().Split('/');

            dailyTaskDic.Add(id, new Task(id, type, des, neededCount, reward, score, rewardType, packReward));
        }

        dailyTaskScore = DataHelper.LoadInt("dailyTaskScore", 0);
        coinBase = DataHelper.LoadInt("dailyTaskCoinBase", 0);
        //id: 进度&状态
        string dataStr = DataHelper.LoadString("localDataTask", string.Empty);
        if (!string.IsNullOrEmpty(dataStr))
        {
            Hashtable localData = (Hashtable)MiniJSON.jsonDecode(dataStr);
            foreach (DictionaryEntry item in localData)
            {
                // Saved entries are "progress&status" keyed by task id, with status stored as the
                // enum's number.
                string[] states = item.Value.ToString().Split('&');
                Task task = dailyTaskDic[int.Parse(item.Key.ToString())];
                task.curProgress = int.Parse(states[0]);
                task.curStatus = (Task.TaskStatus)int.Parse(states[1]);
            }
        }
    }

    static void Save()
    {
        Hashtable table = new Hashtable();
        foreach (KeyValuePair<int, Task> item in dailyTaskDic)
        {
            // Written in the same progress&status form that Init reads back, such as 3&1.
            table.Add(item.Key, item.Value.curProgress + "&" + (int)item.Value.curStatus);
        }
        DataHelper.Save("localDataTask", MiniJSON.jsonEncode(table));
        DataHelper.Save("dailyTaskScore", dailyTaskScore);
        DataHelper.Save("dailyTaskCoinBase", coinBase);
    }

    public static Task GetDailyTask(int id)
    {
        return dailyTaskDic[id];
    }

    /// <summary>
    /// 每日刷新: 进度、状态和积分清零, 金币从当前累计重新计算
    /// </summary>
    public static void DailyReset()
    {
        foreach (KeyValuePair<int, Task> item in dailyTaskDic)
        {
            item.Value.curProgress = 0;
            item.Value.curStatus = Task.TaskStatus.UNREACHED;
        }
        dailyTaskScore = 0;
        // Takes the saved totalCoin as the day's starting point, so coin tasks count only what is
        // earned from now on.
        coinBase = DataHelper.LoadInt("totalCoin", 0);
        Save();
    }

    /// <summary>
    /// 累计金币变化
    /// </summary>
    public static void CoinGain(int totalCoin)
    {
        // Progress is the total passed in minus the day's base, so a total of 1500 against a base
        // of 1200 counts 300.
        Progress(0, totalCoin - coinBase);
    }

    /// <summary>
    /// 通关一次
    /// </summary>
    public static void LevelPass()
    {
        foreach (KeyValuePair<int, Task> item in dailyTaskDic)
        {
            // Each pass adds one to every level task that is still unreached; reached tasks are
            // left alone.
            if (item.Value.type == 1 && item.Value.curStatus == Task.TaskStatus.UNREACHED)
            {
                item.Value.curProgress++;
                Reach(item.Value);
            }
        }
        Save();
    }

    static void Progress(int type, int value)
    {
        foreach (KeyValuePair<int, Task> item in dailyTaskDic)
        {
            if (item.Value.type == type && item.Value.curStatus == Task.TaskStatus.UNREACHED)
            {
                // Progress is set rather than added and is capped at the goal, so 350 against a
                // goal of 300 shows 300.
                item.Value.curProgress = Mathf.Min(value, item.Value.neededCount);
                Reach(item.Value);
            }
        }
        Save();
    }

    static void Reach(Task task)
    {
        // Only meeting the goal changes state; progress below it leaves the task UNREACHED.
        if (task.curProgress >= task.neededCount)
        {
            task.curStatus = Task.TaskStatus.UNFINISHED;
        }
    }

    /// <summary>
    /// 领取任务金币或宝箱内容, 加积分, 积分够的宝箱变为可领取
    /// </summary>
    public static void ReceiveDailyTaskReward(int id)
    {
        // The task is marked COMPLETED without checking its current state, so callers should only
        // offer tasks that are UNFINISHED.
        Task task = dailyTaskDic[id];
        task.curStatus = Task.TaskStatus.COMPLETED;

        if (task.type == 2)
        {
            // Chest reward: coins from the first field, magnets from the second when it is above
            // zero, and a prop from the third when its id is not 0.
            Player.ModifyCoin(int.Parse(task.packReward[0]));
            int propCount = int.Parse(task.packReward[1]);
            if (propCount > 0)
            {
                DataProp.GetAeward(new Prop(packPropID, "磁铁", propCount));
            }
            string[] str = task.packReward[2].Split('-');
            if (int.Parse(str[0]) != 0)
            {
                DataProp.GetAeward(new Prop(int.Parse(str[0]), string.Empty, int.Parse(str[1])));
            }
        }
        else
        {
            Player.ModifyCoin(task.reward);
        }

        // The score is capped at 100, so 90 plus a task worth 20 gives 100. Chests then take the
        // score as their progress, so a chest needing 60 becomes claimable once the score reaches
        // 60.
        dailyTaskScore = Mathf.Min(dailyTaskScore + task.score, 100);
        foreach (KeyValuePair<int, Task> item in dailyTaskDic)
        {
            if (item.Value.type == 2 && item.Value.curStatus == Task.TaskStatus.UNREACHED)
            {
                item.Value.curProgress = dailyTaskScore;
                Reach(item.Value);
            }
        }
        Save();
    }
}
