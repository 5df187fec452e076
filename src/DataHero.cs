/*
 * Builds the hero roster from the bundled Hero JSON and keeps each hero's ownership and upgrade
 * levels in PlayerPrefs under HeroData. Init creates one HeroInfo per JSON entry in file order and
 * then overlays saved progress, so a hero's id everywhere here is its list position. Each mutator
 * changes one hero and then calls Save. Save rewrites the progress of all heroes and sends an
 * analytics event for each hero's level. HeroInfo turns those levels into stats by indexing its
 * per-level arrays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DataHero
{
    static List<HeroInfo> heroList = new List<HeroInfo>();

    public static void Init()
    {
        string jsonstr = DataHelper.ReadFile("Hero");
        ArrayList list = (ArrayList)MiniJSON.jsonDecode(jsonstr);

        for (int i = 0; i < list.Count; i++)
        {
            Hashtable dict = (Hashtable)list[i];

            int id = int.Parse(dict["id"].ToString());
            string name = dict["name"].ToString();
            string talentDes = dict["talentDes"].ToString();
            string skillDes = dict["skillDes"].ToString();
            int maxHP = int.Parse(dict["maxHP"].ToString());
            int maxATK = int.Parse(dict["maxAtk"].ToString());
            int maxScorePlus = int.Parse(dict["maxScorePlus"].ToString());
            int mpRate = int.Parse(dict["mpRate"].ToString());
            // Array fields are '/'-separated integers, so "10/20/30" becomes {10, 20, 30}.
            int[] hpArr = ToIntArr(dict["hpArr"].ToString().Split('/'));
            int[] mpArr = ToIntArr(dict["mpArr"].ToString().Split('/'));
            int[] atkArr = ToIntArr(dict["atkArr"].ToString().Split('/'));
            int[] scoreArr = ToIntArr(dict["scoreArr"].ToString().Split('/'));
            int[] skillArr = ToIntArr(dict["skillArr"].ToString().Split('/'));
            int[] plusHPArr = ToIntArr(dict["plusHPArr"].ToString().Split('/'));
            int[] plusATKArr = ToIntArr(dict["plusATKArr"].ToString().Split('/'));
            int[] plusScoreArr = ToIntArr(dict["plusScoreArr"].ToString().Split('/'));
            int[] levelCast = ToIntArr(dict["levelCast"].ToString().Split('/'));
            int[] plusLevCast = ToIntArr(dict["plusLevCast"].ToString().Split('/'));

            HeroInfo hero = new HeroInfo(id, name, talentDes, skillDes, maxHP, maxATK, maxScorePlus,mpRate,
                                                 hpArr, mpArr, atkArr, scoreArr, skillArr, plusHPArr, plusATKArr, 
                                                 plusScoreArr, levelCast, plusLevCast);

            heroList.Add(hero);
        }

        string localStr = DataHelper.LoadString("HeroData", string.Empty);
        if (!string.IsNullOrEmpty(localStr))
        {
            // Saved progress is a JSON object keyed by list index; each value holds isOwn, level,
            // hpLevel, atkLevel and scoreLevel in the order Save writes them.
            Hashtable dict = (Hashtable)MiniJSON.jsonDecode(localStr);
            foreach (DictionaryEntry item in dict)
            {
                int id = int.Parse(item.Key.ToString());
                ArrayList values = (ArrayList)item.Value;
                heroList[id].isOwn = byte.Parse(values[0].ToString());
                heroList[id].level = byte.Parse(values[1].ToString());
                heroList[id].hpLevel = byte.Parse(values[2].ToString());
                heroList[id].atkLevel = byte.Parse(values[3].ToString());
                heroList[id].scoreLevel = byte.Parse(values[4].ToString());
            }
        }

        // The first hero is owned after every load, whatever the saved data says.
        heroList[0].isOwn = 1;
    }

    private static int[] ToIntArr(string[] strArr)
    {
        int[] arr = new int[strArr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            // A part that isn't an integer, including an empty one from a doubled or trailing '/',
            // makes int.Parse throw.
            arr[i] = int.Parse(strArr[i]);
        }
        return arr;
    }

    public static HeroInfo GetHero(int id)
    {
        return heroList[id];
    }
 
    public static byte HeroOwnCount()
    {
        byte count = 0;
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i].IsOwn)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Slots 0 to 4 count heroes at or above levels 5, 10, 15, 20 and 25. The thresholds are
    /// cumulative, so a level 12 hero adds one to slots 0 and 1.
    /// </summary>
    public static int[] HeroStats()
    {
        int[] heroStats = new int[5];
        for (int i = 0; i < heroList.Count; i++)
        {
            HeroInfo hero = heroList[i];
            if (hero.level >= 5)
            {
                heroStats[0]++;
            }
            if (hero.level >= 10)
            {
                heroStats[1]++;
            }
            if (hero.level >= 15)
            {
                heroStats[2]++;
            }
            if (hero.level >= 20)
            {
                heroStats[3]++;
            }
            if (hero.level >= 25)
            {
                heroStats[4]++;
            }
        }
        return heroStats;
    }

    public static void SetHeroOwn(int id)
    {
        Debug.Log("SetHeroOwn:" + id);
        HeroInfo hero = heroList[id];
        hero.isOwn = 1;
        Save();
    }

    public static void Upgrade(int id)
    {
        HeroInfo hero = heroList[id];
        // Level is capped at 25, the highest index the level-based arrays in HeroInfo are read
        // with.
        hero.level = (byte)Mathf.Min(hero.level + 1, 25);
        Save();
    }

    private static void UmengAnalyze()
    {
        for (int i = 0; i < heroList.Count; i++)
        {
            string tag = "unknow_hero_" + i;
            // The first five list positions have fixed tags; any later hero uses "unknow_hero_"
            // plus its index.
            switch (i)
            {
                case 0:
                    tag = "paiqi_grade";
                    break;
                case 1:
                    tag = "zhuguli_grade";
                    break;
                case 2:
                    tag = "laidi_grage";
                    break;
                case 3:
                    tag = "lanbo_grage";
                    break;
                case 4:
                    tag = "hanfeng_grage";
                    break;
            }
            // Sends the hero's level as the event value, for example "grade7".
            Umeng.Analytics.Event(tag, "grade" + heroList[i].level);
        }
    }

    public static void UpgradePlusHP(int id)
    {
        HeroInfo hero = heroList[id];
        // Each of the three plus stats caps at 10, matching the bounds HeroInfo checks.
        hero.hpLevel = (byte)Mathf.Min(hero.hpLevel + 1, 10);
        Save();
    }
    public static void UpgradePlueAtk(int id)
    {
        HeroInfo hero = heroList[id];
        hero.atkLevel = (byte)Mathf.Min(hero.atkLevel + 1, 10);
        Save();
    }
    public static void UpgradePlueScore(int id)
    {
        HeroInfo hero = heroList[id];
        hero.scoreLevel = (byte)Mathf.Min(hero.scoreLevel + 1, 10);
        Save();
    }
    public static void OneKeyFullLevel(int id)
    {
        HeroInfo hero = heroList[id];
        hero.level = 25;
        Save();
    }
    public static void OneKeyFullADVLevel(int id)
    {
        HeroInfo hero = heroList[id];
        hero.hpLevel = 10;
        hero.atkLevel = 10;
        hero.scoreLevel = 10;
        Save();
    }
    private static void Save()
    {
        // Writes every hero, not only the changed one, keyed by list index so Init can read it
        // back by position.
        Hashtable dict = new Hashtable();
        for (int i = 0; i < heroList.Count; i++)
        {
            HeroInfo hero = heroList[i];
            ArrayList list = new ArrayList();
            list.Add(hero.isOwn);
            list.Add(hero.level);
            list.Add(hero.hpLevel);
            list.Add(hero.atkLevel);
            list.Add(hero.scoreLevel); 
            dict.Add(i, list);
        }
        string localStr = MiniJSON.jsonEncode(dict);
        DataHelper.Save("HeroData", localStr);
        // Runs after each save, so every change sends one event per hero.
        UmengAnalyze();
    }
}

/// <summary>
/// Holds one hero's fixed data and per-level arrays along with its mutable progress; the public
/// stat properties read the arrays at the current levels.
/// </summary>
public class HeroInfo
{
    public int id;
    public string name;
    public string talentDes;
    public string skillDes;
    public byte isOwn;
    public byte level;
    public byte hpLevel;
    public byte atkLevel;
    public byte scoreLevel;

    int[] hpArr;
    int[] mpArr;
    int[] atkArr;
    int[] scoreArr;
    int[] skillArr;

    int[] plusHPArr;
    int[] plusATKArr;
    int[] plusScoreArr;
    int[] levelCast;
    int[] plusLevCast;

    public int maxHP;
    public int mpRate;
    public int maxATK;
    public int maxScorePlus;


    public HeroInfo(int id, string name, string talentDes, string skillDes, int maxHP, int maxATK, int maxScorePlus, int mpRate,
                    int[] hpArr, int[] mpArr, int[] atkArr, int[] scorePlusArr, int[] skillArr, 
                    int[] plusHPArr, int[] plusATKArr, int[] plusScoreArr, int[] levelCast, int[] plusLevCast)
    {
        this.id = id;
        this.name = name;
        this.talentDes = talentDes;
        this.skillDes = skillDes;
        this.maxHP = maxHP;
        this.maxATK = maxATK;
        this.maxScorePlus = maxScorePlus;
        this.mpRate = mpRate;

        this.hpArr = hpArr;
        this.mpArr = mpArr;
        this.atkArr = atkArr;
        // The constructor's scorePlusArr argument becomes the per-level score table read by
        // baseScoreRate.
        this.scoreArr = scorePlusArr;
        this.skillArr = skillArr;
        this.plusHPArr = plusHPArr;
        this.plusATKArr = plusATKArr;
        this.plusScoreArr = plusScoreArr;
        this.levelCast = levelCast; 
        this.plusLevCast = plusLevCast;

        isOwn = 0;
        level = 1;
        hpLevel = 1;
        atkLevel = 1;
        scoreLevel = 1;
    }

    public bool IsOwn { get { return isOwn > 0; } }
    public bool isUnlockTalent { get { return level >= 10; } }
    public bool isUnlockMecha { get { return level >= 25; } }
    //HP
    public int baseHP { get { return hpArr[level]; } }
    /// <summary>
    /// The Next variants return 0 when the next level would exceed the cap, which is 25 for base
    /// stats and 10 for plus stats.
    /// </summary>
    public int baseHPNext { get { return level + 1<= 25 ? hpArr[level + 1] : 0; } }

    /// <summary>
    /// Plus stats index their own arrays by hpLevel, atkLevel or scoreLevel, so each plus array
    /// needs 11 entries to reach level 10.
    /// </summary>
    public int plusHP { get { return plusHPArr[hpLevel]; } }
    public int plusHPNext { get { return hpLevel + 1 <= 10 ? plusHPArr[hpLevel + 1] : 0; } }
    public int HP { get { return baseHP + plusHP; } }
    //MP
    public int maxMP { get { return mpArr[level]; } }
    public int maxMPNext { get { return level + 1 <= 25 ? mpArr[level + 1] : 0; } }
    /// <summary>
    /// Always the last mpArr entry, whatever the current level.
    /// </summary>
    public int MPUpBound { get { return mpArr[mpArr.Length-1]; } }
    //Atk
    public int baseATK { get { return atkArr[level]; } }
    public int baseATKNext { get { return level + 1 <= 25 ? atkArr[level + 1] : 0; } }

    public int plusATK { get { return plusATKArr[atkLevel]; } }
    public int plusATKNext { get { return atkLevel + 1 <= 10 ? plusATKArr[atkLevel + 1] : 0; } }
    public int ATK { get { return baseATK + plusATK; } }
    //ScorePlus
    public int baseScoreRate { get { return scoreArr[level]; } }
    public int baseScoreRateNext { get { return level + 1 <= 25 ? scoreArr[level + 1] : 0; } }

    public int plusScoreRate { get { return plusScoreArr[scoreLevel]; } }
    public int plusScoreRateNext { get { return scoreLevel + 1 <= 10 ? plusScoreArr[scoreLevel + 1] : 0; } }
    public int ScoreRate { get { return baseScoreRate + plusScoreRate; } }
    //------------------技能值. 每五级变一次
    public int skillValue { get { return skillArr[level / 5]; } }

    /// <summary>
    /// The cost is read at the current level and is 0 once the hero is at 25.
    /// </summary>
    public int levCast { get { return level < 25 ? levelCast[level] : 0; } }
    //------------------多级HP给加成. 获得消耗
    public int plusHPCast { get { return hpLevel < 10 ? plusLevCast[hpLevel] : 0; } }
    public int plusATKCast { get { return atkLevel < 10 ? plusLevCast[atkLevel] : 0; } }
    public int plusScoreRateCast { get { return scoreLevel < 10 ? plusLevCast[scoreLevel] : 0; } }
}
