/*
 * Spawns effect prefabs looked up by name in GameRes. An effect is either placed detached at a
 * world position or parented, so that it is destroyed along with its parent.
 */
using UnityEngine;
using DG.Tweening;

public class Effect
{
    private static Tweener camTween = null;
    //创建一个effect，但不播放
    public static GameObject GetEffectObj(string name)
    {
        // An unknown name still yields an object: an instance of the empty placeholder that
        // GameRes creates.
        return GameObject.Instantiate(GameRes.GetEffectInst(name));
    }

    //播放一个特效
    public static void Play(string name, Vector3 pos)
    {
        GameObject prefab = GameRes.GetEffectInst(name);
        Object.Instantiate(prefab, pos, prefab.transform.rotation);
    }
    //加入parent一起消失
    public static void Play(string name, Vector3 pos, Transform parent)
    {
        GameObject prefab = GameRes.GetEffectInst(name);
        GameObject obj = Object.Instantiate(prefab, pos, prefab.transform.rotation);
        obj.transform.SetParent(parent);
    }

    //摄像机震动
    public static void CameraShake(float dua, float streng, int hz)
    {

    }
}
