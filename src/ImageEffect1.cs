/*
 * Pulses a UI image: every _pulseTime seconds it bounces its own scale up to _scaleTo and back,
 * while a copy made beside it grows to _shadowScaleTo and fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 按钮呼吸：每隔 _pulseTime 秒放大到 _scaleTo 再回来，同时身后的影子放大到 _shadowScaleTo 并淡出。
/// </summary>
public class ImageEffect1 : MonoBehaviour
{
    // 影子放大速度，每秒百分比
    public float _speed;
    public float _scaleTo;
    public float _shadowScaleTo;
    public float _pulseTime;

    private float timer;
    private Transform shadow;
    private Image shadowImage;

    void Start()
    {
        // 影子名为 <名字>_copy，和自己同级
        GameObject go = new GameObject(name + "_copy");
        shadow = go.transform;
        shadow.SetParent(transform.parent, false);
        shadow.position = transform.position;
        shadowImage = go.AddComponent<Image>();
        Image img = GetComponent<Image>();
        if (img != null) shadowImage.sprite = img.sprite;
        // The copy starts fully transparent, so nothing shows until the first pulse.
        shadowImage.color = new Color(1, 1, 1, 0);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer < _pulseTime) return;
        timer = 0;

        transform.localScale = Vector3.one;
        // Two yoyo loops of 0.15 seconds each: up to _scaleTo, then back to 1.
        transform.DOScale(_scaleTo, 0.15f).SetLoops(2, LoopType.Yoyo);

        // The duration comes from growth at _speed percent per second: growing to 1.3 at 60 takes
        // 30 / 60 = 0.5 seconds.
        float time = (_shadowScaleTo - 1) * 100 / _speed;
        shadow.localScale = Vector3.one;
        shadowImage.color = new Color(1, 1, 1, 0.6f);
        shadow.DOScale(_shadowScaleTo, time);
        shadowImage.DOFade(0, time);
    }
}
