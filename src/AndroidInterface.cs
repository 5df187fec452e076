/*
 * Wraps ChannelSdk behind one lazily created instance, so game code asks a single object for the
 * channel name, the carrier, the music switch, exit, pause and payment. Each member forwards
 * straight to ChannelSdk; only ExitGame calls Application.Quit instead.
 */
using UnityEngine;

/// <summary>
/// 渠道SDK桥接: 支付、退出、暂停、音乐开关、运营商和渠道号
/// </summary>
public class AndroidInterface
{
    static AndroidInterface instance;
    public static AndroidInterface Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AndroidInterface();
            }
            return instance;
        }
    }

    public enum SimType
    {
        ChinaMobile = 0,
        ChinaUnicom = 1,
        ChinaTelecom = 2,
        None = 3,
    }

    public string channelStr { get { return ChannelSdk.channel; } }
    /// <summary>
    /// The raw number is cast to SimType, so 0 to 2 map to the three carriers and 3 to None.
    /// </summary>
    public SimType simType { get { return (SimType)ChannelSdk.simType; } }

    /// <summary>
    /// 0关 1开 其他:手机没有开关
    /// </summary>
    public int isMusicOn()
    {
        return ChannelSdk.musicOn;
    }

    public bool UseSDKExit()
    {
        return ChannelSdk.useExit;
    }

    public void SDKExit()
    {
        ChannelSdk.Exit();
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void GamePause()
    {
        ChannelSdk.Pause();
    }

    /// <summary>
    /// 支付, 价格单位元; 返回是否支付成功
    /// </summary>
    public bool Pay(string pid, int price, bool isChannel)
    {
        // Price is in yuan; the returned flag is all DataShop uses to decide whether to grant the
        // goods.
        return ChannelSdk.Pay(pid, price, isChannel);
    }
}
