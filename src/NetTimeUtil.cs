/*
 * Holds feature switches, all off by default, and runs the once-a-day refresh. CheckNewDay
 * compares today's local date with the saved login day and resets props and tasks only when they
 * differ; LoginClear empties the saved day so the next check refreshes.
 */
using System;

/// <summary>
/// 运营开关(默认全关)和每日刷新
/// </summary>
public class NetTimeUtil
{
    //黑包
    public static bool isBlack = false;
    //大黑包: 直接购买
    public static bool doubleBlack = false;
    //春节礼包
    public static bool springSale = false;
    public static bool autoChangeHero = false;
    public static bool redpaperIconShow = false;
    //红包类型 0为关闭
    public static int redpaperType = 0;

    /// <summary>
    /// 新的一天第一次检查时做每日刷新
    /// </summary>
    public static void CheckNewDay()
    {
        string today = DateTime.Now.ToString("yyyyMMdd");
        if (DataHelper.LoadString("loginDay", string.Empty) == today)
        {
            return;
        }
        DataProp.DailyReset();
        DataTask.DailyReset();
        // Saved after the resets, so the day counts as handled only once they have run.
        DataHelper.Save("loginDay", today);
    }

    /// <summary>
    /// 清除登录日期, 下次检查即为新的一天
    /// </summary>
    public static void LoginClear()
    {
        DataHelper.Save("loginDay", string.Empty);
    }
}
