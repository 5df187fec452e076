/*
 * Loads the Shop table into a dictionary keyed by pid, restores how often each item was bought,
 * and handles purchases. A paid item goes through ViewPayBox, while a free one goes straight to
 * the four-argument Buy. A successful purchase grants the target and the item list, raises the
 * count, saves, and then runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// 商品表和购买
/// </summary>
public class DataShop
{
    static Dictionary<string, ShopItem> shopDic = new Dictionary<string, ShopItem>();

    public static void Init()
    {
        string jsonStr = DataHelper.ReadFile("Shop");
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(jsonStr);

        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable table = (Hashtable)arr[i];
            ArrayList itemArr = (ArrayList)table["items"];
            Prop[] items = new Prop[itemArr.Count];
            for (int j = 0; j < items.Length; j++)
            {
                Hashtable p = (Hashtable)itemArr[j];
                // Every value is read through ToString and int.Parse, so numbers may be stored as
                // JSON numbers or as strings; a missing key throws.
                items[j] = new Prop(int.Parse(p["id"].ToString()), p["name"].ToString(), int.Parse(p["num"].ToString()));
            }
            string pid = table["pid"].ToString();
            // Dictionary.Add throws on a duplicate pid, so each pid must appear only once in the
            // table.
            shopDic.Add(pid, new ShopItem(pid, table["name"].ToString(), int.Parse(table["price"].ToString()),
                                          table["target"].ToString(), items));
        }

        //已购买次数 pid:次数
        string dataStr = DataHelper.LoadString("localDataShop", string.Empty);
        if (!string.IsNullOrEmpty(dataStr))
        {
            Hashtable localData = (Hashtable)MiniJSON.jsonDecode(dataStr);
            foreach (DictionaryEntry item in localData)
            {
                // Saved counts are laid over the table by pid; a saved pid that is absent from the
                // table throws.
                shopDic[item.Key.ToString()].buyCount = int.Parse(item.Value.ToString());
            }
        }
    }

    static void Save()
    {
        Hashtable table = new Hashtable();
        foreach (KeyValuePair<string, ShopItem> item in shopDic)
        {
            // Only the counts are stored, as a JSON object mapping pid to count.
            table.Add(item.Key, item.Value.buyCount);
        }
        DataHelper.Save("localDataShop", MiniJSON.jsonEncode(table));
    }

    public static ShopItem GetShopItem(string pid)
    {
        // An unknown pid throws KeyNotFoundException; both Buy overloads index the dictionary the
        // same way.
        return shopDic[pid];
    }

    /// <summary>
    /// 打开支付方式选择; 免费商品直接领取
    /// </summary>
    public static void Buy(string pid, int id = 0, UnityAction callback = null)
    {
        if (shopDic[pid].price == 0)
        {
            // id passes through unchanged and names the hero or power-up that the FullProp,
            // FullLevel, FullADV and Hero targets act on.
            Buy(pid, false, id, callback);
            return;
        }
        ViewPayBox.Open(pid, id, callback);
    }

    /// <summary>
    /// 短信或渠道支付, 成功后发放商品, 记录次数, 执行回调
    /// </summary>
    public static void Buy(string pid, bool isChannel, int id, UnityAction callback)
    {
        ShopItem item = shopDic[pid];
        // Payment is attempted only when the price is above zero; on failure a message is shown
        // and nothing is granted, counted or called back.
        if (item.price > 0 && !AndroidInterface.Instance.Pay(pid, item.price, isChannel))
        {
            ViewMsg.Open("支付未成功", "提示");
            return;
        }

        Give(item, id);
        item.buyCount++;
        Save();

        if (callback != null)
        {
            callback();
        }
    }

    static void Give(ShopItem item, int id)
    {
        // target picks one extra action; an unknown target grants only the item list.
        switch (item.target)
        {
            case "FullProp":
                DataPowerUp.UpgradeMax(id);
                break;
            case "FullLevel":
                DataHero.OneKeyFullLevel(id);
                break;
            case "FullADV":
                DataHero.OneKeyFullADVLevel(id);
                break;
            case "Hero":
                DataHero.SetHeroOwn(id);
                break;
            case "UnlockLevel":
                DataLevel.UnLackLev();
                break;
        }

        for (int i = 0; i < item.items.Length; i++)
        {
            // Ids below 500 are props and ids from 500 up are heroes, the same split DataSign
            // uses.
            if (item.items[i].id < 500)
            {
                DataProp.GetAeward(item.items[i]);
            }
            else
            {
                DataProp.GetHero(item.items[i].id);
            }
        }
    }
}
