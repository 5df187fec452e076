/*
 * Keeps the classic mode's best section, best score, best kills and running total score in
 * PlayerPrefs, and hands out per-section rewards from a fixed table. Init must run first, because
 * it loads the four counters and fills the ten-entry table that GetRunReward indexes. GetRunReward
 * flags each reward by whether historySection is already past its index. AddReward uses that flag
 * to pay either the first-time or the repeat amounts through the current controller.
 * UpdateHistoryValue takes a finished run's results and updates each record on its own.
 */
using UnityEngine;
using System.Collections.Generic;
public class DataClassic
{
    static int historySection;
    static int historyScore;
    static int historyKills;
    static int totalScore;

    static List<RunReward> rewardList = new List<RunReward>();

    public static int HistorySection { get { return historySection; } }
    public static int HistoryScore { get { return historyScore; } }
    public static int HistoryKills { get { return historyKills; } }
    public static int TotalScore { get { return totalScore; } }

    public static void Init () {
        totalScore = DataHelper.LoadInt("totalScore", 0);
        historySection = DataHelper.LoadInt("historySection", 0);
        historyScore = DataHelper.LoadInt("historyScore", 0);
        historyKills = DataHelper.LoadInt("historyKills", 0);
        
        // Entries sit by section index 0 to 9, and entry 9 is also the base that GetRunReward
        // scales for higher odd sections.
        rewardList.Add(new RunReward(1000,5,500,0));
        rewardList.Add(new RunReward(2000,8,1000,0));
        rewardList.Add(new RunReward(3000,10,1500,1));
        rewardList.Add(new RunReward(0, 0, 0, 0));
        rewardList.Add(new RunReward(5000,15,3000,2));
        rewardList.Add(new RunReward(0, 0, 0, 0));
        rewardList.Add(new RunReward(0, 0, 0, 0));
        rewardList.Add(new RunReward(10000, 20, 5000,3));
        rewardList.Add(new RunReward(0, 0, 0, 0));
        rewardList.Add(new RunReward(20000, 30, 8000, 5));
    }

    public static RunReward GetRunReward(int index)
    {
        RunReward re;

        if (index < 10)
        {
            re = rewardList[index];
        }
        else
        {
            // Beyond the table, even indices get an all-zero default reward and odd ones grow from
            // entry 9 in steps of (index - 9) / 2; for index 11 that step is 1, giving coinFirst
            // 50000, diamondFirst 80, coin 18000 and diamond 13.
            if (index % 2 == 0)
            {
                re = new RunReward();
            }
            else
            {
                // RunReward is a struct, so re is a copy and the additions below leave the table
                // entry untouched.
                re = rewardList[9];
                re.coinFirst += 30000 * ((index - 9) / 2);
                re.diamondFirst += 50 * ((index - 9) / 2);
                re.coin += 10000 * ((index - 9) / 2);
                re.diamond += 8 * ((index - 9) / 2);
            }
        }

        // True once the stored best section exceeds index; historySection 4 marks indices 0 to 3
        // as true.
        re.isGetFirst = historySection > index;
        return re;
    }

    public static void AddReward(RunReward reward)
    {
        if (!reward.isGetFirst)
        {
            GameAttribute.curController.CoinAdd(reward.coinFirst);
            GameAttribute.curController.DiamondAdd(reward.diamondFirst);
        }
        else 
        {
            GameAttribute.curController.CoinAdd(reward.coin);
            GameAttribute.curController.DiamondAdd(reward.diamond);
        }
    }

    public static bool UpdateHistoryValue(int score, int kills, int section)
    {
        bool newHighScore = false;
        if (score > historyScore)
        {
            historyScore = score;
            DataHelper.Save("historyScore", historyScore);
            DataRank.UpdateMyRank();
            newHighScore = true;
        }

        if (kills > historyKills)
        {
            historyKills = kills;
            DataHelper.Save("historyKills", historyKills);
        }
        if (section > historySection)
        {
            historySection = section;
            DataHelper.Save("historySection", historySection);
        }

        // The total grows by every run's score, whether or not it set a record.
        totalScore += score;
        DataHelper.Save("totalScore", totalScore);

        return newHighScore;
    }
}

public struct RunReward
{
    public int coinFirst;
    public int diamondFirst;
    public int coin;
    public int diamond;
    public bool isGetFirst;

    public RunReward(int coinFirst, int diamondFirst, int coin, int diamond)
    {
        this.coinFirst = coinFirst;
        this.diamondFirst = diamondFirst;
        this.coin = coin;
        this.diamond = diamond;
        this.isGetFirst = false;
    }
}
