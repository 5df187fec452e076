/*
 * Drives the overlay for the success tip and floating numbers. Init must run before any other
 * call, since ShowSuccessTip and Pop use the fields it fills. The tip is one reused object whose
 * tweens are killed and restarted on each call. Each pop is a fresh clone of the pop template that
 * rises, fades and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 飘字层：成功提示和头顶飘字，放在所有界面之上。
/// </summary>
public class ViewWidget
{
    static GameObject panel;
    static RectTransform tip;
    static Text tipLabel;
    static GameObject pop;

    // 0 升级 1 领取 2 解锁 3 购买
    static string[] tips = { "升级成功", "领取成功", "解锁成功", "购买成功" };

    // 屏幕宽高比相对 720x1280 的倍数
    public static float scaleRatex
    {
        // A 1080x1920 screen gives 0.5625 / 0.5625 = 1, and a 1080x2160 screen gives 0.5 / 0.5625,
        // about 0.889.
        get { return (Screen.width / (float)Screen.height) / (720f / 1280f); }
    }

    public static void Init()
    {
        panel = ViewRoot.GetPanel("ViewWidget");
        tip = panel.transform.Find("tip").GetComponent<RectTransform>();
        tipLabel = tip.Find("value").GetComponent<Text>();
        pop = panel.transform.Find("pop").gameObject;
    }

    // 在高度 y 处飘出提示
    public static void ShowSuccessTip(int type, int y)
    {
        // Killing the old tween stops an earlier tip's delayed OnComplete from hiding this new one
        // partway.
        tip.DOKill();
        tip.gameObject.SetActive(true);
        // Type must be 0 to 3, or the array index throws.
        tipLabel.text = tips[type];
        tip.anchoredPosition = new Vector2(0, y);
        // The tip holds for 0.6 s, rises 80 units over 0.6 s, then hides itself.
        tip.DOAnchorPosY(y + 80, 0.6f).SetDelay(0.6f).OnComplete(() => tip.gameObject.SetActive(false));
    }

    // 回血
    public static void PopGreen(int value, Vector3 worldPos)
    {
        Pop("+" + value, new Color(0.3f, 1f, 0.3f), worldPos);
    }

    // 回蓝
    public static void PopBlue(int value, Vector3 worldPos)
    {
        Pop("+" + value, new Color(0.3f, 0.6f, 1f), worldPos);
    }

    // 受伤
    public static void PopHurt(int value, Vector3 worldPos)
    {
        Pop("-" + value, new Color(1f, 0.2f, 0.2f), worldPos);
    }

    // 世界坐标换到 720x1280 界面坐标，上飘淡出后销毁
    static void Pop(string str, Color color, Vector3 worldPos)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
        // Only x is scaled by scaleRatex: screen x 540 on a 1080-wide screen with rate 1 gives
        // 360, and screen y 960 of 1920 gives 640.
        pos = new Vector3(720 * (pos.x / Screen.width) * scaleRatex, 1280 * (pos.y / Screen.height), 0);

        GameObject go = Object.Instantiate(pop, panel.transform);
        go.name = "pop";
        go.SetActive(true);
        Text label = go.GetComponent<Text>();
        label.text = str;
        label.color = color;
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchoredPosition = pos;
        rect.DOAnchorPosY(pos.y + 100, 0.8f);
        // The fade runs for the same 0.8 s as the rise and keeps the pop's colour while only alpha
        // falls to 0; the clone is destroyed when the fade ends.
        DOTween.To(() => label.color.a, a => label.color = new Color(color.r, color.g, color.b, a), 0, 0.8f)
            .OnComplete(() => Object.Destroy(go));
    }
}
