/*
 * Holds static lookup tables for levels, obstacle prefabs, effect prefabs and card textures, plus
 * a reader for text files under Resources. Init loads effects only once, guarded by dataReady, and
 * CardImgsLoad fills the card textures on its first call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResCenter
{
	static Hashtable PlayerTable;

    //关卡信息列表
    static List<Level> LevelList=new List<Level>();
    //障碍物prefab字典
    static Dictionary<string, GameObject> ObsDic=new Dictionary<string, GameObject>();
    //特效prefab字典
    static Dictionary<string, GameObject> EffectInst = new Dictionary<string, GameObject>();
    //卡片图片字典
    static Dictionary<int, Texture> cardImgDic=new Dictionary<int,Texture>();

    static bool dataReady = false;

    public static int LevelCount
    {
        get
        {
            return LevelList.Count;
        }
    }

    public static Level GetLevel(int id)
    {
        return LevelList[id];
    }

    public static GameObject GetObs(string id)
    {
        if (!ObsDic.ContainsKey(id))
        {
            Debug.Log("obs:" + id);
        }
        // A missing id is logged, and then the indexer throws KeyNotFoundException.
        return ObsDic[id];
    }

    public static GameObject GetEffectInst(string name)
    {
        if (EffectInst.ContainsKey(name))
        {
            return EffectInst[name];
        }
        Debug.Log("null effect");
        return new GameObject("null effect:" + name);
    }
    public static Texture GetCardImg(int id)
    {
        if (cardImgDic.ContainsKey(id))
        {
            return cardImgDic[id];
        }
        Debug.Log("123");
        // Unknown ids fall back to card 0. If card 0 is absent, this throws as well.
        return cardImgDic[0];
    }


    static void EffectInit()
    {
        GameObject[] prefabs = Resources.LoadAll<GameObject>("Effect");
        for (int i = 0; i < prefabs.Length; i++)
        {
            EffectInst.Add(prefabs[i].name, prefabs[i]);
        }
    }

    public static void Init()
    {
        if (dataReady)
        {
            return;
        }
        EffectInit();
        dataReady = true;
    }

    public static void CardImgsLoad()
    {
        // Once any card is loaded, later calls return at once.
        if (cardImgDic.Count > 0) return;
        Texture[] tex = Resources.LoadAll<Texture>("Card");
        for (int i = 0; i < tex.Length; i++)
        {
            // The id is the number after the first five characters of the texture name. Shorter or
            // non-numeric names throw.
            int id = int.Parse(tex[i].name.Substring(5));
            cardImgDic.Add(id, tex[i]);
        }
    }
    //读取txt文件数据
    public static string FileRead(string fileName)
    {
        // Loads the TextAsset at Files/ plus fileName under Resources. If none exists, Load
        // returns null and reading text throws.
        return Resources.Load<TextAsset>("Files/" + fileName).text;
    }
}
