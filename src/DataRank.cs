/*
 * Keeps a locally generated leaderboard of fixed size and places the player on it by history
 * score. Init runs once per session: it loads the name pool, then either generates a fresh board
 * or reloads the saved one. A fresh board is made on the first Init of a Friday, or when nothing
 * is saved. Init then computes the player's rank. Generated boards are saved as JSON and reused
 * until the next Friday. UpdateMyRank compares the player with the bottom entry and either
 * estimates a rank below the board or writes the player into it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataRank
{
    /// <summary>
    /// Guards Init, because GenerateRankers and LoadFromLocal append to the list without clearing
    /// it.
    /// </summary>
    static bool isInit = false;
    static List<Ranker> rankers = new List<Ranker>();

    static int myRank;
    public static int MyRank
    {
        get
        {
            return myRank;
        }
    }

    /// <summary>
    /// Size of a generated board and the base for ranks estimated below it.
    /// </summary>
    public static int maxRankNum = 200;

    public static void Init()
    {
        if (!isInit)
        {
            isInit = true;
            //load name pool
            LoadNamePool();
            int isRankersUpdate = DataHelper.LoadInt("isRankersUpdate", 0);
            // The first Init on a Friday sets the flag and regenerates; later Friday sessions see
            // 1 and load the saved board.
            if (System.DateTime.Now.DayOfWeek == System.DayOfWeek.Friday && isRankersUpdate == 0)
            {
                isRankersUpdate = 1;
                GenerateRankers();
            }
            else
            {
                // The flag stays set for the rest of Friday and clears on the next day.
                if (System.DateTime.Now.DayOfWeek != System.DayOfWeek.Friday) isRankersUpdate = 0;
                string dataStr = DataHelper.LoadString("localRankers", string.Empty);
                if (!string.IsNullOrEmpty(dataStr))
                {
                    LoadFromLocal(dataStr);
                }
                else
                {
                    GenerateRankers();
                }
            }
            // Saved on every path, so the change made above persists.
            DataHelper.Save("isRankersUpdate", isRankersUpdate);
            // Needs a non-empty board, since UpdateMyRank reads the last entry.
            UpdateMyRank();
            Debug.Log("rankers:" + rankers.Count);
        }
    }

    public static List<Ranker> GetRankList()
    {
        return rankers;
    }

    public static Ranker GetSelfRank()
    {
        string selfName = DataHelper.LoadString("nickName", string.Empty);
        // The player's id 10000 keeps them apart from the generated ids 0 to maxRankNum - 1.
        return new Ranker(10000, myRank, selfName, DataClassic.HistoryKills, DataClassic.HistoryScore);
    }

    /// <summary>
    /// Board entries run in descending score. If the player is at or below the bottom entry, the
    /// rank is one place per 50 points of gap past maxRankNum, and never better than maxRankNum +
    /// 1. With a bottom of 1,000,000 and a player at 990,000, the rank is 200 + 10000 / 50 = 400. A
    /// player at 999,990 gives 200, which is raised to 201.
    /// </summary>
    public static void UpdateMyRank()
    {
        Ranker myRanker = GetSelfRank();
        int fromScore = rankers[rankers.Count - 1].score;
        int mine = myRanker.score;
        int ra = fromScore - mine;
        if (ra >= 0)
        {
            myRank = maxRankNum + ra / 50;
            myRank = Mathf.Max(maxRankNum + 1, myRank);
        }
        else
        {
            // Otherwise the scan climbs from the bottom to the first entry that still beats the
            // player and overwrites the slot below it. The board keeps its size, and myRank is
            // 1-based. If nobody beats the player, slot 0 is overwritten and the rank is 1. The
            // index i + 1 stays in range because the bottom entry is already known to be lower.
            for (int i = rankers.Count - 1; i >= 0; i--)
            {
                Ranker r = rankers[i];
                if (mine < r.score)
                {
                    rankers[i + 1] = myRanker;
                    myRank = i + 1 + 1;
                    break;
                }
                else if (i == 0)
                {
                    rankers[i] = myRanker;
                    myRank = i + 1;
                }
            }
        }
    }

    static void LoadFromLocal(string dataStr)
    {
        // Expects the array format that GenerateRankers saves; a missing field throws.
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(dataStr);
        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable tableData = (Hashtable)arr[i];
            int rankerID = int.Parse(tableData["id"].ToString());
            int rankerRank = int.Parse(tableData["rank"].ToString());
            string rankerName = tableData["name"].ToString();
            int rankerKills = int.Parse(tableData["kills"].ToString());
            int rankerScore = int.Parse(tableData["score"].ToString());

            Ranker ranker = new Ranker(rankerID, rankerRank, rankerName, rankerKills, rankerScore);
            rankers.Add(ranker);
        }
    }

    static ArrayList strArr_a;
    static ArrayList strArr_b;
    static ArrayList strArr_c;
    static ArrayList strArr_d;
    static void LoadNamePool()
    {
        // Four string arrays of name parts; RandomName indexes them, so it must run after this.
        TextAsset tAsset = Resources.Load<TextAsset>("File/Name");
        Hashtable table = (Hashtable)MiniJSON.jsonDecode(tAsset.text);
        strArr_a = (ArrayList)table["arr_a"];
        strArr_b = (ArrayList)table["arr_b"];
        strArr_c = (ArrayList)table["arr_c"];
        strArr_d = (ArrayList)table["arr_d"];
    }

    /// <summary>
    /// Scores start 2,000,000 to 2,009,999 above the player's history score and drop 9,850 to 9,999
    /// per place. After 199 drops the bottom is still at least 2,000,000 - 199 × 9,999 = 10,199
    /// above it. A fresh board therefore always sits above the player as scored at generation time.
    /// Kills start 1,000 to 1,049 higher and fall by 4 or 5 per place.
    /// </summary>
    static void GenerateRankers()
    {
        ArrayList arr = new ArrayList();
        int rankerTempScore = DataClassic.HistoryScore + Random.Range(2000000, 2010000);
        int rankerTempKills = DataClassic.HistoryKills + Random.Range(1000, 1050);
        for (int i = 0; i < maxRankNum; i++)
        {
            int rankerID = i;
            // Id and rank are 0-based here, unlike the 1-based myRank.
            int rankerRank = i;
            string rankerName = RandomName();
            int rankerKills = rankerTempKills;
            int rankerScore = rankerTempScore;
            rankerTempScore = rankerTempScore - 9850 - Random.Range(0, 150);
            rankerTempKills = rankerTempKills - 4 - Random.Range(0, 2);

            Ranker ranker = new Ranker(rankerID, rankerRank, rankerName, rankerKills, rankerScore);
            rankers.Add(ranker);

            Hashtable table = new Hashtable();
            table["id"] = rankerID;
            table["rank"] = rankerRank;
            table["name"] = rankerName;
            table["kills"] = rankerKills;
            table["score"] = rankerScore;
            arr.Add(table);
        }
        string dataStr = MiniJSON.jsonEncode(arr);
        DataHelper.Save("localRankers", dataStr);
    }

    public static string RandomName()
    {
        // grop is 0 to 3 because the upper bound is exclusive, so one branch always runs and the
        // "name" default is never returned.
        int grop = Random.Range(0, 4);
        string str = "name";
        if (grop == 0)
        {
            string s1 = strArr_a[Random.Range(0, strArr_a.Count)].ToString();
            string s2 = strArr_b[Random.Range(0, strArr_b.Count)].ToString();
            string s3 = strArr_c[Random.Range(0, strArr_c.Count)].ToString();
            str = s1 + s2 + s3;
        }
        else if (grop == 1)
        {
            string s1 = strArr_a[Random.Range(0, strArr_a.Count)].ToString();
            string s2 = strArr_d[Random.Range(0, strArr_d.Count)].ToString();
            str = s1 + s2;
        }
        else if (grop == 2)
        {
            string s1 = strArr_b[Random.Range(0, strArr_b.Count)].ToString();
            string s2 = strArr_c[Random.Range(0, strArr_c.Count)].ToString();
            str = s1 + s2;
        }
        else if (grop == 3)
        {
            string s1 = strArr_b[Random.Range(0, strArr_b.Count)].ToString();
            string s2 = strArr_d[Random.Range(0, strArr_d.Count)].ToString();
            str = s1 + s2;
        }
        return str;
    }

    public static void SetName(string nameStr)
    {
        DataHelper.Save("nickName", nameStr);
    }
}
/// <summary>
/// A value type, so changing an entry from GetRankList means writing it back by index.
/// </summary>
public struct Ranker
{
    public int id;
    public int rank;
    public string name;
    public int kills;
    public int score;
    public Ranker(int id, int rank, string name, int kills, int score)
    {
        this.id = id;
        this.rank = rank;
        this.name = name;
        this.kills = kills;
        this.score = score;
    }
}
