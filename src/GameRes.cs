/*
 * Keeps the game's runtime resources: effect prefabs loaded from Resources, and icon sprites read
 * from an asset bundle under StreamingAssets. Init picks platform paths and then fills both. The
 * effect dictionary is ready at once, but icons arrive only when the load coroutine finishes, so
 * GetIcon returns null until then.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class GameRes : MonoBehaviour
{
    static string curPlatform;
    static string defaultPath;
    static string dynamicPath;
    static Dictionary<int, Sprite> iconDic = new Dictionary<int, Sprite>();

    static Dictionary<string, GameObject> EffectInst = new Dictionary<string, GameObject>();
    public static GameObject GetEffectInst(string name)
    {
        if (EffectInst.ContainsKey(name))
        {
            return EffectInst[name];
        }

        // A missing name creates a new empty GameObject in the scene on every call instead of
        // returning null.
        return new GameObject("null effect:" + name);
    }

    public static void Init()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            curPlatform = "IOS";
            // The iOS and desktop paths get a file URL prefix for WWW, while Android's
            // StreamingAssets path is used as is.
            defaultPath = "File:///" + Application.streamingAssetsPath;
            dynamicPath = Application.persistentDataPath + "/";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            curPlatform = "Android";
            defaultPath = Application.streamingAssetsPath;
            dynamicPath = Application.persistentDataPath + "/../../../../NorneLix/";
        }
        else
        {
            curPlatform = "Windows";
            defaultPath = "File:///" + Application.streamingAssetsPath;
            dynamicPath = Application.persistentDataPath + "/../../../../NorneLix/";
        }
        GameResInit();
    }

    static void GameResInit()
    {
        EffectInit();
        AssetLoad("icon");
    }
    #region 特效加载
    static void EffectInit()
    {
        GameObject[] prefabs = Resources.LoadAll<GameObject>("Effect");
        for (int i = 0; i < prefabs.Length; i++)
        {
            // Add throws on a repeated prefab name, and a second Init would throw for every name
            // already added.
            EffectInst.Add(prefabs[i].name, prefabs[i]);
        }
    }
   
    #endregion

    public static Sprite GetIcon(int id)
    {
        if (iconDic.ContainsKey(id))
        {
            return iconDic[id];
        }
        Debug.LogError("Error: Sprite id:" + id + " not exist!");
        return null;
    }
   
    #region AssetBundle加载
    static void AssetLoad(string name)
    {
        CoroutineRunner.StartCoroutineRunner(IELoad(name));
    }
    static IEnumerator IELoad(string name)
    {
        WWW assetWww = new WWW(defaultPath + "/ui/" + name);
        yield return assetWww;

        if (assetWww.error != null)
        {
            Debug.Log("私有资源加载失败：" + assetWww.error);
            ViewMsg.Open(assetWww.error, "提示");
        }
        else
        {
            AssetBundle assetBundle = assetWww.assetBundle;
            Sprite[] iamges= assetBundle.LoadAllAssets<Sprite>();
            // Unload(false) frees the bundle but keeps the sprites already loaded from it.
            assetBundle.Unload(false);

            foreach(var sprite in iamges)
            {
                // Sprite names must be integer ids. A non-numeric or duplicate name throws and
                // stops the remaining sprites from being added.
                iconDic.Add(int.Parse(sprite.name),sprite);
            }

            assetWww.Dispose();
        }
    }
    #endregion
}
