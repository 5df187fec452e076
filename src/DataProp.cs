/*
 * Grants rewards from three sources: a fixed luck-draw table with a free-draw flag, direct grants,
 * and gift-code redemption. GetAeward is the single dispatcher; it routes a Prop by id to coins,
 * diamonds, phy or a power-up count. Redemption runs as a coroutine that posts the code as JSON.
 * On success it grants each returned entry through GetAeward or the hero path, then shows every
 * entry in an award view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataProp
{
    static List<Prop> luckProps = new List<Prop>();
    public static List<Prop> LuckProps
    {
        get
        {
            return luckProps;
        }
    }
    /// <summary>
    /// True while the saved flag is 0, which is also the default on first run. GetLuckReward sets
    /// the flag to 1, and DailyReset puts it back to 0.
    /// </summary>
    public static bool LuckDrawHasFree
    {
        get
        {
            return DataHelper.LoadInt("luckDrawHasFree", 0) == 0 ? true : false;
        }
    }

    /// <summary>
    /// Entries are appended in a fixed order, so list index 0 to 7 is the slot that GetLuckReward
    /// receives. Each id follows GetAeward's routing: id 1 pays diamonds and id 0 pays coins.
    /// </summary>
    public static void Init()
    {
        luckProps.Add(new Prop(1, "钻石", 20));
        luckProps.Add(new Prop(1, "钻石", 5));
        luckProps.Add(new Prop(203, "磁铁", 3));
        luckProps.Add(new Prop(302, "大招", 3));
        luckProps.Add(new Prop(202, "双倍金币", 3));
        luckProps.Add(new Prop(204, "机甲召唤", 5));
        luckProps.Add(new Prop(0, "金币", 1000));
        luckProps.Add(new Prop(0, "金币", 8000));
    }

    public static void DailyReset()
    {
        DataHelper.Save("luckDrawHasFree", 0);
    }

    /// <summary>
    /// The id here is a list index, not a Prop id. The free flag is spent on every call before the
    /// reward is granted. Prop is a struct, so the caller gets a copy.
    /// </summary>
    public static Prop GetLuckReward(int id)
    {
        DataHelper.Save("luckDrawHasFree", 1);
        Prop p = luckProps[id];
        GetAeward(p);
        return p;
    }

    /// <summary>
    /// Ids 0, 1 and 2 are currencies; every other id goes to DataPowerUp.Add, which logs and skips
    /// ids it does not know.
    /// </summary>
    public static void GetAeward(Prop prop)
    {
        if (prop.id == 0)
        {
            Player.ModifyCoin(prop.num);
        }
        else if (prop.id == 1)
        {
            Player.ModifyDiamond(prop.num);
        }
        else if (prop.id == 2)
        {
            Player.ModifyPhy(prop.num);
        }
        else
        {
            DataPowerUp.Add(prop.id, prop.num);
        }
    }

    /// <summary>
    /// Only 501 and 502 map to hero slots 1 and 2; any other id does nothing.
    /// </summary>
    public static void GetHero(int id)
    {
        if (id == 501)
        {
            DataHero.SetHeroOwn(1);
        }
        else if(id==502)
        {
            DataHero.SetHeroOwn(2);
        }
    }

    public static void ReceiveCodeGift(string code)
    {
        CoroutineRunner.StartCoroutineRunner(CodeGiftRequest(code));
    }

    /// <summary>
    /// Sends the whole request as one JSON string in the form field "msg" and waits for the reply;
    /// a network error is only logged.
    /// </summary>
    static IEnumerator CodeGiftRequest(string code)
    {
        Hashtable table = new Hashtable();
        table["skyAppId"] = "YOUR_SKY_APP_ID";
        table["playerAccount"] = "player";
        table["serverId"] = string.Empty;
        table["giftCode"] = code;
        table["channelId"] = AndroidInterface.Instance.channelStr;

        WWWForm form = new WWWForm();
        form.AddField("msg", MiniJSON.jsonEncode(table));
        WWW respond = new WWW("http://gameservice.example:8000/game-common-mis/json/giftcode/exchange.do", form);
        yield return respond;
        if (respond.error != null)
        {
            Debug.Log("Err:" + respond.error);
        }
        else
        {
            Debug.Log("respond:" + respond.text.Trim());
            Hashtable dataStr = (Hashtable)MiniJSON.jsonDecode(respond.text.Trim());
            string result = dataStr["result"].ToString();

            // A result of "0" means success with a giftProps array; any other result shows the
            // server's msg text to the player.
            if (result.Equals("0"))
            {
                ArrayList arr = (ArrayList)dataStr["giftProps"];
                CodeGiftSuccessReceive(arr);
            }
            else
            {
                ViewMsg.Open(dataStr["msg"].ToString(), "提示");
            }
        }
    }
    static void CodeGiftSuccessReceive(ArrayList arr)
    {
        Prop[] props = new Prop[arr.Count];
        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable propT = (Hashtable)arr[i];
            int id = int.Parse(propT["propId"].ToString());
            string name = propT["propName"].ToString();
            int num = int.Parse(propT["count"].ToString());
            Debug.Log("propId:" + id + " count:" + num);

            props[i] = new Prop(id, name, num);

            // Ids below 500 go to GetAeward and the rest go to GetHero. Every entry still appears
            // in the award view, even those GetHero ignores.
            if (id < 500)
            {
                GetAeward(props[i]);
            }
            else
            {
                GetHero(id);
            }
        }
        ViewAward.Open("成功获得", props);
    }
}
/// <summary>
/// A value type, so a copy held by a caller is independent of the luckProps entry it came from.
/// </summary>
public struct Prop
{
    public int id;
    public string name;
    public int num;

    public Prop(int id, string name, int num)
    {
        this.id = id;
        this.name = name;
        this.num = num;
    }
}
