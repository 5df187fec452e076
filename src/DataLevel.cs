/*
 * Loads the level list from the bundled Level JSON and tracks stars per level, the furthest
 * reached level (targetLevID) and whether that level is locked. Stars and targetLevID persist in
 * PlayerPrefs, with stars saved as one '&'-joined string in list order. A level is locked when the
 * summed stars of levels with gameMode below 10 are fewer than the target level's unlockStar.
 * UpdateLevelStar and LevelForward recompute this, and UnLackLev clears it. Mode 10 levels skip
 * the star check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class DataLevel {
    static List<Level> leveList = new List<Level>();
    //通关后关卡
    private static int targetLevID;
    public static List<Level> LeveList { get { return leveList; } }
    /// <summary>
    /// Clamped to the last index, so a stored value past the list still reads as a valid level; the
    /// methods below use the raw field.
    /// </summary>
    public static int TargetLevID { get { return Mathf.Min(targetLevID, leveList.Count - 1); } }
    //--------------------------
    static int locked;
    public static bool Locked { get { return locked == 0 ? false : true; } }
    //--------------------------
    static int curClickLev = 0;
    public static int CurClickLev { get { return curClickLev; } }
    
    public static int Star
    {
        get {
            int star = 0;
            for (int i = 0; i < leveList.Count; i++)
            {
                if (leveList[i].gameMode < 10)
                {
                    star += leveList[i].star;
                }
            }
            return star;
        }
    }

    public static void SetCurClickLev(int id)
    {
        curClickLev = id;
    }

    public static Level GetLevel(int id)
    {
        return leveList[id];
    }
    
    public static void UpdateLevelStar(int levID, int star)
    {
        leveList[levID].star = star;
        Debug.Log("levID:" + levID);
        // The lock is recomputed for the target level, not for levID, because a new star can bring
        // the total up to its unlockStar; 11 stars against unlockStar 12 stays locked, and 12
        // unlocks.
        Level targetLev = leveList[targetLevID];
        if (targetLev.gameMode < 10)
        {
            Debug.Log("Star:" + Star + " unlockStar:" + targetLev.unlockStar+"  targetLevID:"+targetLevID);
            if (Star < targetLev.unlockStar)
            {
                locked = 1;
            }
            else
            {
                locked = 0;
            }
            DataHelper.Save("levlocked", locked);
        }
        
        Save();
    }

    public static Level ReceiveFreeBox()
    {
        Level lev = leveList[curClickLev];

        // Position 4 gets 3 stars from the free box and every other level gets 2; the change stays
        // only in memory until a later Save.
        if (curClickLev == 4)
        {
            lev.star = 3;
        }
        else
        {
            lev.star = 2;
        }
      
        return lev;
    }

    public static Level ReceiveRMBBox()
    { 
        Level lev = leveList[curClickLev];
        lev.star = 3;
        Save();
        return lev;
    }

    public static bool LevelForward()
    {
        // At the last level nothing changes and false is returned.
        if (targetLevID < leveList.Count - 1)
        {
            targetLevID++;
            DataHelper.Save("targetLevID", targetLevID);

            //判断是否解锁
            Level targetLev = leveList[targetLevID];

            if (targetLev.gameMode < 10)
            {
                Debug.Log("Star:" + Star + " unlockStar:" + targetLev.unlockStar + "  targetLevID:" + targetLevID);
                if (Star < targetLev.unlockStar)
                {
                    locked = 1;
                }
                else
                {
                    locked = 0;
                }
                DataHelper.Save("levlocked", locked);
            }
            else
            {
                // For a target with mode 10 or higher, the lock flag is left as it was and the
                // level gets star 1.
                targetLev.star = 1;
            }
            Save();
            return true;
        }
       
        return false;
    }

    public static void UnLackLev()
    {
        locked = 0;
        DataHelper.Save("levlocked", locked);
    }

    private static void Save()
    { 
        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder(256);
        for (int i = 0; i < leveList.Count; i++)
        {
            sBuilder.Append(leveList[i].star+"&");
        }
        // Drops the trailing '&', so stars 3, 2, 0 save as "3&2&0"; this needs at least one level,
        // since an empty builder would make the start index -1.
        sBuilder.Remove(sBuilder.Length - 1, 1);
        DataHelper.Save("localDataLev", sBuilder.ToString());
    }

    public static void Init () {
        string jsonstr = DataHelper.ReadFile("Level");
        ArrayList list = (ArrayList)MiniJSON.jsonDecode(jsonstr);

        for (int i = 0; i < list.Count; i++)
        {
            Hashtable dict = (Hashtable)list[i];

            int id = int.Parse(dict["id"].ToString());
            int fileID = int.Parse(dict["fileID"].ToString());
            string name = dict["name"].ToString();
            byte sceneType = byte.Parse(dict["sceneType"].ToString());
            byte games = byte.Parse(dict["gameMode"].ToString());
            int phyCast = int.Parse(dict["phyExpend"].ToString());


            // The goal and reward fields are '&'-separated integer lists, so "100&200" becomes
            // {100, 200}.
            string[] goalStr = dict["goal"].ToString().Split('&');
            int[] goal = new int[goalStr.Length];
            for (int j = 0; j < goalStr.Length; j++)
            {
                goal[j] = int.Parse(goalStr[j]);
            }

            string[] rewardStr = dict["reward"].ToString().Split('&');
            int[] reward = new int[rewardStr.Length];
            for (int j = 0; j < rewardStr.Length; j++)
            {
                reward[j] = int.Parse(rewardStr[j]);
            }

            int unlockStar = int.Parse(dict["unlockStar"].ToString());

            leveList.Add(new Level(id, fileID,name, sceneType, games, phyCast, goal, reward,unlockStar));
        }

        // A first run starts at target level 1, not 0.
        targetLevID = DataHelper.LoadInt("targetLevID", 1);
        locked = DataHelper.LoadInt("levlocked", 0);
        string localStr = DataHelper.LoadString("localDataLev", string.Empty);
        if (!string.IsNullOrEmpty(localStr))
        {
            string[] arrStr = localStr.Split('&');
            for (int i = 0; i < arrStr.Length; i++)
            {
                // Saved stars are applied by position, so the saved string's part count must not
                // exceed the level count.
                leveList[i].star = int.Parse(arrStr[i]);
            }
        }
        //生存关卡的星号都是1
        if (leveList[targetLevID].gameMode == 10)
        {
            leveList[targetLevID].star = 1;
        }
        Debug.Log("targetLevID:" + targetLevID);
    }
}

/// <summary>
/// One level's data from JSON plus its mutable star count, which starts at 0 and is filled from
/// saved data in DataLevel.Init.
/// </summary>
public class Level
{
    public int id;
    public int fileID;
    public string name;
    public byte sceneType;
    public byte gameMode;
    public int phyExpend;
    public int unlockStar;
    public int star;
    public int[] goal = new int[2];
    public int[] reward = new int[3];
    public Level(int id, int fileID, string name, byte sceneType, byte gameMode, int phyExpend, int[] goal, int[] reward, int unlockStar)
    {
        this.id = id;
        this.fileID = fileID;
        this.name = name;
        this.sceneType = sceneType;
        this.gameMode = gameMode;
        this.phyExpend = phyExpend;
        this.goal = goal;
        this.reward = reward;
        this.unlockStar = unlockStar;
        star = 0;
    }
}
