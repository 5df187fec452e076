/*
 * Runs endless mode on top of GameController. It builds a road from a random ordinary level,
 * scores distance as the hero moves forward, pays a reward for each 100-unit section, and on death
 * offers revival before End settles coins, diamonds and records.
 * GameAttribute.SetClassicController makes the single instance the current controller.
 */
using System.Collections.Generic;
using UnityEngine;

// 无尽模式控制器，继承GameController
public class ClassicController : GameController
{
    private static ClassicController instance;
    public static ClassicController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ClassicController();
            }
            return instance;
        }
    }

    // 每段长度
    private const int sectionLength = 100;
    // 已通过的段数
    private int section;

    // 无尽模式没有自己的关卡文件，随机取一个普通关卡的路面
    public override void GameBuild()
    {
        // Levels with gameMode below 10 are the ordinary ones; at least one must exist for the
        // random pick to index into the list.
        List<Level> list = new List<Level>();
        foreach (Level level in DataLevel.LeveList)
        {
            if (level.gameMode < 10)
            {
                list.Add(level);
            }
        }
        PassGenerator.Instance.Build(list[Random.Range(0, list.Count)]);
        section = 0;
        Umeng.Analytics.Event("classic_mode");
    }

    public override void GameReStart()
    {
        // 先重置路面：它会停掉关卡协程，放在后面会停掉开局触发的道具倒计时
        section = 0;
        PassGenerator.Instance.Reset();
        base.GameReStart();
    }

    public override void GameQuit()
    {
        PassGenerator.Instance.Stop();
        base.GameQuit();
        ViewGame.Close();
        ViewHome.Open();
    }

    public override void GameUpdate(float posZ)
    {
        if (isEnd) return;

        // prePosZ holds the furthest whole unit reached, so score rises only when a new unit is
        // passed, not while standing still or moving back.
        int heroPosZ = (int)posZ;
        // 每跑过一个新单位加0.4分
        if (heroPosZ > prePosZ)
        {
            prePosZ = heroPosZ;
            ScoreAdd(0.4f);
            // The bar shows progress within the current section: at z 250 it is 50 / 100 = 0.5.
            ViewGame.UpdateRunBar((float)(heroPosZ % sectionLength) / sectionLength);

            // 跑完一段领取该段奖励
            if (heroPosZ / sectionLength > section)
            {
                // Reaching z 100 gives 100 / 100 = 1 > 0, so the reward for section 0 is paid and
                // section becomes 1; at most one section is paid per call.
                DataClassic.AddReward(DataClassic.GetRunReward(section));
                section++;
            }
        }
    }

    public override int KillCountAdd()
    {
        killCount++;
        // Each kill adds 115 base points, multiplied as in ScoreAdd, and returns the points
        // actually added.
        return ScoreAdd(115);
    }

    // 死亡时弹出复活提示
    public override bool GameDie()
    {
        ViewGame.ShowReviveDialog("好可惜!已经跑了" + prePosZ + "米！\n是否复活？");
        // Returning true means the death is handled by the dialog; End runs only if revival is
        // declined.
        return true;
    }

    // 放弃复活，结算
    public override void End()
    {
        isEnd = true;
        HeroAgent.SetEnable(false);
        if (isDoubleCoin)
        {
            // Only this run's coins are doubled, before they are added to the player.
            coin *= 2;
        }
        Player.ModifyCoin(coin);
        Player.ModifyDiamond(diamond);
        DataClassic.UpdateHistoryValue((int)score, killCount, section);
        ViewResult.OpenFail((int)score, coin, HeroAgent.PlusScoreRate);
    }
}
