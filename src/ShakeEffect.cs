/*
 * Every interval seconds, snaps the object back to no rotation and wobbles it around Z by angle.
 * Four yoyo loops of 0.08 s each end back at rest.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 每隔几秒左右晃一下，吸引点击。
/// </summary>
public class ShakeEffect : MonoBehaviour
{
    public float interval = 3f;
    public float angle = 12f;

    private float timer;

    void Update()
    {
        timer += Time.deltaTime;
        if (timer < interval) return;
        timer = 0;

        transform.localRotation = Quaternion.identity;
        transform.DOLocalRotate(new Vector3(0, 0, angle), 0.08f).SetLoops(4, LoopType.Yoyo);
    }
}
