/*
 * Keeps the top bar of stamina, coins and diamonds in step with Player. Open builds the bar once,
 * which also slides it down from y 150, then Refresh writes the three values. PhyPos gives the
 * stamina icon's world position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 顶部资源栏：体力、金币、钻石。第一次打开时从顶部滑下。
/// </summary>
public class ViewTitle
{
    static GameObject panel;
    static RectTransform content;
    static Transform phyIcon;
    static Text phyLabel;
    static Text coinLabel;
    static Text diamondLabel;

    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewTitle");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        phyIcon = content.Find("phy/icon");
        phyLabel = content.Find("phy/value").GetComponent<Text>();
        coinLabel = content.Find("coin/value").GetComponent<Text>();
        diamondLabel = content.Find("diamond/value").GetComponent<Text>();

        // The slide-in sits in Init, so it plays only on the first Open; later opens just show the
        // bar.
        content.anchoredPosition = new Vector2(0, 150);
        content.DOAnchorPosY(0, time);
    }

    public static void Open()
    {
        if (panel == null) Init();
        panel.SetActive(true);
        Refresh();
    }

    // 载入时 Player 也会调用，那时栏还没建
    public static void Refresh()
    {
        if (panel == null) return;
        // 体力自然恢复上限为 8
        phyLabel.text = Player.Phy + "/8";
        coinLabel.text = Player.Coin.ToString();
        diamondLabel.text = Player.Diamond.ToString();
    }

    // 体力图标的世界坐标，开始游戏时体力从这里飞出
    public static Vector3 PhyPos()
    {
        return phyIcon.position;
    }
}
