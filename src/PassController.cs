/*
 * Runs a normal level on top of GameController. GameBuild reads the level config, asks
 * PassGenerator to lay out the track and parses back its length and boss ID. In mode 0 passing the
 * end wins; in mode 1 passing it spawns the boss, and killing the boss wins. GameUpdate and
 * KillCountAdd track the score and kill goals, which Victory turns into 1 to 3 stars and a chain
 * of coin rewards; End pays out a failed run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// 平时关卡控制器，继承GameController
public class PassController : GameController
{
    /// <summary>
    /// Created lazily on first access of Instance.
    /// </summary>
    private static PassController instance;
    public static PassController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PassController();
            }
            return instance;
        }
    }

    // 获取当前关卡配置：mapLength mapId等
    private Level curLevel;

    /// <summary>
    /// Track length in world units: the generator's length times 10.
    /// </summary>
    private int mapLength;
    private int bossID;
    private int gameMode;
    private int star;
    /// <summary>
    /// Goal flags are set at most once per run and cleared in GameBuild and GameReStart; they
    /// decide stars and extra rewards.
    /// </summary>
    private bool reachScoreGoal;
    private bool reachKillGoal;
    private bool bossShow;

    public override void GameBuild()
    {
        levelID = GameAttribute.CurLevelID;
        curLevel = DataLevel.GetLevel(levelID);
        gameMode = curLevel.gameMode;

        string retStr = PassGenerator.Instance.Build(curLevel);

        // The generator returns "length&boss"; for example "30&2" gives mapLength 300 and bossID
        // 2.
        string[] strs = retStr.Split('&');
        mapLength = int.Parse(strs[0]) * 10;
        bossID = int.Parse(strs[1]);
        reachScoreGoal = reachKillGoal = isEnd = bossShow = false;

        // 计时模式
        if (gameMode == 0)
        {
            // 在终点位置放置终点对象
            GameObject endGo = ObjectPool.GetSpeObj("env_190");
            // The end object sits at Z = mapLength; mode 1 places none and spawns the boss once
            // the hero passes that point.
            endGo.transform.position = new Vector3(0, 0, mapLength);
        }
        // Analytics: records the mode event and the start of this level.
        Umeng.Analytics.Event("level_mode");
        Umeng.GA.StartLevel("level" + levelID);
    }

    public override void ReadyGo()
    {
        ViewLevelTask.Open(true);
        base.ReadyGo();
    }

    public override void GameReStart()
    {
        // 先重置路面：它会停掉关卡协程，放在后面会停掉开局触发的道具倒计时
        PassGenerator.Instance.Reset();
        base.GameReStart();
        reachScoreGoal = reachKillGoal = isEnd = bossShow = false;
    }

    public override void GameQuit()
    {
        PassGenerator.Instance.Stop();
        base.GameQuit();
        ViewGame.Close();
        // Levels below 4 return to the home view, later ones to the map view.
        if (levelID < 4)
        {
            ViewHome.Open();
        }
        else
        {
            ViewMap.Open();
        }
    }

    private int heroPosZ;

    public override void GameUpdate(float posZ)
    {
        if (isEnd) return;

        // Truncated to whole units, so the work below runs at most once per unit gained; prePosZ
        // keeps the furthest unit reached, so moving back does nothing.
        heroPosZ = (int)posZ;
        if (heroPosZ > prePosZ)
        {
            prePosZ = heroPosZ;
            ViewGame.UpdateRunBar(posZ / mapLength);

            if (posZ > mapLength)
            {
                // 计时模式直接过关
                if (gameMode == 0)
                {
                    Victory();
                    return;
                }
                // 距离模式生成boss对象
                else if(gameMode == 1)
                {
                    if (!bossShow)
                    {
                        bossShow = true;
                        ObjectPool.GetSpeObj("monster_" + bossID);
                    }
                }
            }

            // Boss对象显示后不增加积分
            if (!bossShow)
            {
                // Each unit gained calls ScoreAdd(0.4f) while no boss is shown.
                ScoreAdd(0.4f);

                ViewGame.UpdateGoalScore(((int)score) + "/" + curLevel.goal[0]);
            }
            // Once the score goal is reached only the check below is skipped; the score still
            // updates above.
            if (reachScoreGoal) return;

            if (score >= curLevel.goal[0])
            {
                reachScoreGoal = true;
                ViewGame.ReachGoalScore();
            }
        }
    }

    // 击杀计数
    public override int KillCountAdd()
    {
        // Each kill counts toward goal[1] and returns the result of ScoreAdd(115).
        killCount++;
        ViewGame.UpdateGoalKill(killCount + "/" + curLevel.goal[1]);
        if (!reachKillGoal && killCount >= curLevel.goal[1])
        {
            reachKillGoal = true;
            ViewGame.ReachGoalKill();
        }

        return ScoreAdd(115);
    }

    public override void BossDie()
    {
        bossKillCount++;
        // The score goal is checked here as well as in GameUpdate, so a boss kill can still earn
        // it.
        if (!reachScoreGoal && score >= curLevel.goal[0])
        {
            reachScoreGoal = true;
            ViewGame.ReachGoalScore();
        }

        // 距离模式击杀boss时胜利
        if (gameMode == 1)
        {
           Victory();  
        }
    }

    public override void Victory()
    {
        // Slowing the hero also starts a free Shield.
        HeroAgent.SpeedSlowDown();
        isEnd = true;
        // 获得星数
        star = 1;
        // Stars: 1 for passing plus 1 per goal reached, so 1 to 3; saved and shown only when above
        // the level's stored star count.
        if (reachScoreGoal)
        {
            star++;
        }
        if (reachKillGoal)
        {
            star++;
        }

        if (star > curLevel.star)
        {
            DataLevel.UpdateLevelStar(curLevel.id, star);
            ViewMap.UpdateStar(curLevel.id, star);
        }

        // Coins double when isDoubleCoin is set, and score grows by endScoreRate, e.g. a rate of
        // 0.2 turns 1000 into 1200.
        if (isDoubleCoin)
        {
            coin *= 2;
        }
        score *= (1 + endScoreRate);

        Player.ModifyCoin(coin);
        ViewResult.OpenVictory(star, (int)score, coin, killCount, curLevel, HeroAgent.PlusScoreRate);

        // Reward popups start 2 s later on the coroutine runner.
        CoroutineRunner.StartCoroutineRunner(PopReward());
        DataTask.LevelPass();
        Umeng.GA.FinishLevel("level" + levelID);
        
        // 到达目标关卡，关卡往前推进
        if(levelID == DataLevel.TargetLevID)
        {

            bool isNewOpen = DataLevel.LevelForward();
            if(isNewOpen)
            {
                ViewMap.SetCanForward();
            }
        }
    }

    // 死亡时弹出复活提示
    public override bool GameDie()
    {
        // Shows the distance left from the last whole unit reached, and always returns true.
        int lastLength = mapLength - heroPosZ;
        string content = "好可惜!还差" + lastLength + "米达到终点！\n是否复活？";
        ViewGame.ShowReviveDialog(content);
        return true;
    }

    // 关卡奖励提示队列
    private Queue<string> rewardQueue = new Queue<string>();

    // 关卡胜利打开奖励面板先打开过关奖励，有积分奖励及击杀奖励的附加奖励，继续打开
    private IEnumerator PopReward()
    {
        // After 2 s, queues the pass reward, then the score and kill rewards for goals reached,
        // each as "label&coins" from curLevel.reward[0], [1] and [2].
        yield return new WaitForSeconds(2);
        rewardQueue.Clear();
        rewardQueue.Enqueue("过关奖励&" + curLevel.reward[0]);
        if (reachScoreGoal)
        {
            rewardQueue.Enqueue("达成积分奖励&" + curLevel.reward[1]);
        }
        if (reachKillGoal)
        {
            rewardQueue.Enqueue("达成击杀奖励&" + curLevel.reward[2]);
        }
        CheckReward();
    }

    /// <summary>
    /// Shows one reward at a time: ViewAward gets CheckReward as its callback, so each close shows
    /// the next, and coins are added as each is shown; an empty queue opens the red-packet view
    /// with the star count.
    /// </summary>
    private void CheckReward()
    {
        if (rewardQueue.Count > 0)
        {
            string[] reward = rewardQueue.Dequeue().Split('&');
            int rewardCoin = int.Parse(reward[1]);
            // 传入过关奖励显示字符串，coin,回调
            ViewAward.Open(reward[0], rewardCoin,CheckReward);
            Player.ModifyCoin(rewardCoin);
        }
        else
        {
            // 弹出红包按钮
            ViewRedPaper.OpenGamePass(star);
        }
    }

    public override void End()
    {
        // A failed run still pays out its coins, doubled if isDoubleCoin, but earns no stars or
        // reward queue.
        isEnd = true;
        HeroAgent.SetEnable(false);
        if (isDoubleCoin)
        {
            coin *= 2;
        }
        Player.ModifyCoin(coin);
        ViewResult.OpenFail((int)score, coin, HeroAgent.PlusScoreRate);

        // 弹出红包按钮
        ViewRedPaper.OpenGameFail();
        Umeng.GA.FailLevel("level" + levelID);
    }
}
