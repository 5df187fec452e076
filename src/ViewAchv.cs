/*
 * Achievement panel built from static state. Load reads the achievement table and the saved list
 * of claimed ids just once, and both CheckNew and Open depend on it, while the panel itself is
 * only created on first Open. Each row compares progress from hero and level data with its goal.
 * Receive records the claimed id, saves the list, grants diamonds and redraws the rows.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//成就：拥有英雄数、各等级英雄数、关卡星数达到目标后领取钻石，每个只能领一次
public class ViewAchv
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static GameObject item;
    static ArrayList achvs;
    static ArrayList taken;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewAchv");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);
        item = content.Find("list/item").gameObject;
    }

    // 成就表和已领取的id，首页检查时就要用，和界面分开载入
    static void Load()
    {
        // Only the first call reads data; later calls keep the in-memory lists, which Receive
        // updates together with the save.
        if (achvs != null) return;
        achvs = (ArrayList)MiniJSON.jsonDecode(DataHelper.ReadFile("Achv"));
        string dataStr = DataHelper.LoadString("localAchv", string.Empty);
        taken = string.IsNullOrEmpty(dataStr) ? new ArrayList() : (ArrayList)MiniJSON.jsonDecode(dataStr);
    }

    static int Get(Hashtable a, string key)
    {
        return int.Parse(a[key].ToString());
    }

    static bool IsTaken(int id)
    {
        foreach (object o in taken)
        {
            // Ids are compared through ToString and int.Parse, so entries decoded from JSON as any
            // numeric type still match an int id.
            if (int.Parse(o.ToString()) == id) return true;
        }
        return false;
    }

    // kind 0拥有英雄数 1-5达到5/10/15/20/25级的英雄数 6关卡星数
    static int Progress(int kind)
    {
        if (kind == 0) return DataHero.HeroOwnCount();
        // Kind 1 reads index 0 of HeroStats and kind 5 reads index 4. Any kind above 5 returns the
        // star total.
        if (kind <= 5) return DataHero.HeroStats()[kind - 1];
        return DataLevel.Star;
    }

    /// <summary>
    /// 有达成未领取的成就
    /// </summary>
    public static bool CheckNew()
    {
        Load();
        foreach (Hashtable a in achvs)
        {
            if (!IsTaken(Get(a, "id")) && Progress(Get(a, "kind")) >= Get(a, "goal")) return true;
        }
        return false;
    }

    public static void Open()
    {
        if (panel == null) Init();
        Load();
        panel.SetActive(true);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(0, -70);
        btn_close.DOAnchorPosY(90, time);
        initData();
    }

    static void initData()
    {
        Transform parent = item.transform.parent;
        for (int i = 0; i < achvs.Count; i++)
        {
            Hashtable a = (Hashtable)achvs[i];
            int id = Get(a, "id");
            int goal = Get(a, "goal");
            // Clamped to the goal, so progress 14 against a goal of 10 shows 10/10 with a full
            // bar.
            int progress = Mathf.Min(Progress(Get(a, "kind")), goal);
            bool got = IsTaken(id);
            // Existing rows are reused by index, and the template is cloned only when there are
            // more achievements than children.
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(item, parent).transform;
            t.name = "item_" + id;
            t.Find("desc").GetComponent<Text>().text = a["des"].ToString();
            t.Find("value").GetComponent<Text>().text = progress + "/" + goal;
            t.Find("progress").GetComponent<Image>().fillAmount = progress / (float)goal;
            t.Find("reward").GetComponent<Text>().text = "X" + Get(a, "reward");
            t.Find("got").gameObject.SetActive(got);
            GameObject btn = t.Find("btn_get").gameObject;
            btn.SetActive(!got && progress >= goal);
            // Clearing first keeps refreshed or reopened rows from stacking claim handlers.
            // Because a and id are declared inside the loop, each button claims its own
            // achievement.
            btn.GetComponent<Button>().onClick.RemoveAllListeners();
            btn.GetComponent<Button>().onClick.AddListener(() => Receive(id, Get(a, "reward")));
        }
    }

    static void Receive(int id, int reward)
    {
        // A second click after claiming returns here, so diamonds are granted once per id.
        if (IsTaken(id)) return;
        taken.Add(id);
        // The claimed list is saved before diamonds are added. initData then hides the button and
        // shows the got mark.
        DataHelper.Save("localAchv", MiniJSON.jsonEncode(taken));
        Player.ModifyDiamond(reward);
        ViewWidget.ShowSuccessTip(1, 100);
        initData();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        // Home opens only after the close button's slide finishes, and then this panel hides.
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            ViewHome.Open();
            panel.SetActive(false);
        });
    }
}
