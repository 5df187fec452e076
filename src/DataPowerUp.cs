/*
 * Stores every power-up's level and held count and persists them under one saved key. Init builds
 * the entries from the PowerUp config and then overlays the saved level and count for each one.
 * Every mutator ends by calling Save, so each change is written at once. The static Plus* and Has*
 * properties read fixed config ids from the shared dictionary, so any of them used before Init
 * throws. RandomExtraPlus and ExtraPlusClear manage a separate, unsaved session bonus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataPowerUp
{
    /// <summary>
    /// Keyed by config id and filled only by Init; the Dictionary indexer throws
    /// KeyNotFoundException for an id that is absent.
    /// </summary>
    static Dictionary<int, PowerUp> powerUpDic = new Dictionary<int, PowerUp>();

    public static Dictionary<int, PowerUp> PowerUpDic
    {
        get
        {
            return powerUpDic;
        }
    }
    public static bool isHasExtraPlus = false;

    /// <summary>
    /// Each Plus* property returns the current-level value of one fixed config id (100 to 105)
    /// through PowerUp.Value, so that id must exist in the config.
    /// </summary>
    public static int PlusHPMax
    {
        get
        {
            return powerUpDic[100].Value;
        }
    }
    public static int PlusATK
    {
        get
        {
            return powerUpDic[101].Value;
        }
    }
    public static int PlusMPRate
    {
        get
        {
            return powerUpDic[102].Value;
        }
    }
    public static int PlusMPMax
    {
        get
        {
            return powerUpDic[103].Value;
        }
    }
    public static int PlusHPbottle
    {
        get
        {
            return powerUpDic[104].Value;
        }
    }
    public static int PlusPHYRate
    {
        get
        {
            return powerUpDic[105].Value;
        }
    }

    /// <summary>
    /// Reading this property has a side effect. When at least one of item 303 is held, it spends
    /// one through Sub, which also saves, and then reports true. Read it once per use.
    /// </summary>
    public static bool HasDoubleCoin
    {
        get
        {
            if (powerUpDic[303].num > 0)
            {
                Sub(303);
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Unlike HasDoubleCoin, this only checks the count of 202 and consumes nothing. It returns the
    /// id itself when the item is held and 0 otherwise.
    /// </summary>
    public static int HasDoubleScore
    {
        get
        {
            if (powerUpDic[202].num > 0)
            {
                return 202;
            }
            return 0;
        }
    }

    /// <summary>
    /// Session bonus rates set by RandomExtraPlus and zeroed by ExtraPlusClear; they are never
    /// saved.
    /// </summary>
    public static int extraATKRate = 0;
    public static int extraScoreRate = 0;

    /// <summary>
    /// Dictionary.Add throws on a repeated id, so Init must run only once and config ids must be
    /// unique.
    /// </summary>
    public static void Init()
    {
        string jsonStr = DataHelper.ReadFile("PowerUp");
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(jsonStr);

        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable table = (Hashtable)arr[i];
            int id = int.Parse(table["id"].ToString());
            string des = table["des"].ToString();
            byte type = byte.Parse(table["type"].ToString());
            // Slash-separated integers indexed by level; for example "0/5/10" becomes {0, 5, 10}.
            int[] levelVal = ToIntArr(table["levelVal"].ToString().Split('/'));
            int[] upgradeCast = ToIntArr(table["upgradeCast"].ToString().Split('/'));
            // Price must fit a byte (0 to 255), or byte.Parse throws.
            byte price = byte.Parse(table["price"].ToString());

            powerUpDic.Add(id, new PowerUp(id, des, type, levelVal, upgradeCast, price));
        }
        // The saved state is a JSON object mapping each id to "level&num", as written by Save; for
        // example "3&2" restores level 3 with two held.
        string dataStr = DataHelper.LoadString("localDataPowerUp", string.Empty);
        if (!string.IsNullOrEmpty(dataStr))
        {
            Hashtable localDataPowerUp = (Hashtable)MiniJSON.jsonDecode(dataStr);
            foreach (DictionaryEntry item in localDataPowerUp)
            {
                int dataID = int.Parse(item.Key.ToString());
                string[] powerUpStates = item.Value.ToString().Split('&');
                // Saved ids that are no longer in the config are skipped rather than added.
                if (powerUpDic.ContainsKey(dataID))
                {
                    powerUpDic[dataID].level = int.Parse(powerUpStates[0]);
                    powerUpDic[dataID].num = int.Parse(powerUpStates[1]);
                }
            }
        }
    }
    /// <summary>
    /// Rewrites the state of every entry, not just the one that changed.
    /// </summary>
    static void Save()
    {
        Hashtable table = new Hashtable();
        foreach (KeyValuePair<int, PowerUp> power in powerUpDic)
        {
            table.Add(power.Key, power.Value.level + "&" + power.Value.num);
        }
        string dataStr = MiniJSON.jsonEncode(table);
        DataHelper.Save("localDataPowerUp", dataStr);
    }

    public static PowerUp GetPowerUp(int id)
    {
        return powerUpDic[id];
    }
    /// <summary>
    /// The level stops at 10 but Save still runs. Value and CoinCast index their arrays by level,
    /// so the config arrays need an entry for every level reached.
    /// </summary>
    public static void Upgrade(int id)
    {
        PowerUp power = powerUpDic[id];
        if (power.level < 10)
        {
            power.level++;
        }
        Save();
    }
    public static void UpgradeMax(int id)
    {
        PowerUp power = powerUpDic[id];
        power.level = 10;
        Save();
    }

    /// <summary>
    /// An unknown id is logged and ignored instead of throwing, which lets DataProp pass any reward
    /// id here. The count is added as given.
    /// </summary>
    public static void Add(int id,int count)
    {
        if (!powerUpDic.ContainsKey(id))
        {
            Debug.Log("Error: powerUpDic has no key named " + id);
            return;
        }
        PowerUp power = powerUpDic[id];
        power.num += count;
        Save();
    }

    /// <summary>
    /// Takes one without checking the key or the count; HasDoubleCoin checks num &gt; 0 before it
    /// calls this.
    /// </summary>
    public static void Sub(int id)
    {
        powerUpDic[id].num--;
        Save();
    }

    static int[] ToIntArr(string[] strArr)
    {
        int[] resInt = new int[strArr.Length];
        for (int i = 0; i < resInt.Length; i++)
        {
            resInt[i] = int.Parse(strArr[i]);
        }
        return resInt;
    }

    /// <summary>
    /// 随机额外增加属性0：攻击力比例/1：分数比例 返回类型: 类型&比例
    /// </summary>
    public static string RandomExtraPlus()
    {
        // Both rates are cleared first, so at most one bonus is active. The type is 0 or 1 and the
        // rate is 7 to 19, because the upper bounds are exclusive. For example, type 1 with rate
        // 12 sets extraScoreRate to 12 and returns "1&12".
        extraATKRate = extraScoreRate = 0;
        int type = Random.Range(0, 2);
        int rate = Random.Range(7, 20);

        if (type == 0)
        {
            extraATKRate = rate;
        }
        else
        {
            extraScoreRate = rate;
        }
        isHasExtraPlus = true;
        return type + "&" + rate;
    }
    /// <summary>
    /// 额外属性加成清零
    /// </summary>
    public static void ExtraPlusClear()
    {
        extraATKRate = extraScoreRate = 0;
        isHasExtraPlus = false;
    }
}
public class PowerUp
{
    public TypePowerUp typeID;
    public int id;
    public string des;
    public byte type;
    private int[] levelVal;/// <summary>
                           /// 该道具对应不同等级提升的属性值
                           /// </summary>
    private int[] upgradeCast;/// <summary>
                              /// 道具不同等级升级所需金币
                              /// </summary>
    public byte price;/// <summary>
                      /// 未拥有该道具时的购买价格
                      /// </summary>
    public int level;/// <summary>
                     /// 当前道具等级
                     /// </summary>
    public int num;/// <summary>
                   /// 拥有该道具对应的数量
                   /// </summary>
    public PowerUp(int id, string des, byte type, int[] levelVal, int[] upgradeCast, byte price)
    {
        this.id = id;
        // A straight cast of id; an id with no TypePowerUp member still casts, giving an unnamed
        // enum value.
        this.typeID = (TypePowerUp)id;
        this.des = des;
        this.type = type;
        this.levelVal = levelVal;
        this.upgradeCast = upgradeCast;
        this.price = price;
        this.level = 0;
        this.num = 0;
    }

    /// <summary>
    /// The stat at the current level; MaxValue always reads the last entry, whatever the level.
    /// </summary>
    public int Value
    {
        get
        {
            return levelVal[level];
        }
    }
    public int MaxValue
    {
        get
        {
            return levelVal[levelVal.Length - 1];
        }
    }
    /// <summary>
    /// Coins for the next upgrade, read from the same index as Value.
    /// </summary>
    public int CoinCast
    {
        get
        {
            return upgradeCast[level];
        }
    }

    public enum TypePowerUp
    {
        Magnet = 0,
        Invincibility = 1 << 0,
        Sprint = 1 << 1,
    }
}
