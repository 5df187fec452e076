/*
 * Leaderboard panel fed by DataRank. Open fills the rename field and calls initData, which writes
 * one row per ranked entry plus a fixed row for the player at MyRank. Confirming a name saves it
 * through DataRank.SetName and redraws both.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//排行榜：排名、名字、击杀、积分，自己的一行和改名
public class ViewRank
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static GameObject item;
    static InputField nameField;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewRank");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        item = content.Find("list/item").gameObject;
        nameField = content.Find("rename/field").GetComponent<InputField>();
        // The random button only fills the field; nothing is saved until confirm is pressed.
        content.Find("rename/btn_random").GetComponent<Button>().onClick.AddListener(() => nameField.text = DataRank.RandomName());
        content.Find("rename/btn_confirm").GetComponent<Button>().onClick.AddListener(ClickConfirm);
    }

    public static void Open()
    {
        if (panel == null) Init();
        panel.SetActive(true);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(0, -70);
        btn_close.DOAnchorPosY(90, time);

        // 没起过名字时给一个随机名字
        string nick = DataRank.GetSelfRank().name;
        // A null or empty saved name falls back to a random one, in the field only.
        nameField.text = string.IsNullOrEmpty(nick) ? DataRank.RandomName() : nick;
        initData();
    }

    static void initData()
    {
        Ranker self = DataRank.GetSelfRank();
        List<Ranker> list = DataRank.GetRankList();
        Transform parent = item.transform.parent;
        for (int i = 0; i < list.Count; i++)
        {
            // Rows are reused by index, and the template is cloned only for extra entries. An
            // entry whose id matches the player shows the self record from GetSelfRank instead, so
            // a rename appears in the list at once.
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(item, parent).transform;
            t.name = "item_" + (i + 1);
            // 榜上自己的一行用最新的名字
            SetRow(t, i + 1, list[i].id == self.id ? self : list[i]);
        }
        // The self row is always filled, with MyRank as its rank, whether or not the player
        // appears in the list.
        SetRow(content.Find("self"), DataRank.MyRank, self);
    }

    static void SetRow(Transform t, int rank, Ranker r)
    {
        t.Find("rank").GetComponent<Text>().text = "" + rank;
        t.Find("name").GetComponent<Text>().text = r.name;
        t.Find("kills").GetComponent<Text>().text = "" + r.kills;
        t.Find("score").GetComponent<Text>().text = "" + r.score;
    }

    static void ClickConfirm()
    {
        DataRank.SetName(nameField.text);
        initData();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            panel.SetActive(false);
            ViewReady.Open(ViewReady.curType);
        });
    }
}
