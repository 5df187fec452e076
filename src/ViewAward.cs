/*
 * Reusable reward popup. Every Open overload builds a Prop array and passes it to Show, which
 * fills item rows from a template and scales the content in. The confirm button calls Close, which
 * hides the panel and then runs the stored callback once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//奖励面板：显示获得的物品，奖励已由调用者发放，确认后关闭再执行回调
public class ViewAward
{
    static GameObject panel;
    static Transform content;
    static Text title;
    static GameObject item;
    static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewAward");
        content = panel.transform.Find("content");
        title = content.Find("title").GetComponent<Text>();
        item = content.Find("items/item").gameObject;
        content.Find("btn_confirm").GetComponent<Button>().onClick.AddListener(Close);
    }

    public static void Open(string title, Prop[] props)
    {
        Show(title, props, null);
    }

    public static void Open(Prop prop, UnityAction callback)
    {
        Show("恭喜获得", new Prop[] { prop }, callback);
    }

    //过关奖励只有金币
    public static void Open(string title, int coin, UnityAction callback)
    {
        // The coin reward is shown as a single Prop with id 0, which also picks its icon.
        Show(title, new Prop[] { new Prop(0, "金币", coin) }, callback);
    }

    static void Show(string str, Prop[] props, UnityAction call)
    {
        if (panel == null) Init();
        panel.SetActive(true);
        ViewRoot.SetTop(panel.transform);
        title.text = str;
        // Every Show replaces the callback, so the overload without a callback clears any earlier
        // one.
        callback = call;

        // 物品行复用，不够时复制模板，多余的隐藏
        Transform parent = item.transform.parent;
        for (int i = 0; i < props.Length; i++)
        {
            Transform t = i < parent.childCount ? parent.GetChild(i) : Object.Instantiate(item, parent).transform;
            t.name = "item_" + i;
            t.gameObject.SetActive(true);
            t.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(props[i].id);
            t.Find("name").GetComponent<Text>().text = props[i].name;
            t.Find("num").GetComponent<Text>().text = "x" + props[i].num;
        }
        for (int i = props.Length; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }

        content.localScale = Vector3.one;
        // Scale is reset to one first, so From animates from zero up to one. SetUpdate(true) lets
        // the tween play even while timeScale is 0.
        content.DOScale(Vector3.zero, 0.2f).From().SetUpdate(true);
    }

    // 先关闭再回调，回调可以马上打开下一个奖励
    static void Close()
    {
        panel.SetActive(false);
        UnityAction call = callback;
        // The callback is cleared before it is called, so a callback that opens another reward
        // keeps its new callback instead of having it wiped.
        callback = null;
        if (call != null) call();
    }
}
