/*
 * Shows an upgrade list for every power-up of type 0 and lets the player raise each one with coins
 * or through a shop purchase. Init builds the rows from a template row, and later rebuilds reuse
 * them. Open slides the panel down and starts spinning each row's icon background; Close kills
 * those spins and slides out before returning to the home view. The buttons on every row share
 * Click, which recovers the power-up id from the row's name.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ViewLegendary
{
    static GameObject panel;
    static int origin_y = 1100;
    static GameObject item;
    static Transform itemParent;

    public static void Init()
    {
        panel = ViewRoot.GetPanel("ViewLegendary");

        Button bt_close = panel.transform.Find("btn_close").GetComponent<Button>();
        bt_close.onClick.AddListener(Close);

        item = panel.transform.Find("panel/scroll/viewPort/content/item").gameObject;
        itemParent = item.transform.parent;

        // The template is styled before it is cloned, so every row built from it inherits the
        // chosen upgrade-button style.
        if (AndroidInterface.Instance.simType == AndroidInterface.SimType.ChinaUnicom)
        {
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(false);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(true);
        }
        else
        {
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(true);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(false);
        }
            
        initData();

        firstTime = false;
    }

    static bool firstTime = true;
    static List<Tweener> tweens = new List<Tweener>();
    static float time = 0.3f;

    static void UIAni()
    {
        for (int i = 0; i < itemParent.childCount; i++)
        {
            Transform now = itemParent.GetChild(i).Find("icon_bg");
            //按钮特效
            Tweener t = now.DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            tweens.Add(t);
        }
    }

    static void initData()
    {
        GameObject obj;
		Transform content = panel.transform.Find ("prop_panel/scroll/viewPort/content");
		int count = 0;
		foreach (KeyValuePair<int, PowerUp> kv in DataPowerUp.PowerUpDic) {
			PowerUp powerup = kv.Value;
			if (powerup.type != 0)
				continue;
			count++;
			// The template row is reused as the first slot, and extra rows are cloned only when
			// the existing children run out. A rebuild after an upgrade therefore refreshes the
			// rows in place.
			if (itemParent.childCount < count) {
				obj = UnityEngine.Object.Instantiate (item);
				obj.transform.SetParent (itemParent);
				obj.transform.localScale = new Vector3 (1, 1, 1);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localPosition = Vector3.zero;
			} else {
				obj = itemParent.GetChild (count - 1).gameObject;
			}
			obj.transform.Find ("progress_bg/value").GetComponent<Text> ().text = powerup.level + "/10";
			// Level is shown out of 10: level 3 gives the text 3/10 and a fill of 0.3.
			obj.transform.Find ("progress_bg/progress").GetComponent<Image> ().fillAmount = powerup.level / 10f;
			obj.transform.Find ("desc").GetComponent<Text> ().text = powerup.des;
			obj.transform.Find ("btn_coin_upgrade/cost").GetComponent<Text> ().text = powerup.Value == powerup.MaxValue ? "满级" : "" + powerup.CoinCast;
			// Listeners are removed before being re-added, so repeated rebuilds never fire Click
			// twice. Maxed rows get no listener and hide the paid button.
			obj.transform.Find ("btn_coin_upgrade").GetComponent<Button> ().onClick.RemoveAllListeners ();
			obj.transform.Find ("btn_rmb_upgrade").gameObject.SetActive (powerup.Value == powerup.MaxValue ? false : true);
			obj.transform.Find ("btn_rmb_upgrade").GetComponent<Button> ().onClick.RemoveAllListeners ();
			obj.transform.Find ("icon").GetComponent<Image> ().sprite = GameRes.GetIcon (powerup.id);
			if (powerup.Value != powerup.MaxValue) {
				obj.transform.Find ("btn_rmb_upgrade").GetComponent<Button> ().onClick.AddListener (Click);
				obj.transform.Find ("btn_coin_upgrade").GetComponent<Button> ().onClick.AddListener (Click);
			}
			obj.name = "item_" + powerup.id;
			obj.SetActive (true);
		}
		// DestroyImmediate drops the child at once, so childCount shrinks on each pass and the
		// loop ends once only the filled rows remain.
		while (count < itemParent.childCount) {
			UnityEngine.Object.DestroyImmediate (itemParent.GetChild (count).gameObject);
		}
    }

    static void Click()
    {
        GameObject parent = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.gameObject;
		string parentName = parent.name;
		string type = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;
		// The row name is item_ plus the id, so skipping the first five characters yields the id:
		// item_12 gives 12.
		int id = int.Parse(parentName.Substring(5, parentName.Length - 5));
		if (DataPowerUp.GetPowerUp(id).Value == DataPowerUp.GetPowerUp(id).MaxValue)
			return;
		switch (type)
		{
		case "btn_rmb_upgrade":
                // The product code depends on the SIM type, matching the button style picked in
                // Init. UpSuccess is handed over as the purchase callback.
                if (AndroidInterface.Instance.simType == AndroidInterface.SimType.ChinaUnicom)
                {
                    DataShop.Buy("DDXZ.And.V1.FullPropDiamond", id, UpSuccess);
                }
                else
                {
                    DataShop.Buy("DDXZ.And.V1.FullProp1", id, UpSuccess);
                }
			break;
		case "btn_coin_upgrade":
			// Coins are taken only when enough are held; then the level rises and the list is
			// rebuilt. With too few coins nothing happens here.
			if(Player.CoinEnough(DataPowerUp.GetPowerUp(id).CoinCast)){
				Player.ModifyCoin(-DataPowerUp.GetPowerUp(id).CoinCast);
				DataPowerUp.Upgrade(id);
				UpSuccess();
			}
			break;
		}
    }

    static void UpSuccess()
    {
        ViewWidget.ShowSuccessTip(0, 100);
        initData();
    }

    public static void Open()
    {
        if (panel == null) Init();
        panel.SetActive(true);
        panel.transform.Find("panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280, 0);
        panel.transform.Find("panel").GetComponent<RectTransform>().DOAnchorPosY(0, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -70, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(90, time);
        UIAni();
    }

    static void Close()
    {
        for (int i = 0; i < tweens.Count; i++)
        {
            tweens[i].Kill();
        }
        tweens.Clear();
        panel.transform.Find("panel").GetComponent<RectTransform>().DOAnchorPosY(1280, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70, time).OnComplete(() =>
        {
            ViewHome.Open();
            panel.SetActive(false);
        });
    }
}
