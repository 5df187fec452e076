// Stand-in for the phone's channel SDK behind AndroidInterface, written from the game's calls.
using UnityEngine;

public static class ChannelSdk
{
    /// <summary>
    /// Set only by a test's own call; every other payment answers unpaid.
    /// </summary>
    internal static bool paid = false;
    public static string channel = "000000";
    /// <summary>
    /// SIM carrier as AndroidInterface.SimType: 0 移动, 1 联通, 2 电信, 3 无卡.
    /// </summary>
    public static int simType = 0;
    /// <summary>
    /// Phone music switch: 0 off, 1 on, other: no switch.
    /// </summary>
    public static int musicOn = 2;
    public static bool useExit = false;

    public static bool Pay(string pid, int price, bool isChannel)
    {
        Debug.Log("ChannelSdk.Pay " + pid + " " + price + "元 " + (isChannel ? "channel" : "sms") + ": " + (paid ? "paid" : "unpaid"));
        return paid;
    }

    /// <summary>
    /// The SDK's own exit dialog, taken as confirmed.
    /// </summary>
    public static void Exit()
    {
        Debug.Log("ChannelSdk.Exit");
        Application.Quit();
    }

    public static void Pause()
    {
        Debug.Log("ChannelSdk.Pause");
    }
}
