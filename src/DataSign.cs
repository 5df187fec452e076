/*
 * Keeps a seven-day sign-in: rewards come from the Sign file in day order, and both the count of
 * days signed and the date of the last sign-in are saved. Sign pays the next reward at most once
 * per calendar day, and after all rewards are taken the next new day starts again from the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 七日签到: 每天一次, 签满七天重新开始
/// </summary>
public class DataSign
{
    static List<Prop> signProps = new List<Prop>();
    /// <summary>
    /// 第1到7天的奖励
    /// </summary>
    public static List<Prop> SignProps { get { return signProps; } }

    static int signDays = 0;
    /// <summary>
    /// 本周已签天数, 即已领取的奖励个数; 新的一天签满七天的重新开始
    /// </summary>
    public static int SignDays
    {
        get
        {
            // With seven rewards, signDays is 7 after day seven; it still reads 7 on that same
            // day, and on any later day it reads 0 so the cycle restarts.
            return signDays == signProps.Count && CheckSignAvaible() ? 0 : signDays;
        }
    }

    public static void Init()
    {
        string jsonStr = DataHelper.ReadFile("Sign");
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(jsonStr);

        for (int i = 0; i < arr.Count; i++)
        {
            Hashtable table = (Hashtable)arr[i];
            signProps.Add(new Prop(int.Parse(table["id"].ToString()), table["name"].ToString(), int.Parse(table["num"].ToString())));
        }
        signDays = DataHelper.LoadInt("signDays", 0);
    }

    /// <summary>
    /// Local date as yyyyMMdd, compared as a string with the saved signDate.
    /// </summary>
    static string Today { get { return DateTime.Now.ToString("yyyyMMdd"); } }

    /// <summary>
    /// 今天还没签到
    /// </summary>
    public static bool CheckSignAvaible()
    {
        return DataHelper.LoadString("signDate", string.Empty) != Today;
    }

    /// <summary>
    /// 签到, 发放今天的奖励; 今天已签过返回false
    /// </summary>
    public static bool Sign()
    {
        if (!CheckSignAvaible())
        {
            return false;
        }
        // Takes the wrapped value so that the index is 0 after a full week rather than past the
        // end of the list.
        signDays = SignDays;
        Prop prop = signProps[signDays];
        if (prop.id < 500)
        {
            DataProp.GetAeward(prop);
        }
        else
        {
            DataProp.GetHero(prop.id);
        }
        signDays++;
        DataHelper.Save("signDays", signDays);
        // The date is saved after the count, so a day is marked used only once its reward has been
        // given.
        DataHelper.Save("signDate", Today);
        return true;
    }
}
