/*
 * Holds the player's phy, coin and diamond balances as static state, loaded with defaults from
 * DataHelper and saved back on every change. Init must run first: it loads these values,
 * initialises the other data modules, and starts a coroutine that restores phy over time.
 */
using UnityEngine;
using System.Collections;

public class Player
{
    private static int coin = 0;
    private static int diamond = 0;
    private static int phy = 0;
    private static int totalCoin = 0;
    private static float curTime = 0;
    public static int Phy
    {
        get
        {
            return phy;
        }
    }
    public static int Coin
    {
        get
        {
            return coin;
        }
    }
    public static int Diamond
    {
        get
        {
            return diamond;
        }
    }

    public static void Init()
    {
        UserInfoInit();
        DataProp.Init();
        DataHero.Init();
        DataPowerUp.Init();
        DataSign.Init();
        DataShop.Init();
        DataTask.Init();
        DataLevel.Init();
        SoundManage.Init();
        DataGuide.Init();
        DataClassic.Init();
        DataRank.Init();

        CoroutineRunner.StartCoroutineRunner(PhyRecovery());
    }
    private static void UserInfoInit()
    {
        // First-run defaults are 8 phy, 1000 coins and 5 diamonds.
        phy = DataHelper.LoadInt("phy", 8);
        coin = DataHelper.LoadInt("coin", 1000);
        diamond = DataHelper.LoadInt("diamond", 5);
        totalCoin = DataHelper.LoadInt("totalCoin", 0);
    }
    static IEnumerator PhyRecovery()
    {
        while (true)
        {
            // Yields every frame. Time accrues only while phy is below 8, and curTime is kept
            // rather than reset while phy is full.
            yield return 1;
            if (phy < 8)
            {
                curTime += Time.deltaTime;
                if (curTime > 60)
                {
                    // After more than 60 s below 8, phy gains 1 plus DataPowerUp.PlusPHYRate. With
                    // a rate of 1, phy at 7 becomes 9, above the cap.
                    ModifyPhy(1 + DataPowerUp.PlusPHYRate);
                    curTime = 0;
                }
            }
        }
    }

    public static void ModifyPhy(int value)
    {
        phy += value;
        DataHelper.Save("phy", phy);
        ViewTitle.Refresh();
    }
    public static void ModifyCoin(int value)
    {
        coin += value;

        DataHelper.Save("coin", coin);
        ViewTitle.Refresh();

        // Only gains count toward totalCoin, so spending never lowers the total that DataTask
        // checks.
        if (value > 0)
        {
            totalCoin += value;
            DataHelper.Save("totalCoin", totalCoin);
            DataTask.CoinGain(totalCoin);
        }
    }
    public static void ModifyDiamond(int value)
    {
        diamond += value;
        DataHelper.Save("diamond", diamond);
        ViewTitle.Refresh();
    }

    /// <summary>
    /// The Enough checks never deduct anything; callers spend with the matching Modify method. A
    /// shortfall opens a purchase view and returns false.
    /// </summary>
    public static bool DiamondEnough(int cast)
    {
        bool isEnough = diamond - cast >= 0;
        if (!isEnough)
        {
            ViewGiftbag.OpenDiamondPack(null);
        }
        return isEnough;
    }
    public static bool CoinEnough(int cast)
    {
        bool isEnough = coin - cast >= 0;
        if (!isEnough)
        {
            if (NetTimeUtil.isBlack)
            {
                ViewGiftbag.OpenDiamondPack(null);
            }
            else
            {
                ViewShop.Open(true, 0);
            }
        }
        return isEnough;
    }
 
    public static bool PhyEnough(int cast)
    {
        bool isEnough = phy - cast >= 0;
        if (!isEnough)
        {
            ViewGiftbag.OpenDiamondPack(null);
        }
        return isEnough;
    }
}
