/*
 * Base for one match: it holds the run's score, coins, diamonds, kills and bonuses, and leaves
 * level building, progress, death and settlement to each mode. GameLoad clears the run, builds the
 * level, readies the hero and the game view, and ReadyGo then applies the bonuses bought before
 * the start. GameReStart repeats this without rebuilding, and GameQuit stops the hero and returns
 * to the menu.
 */
using UnityEngine;

// 一局游戏的控制器基类，关卡和无尽模式各自继承
public abstract class GameController
{
    protected int levelID;
    protected bool isEnd;
    protected int prePosZ;
    protected float score;
    protected int coin;
    protected int diamond;
    protected int killCount;
    protected int bossKillCount;
    protected bool isDoubleCoin;
    // 终点积分加成，0.2为加20%
    protected float endScoreRate;
    // 积分倍率加成
    protected int plusScoreRate;
    protected bool isDoubleScore;
    // 准备界面随机买到的积分加成，百分比
    protected int extraScoreRate;
    // 本局使用的道具数
    protected int powerUpsCount;

    public abstract void GameBuild();
    public abstract void GameUpdate(float posZ);
    public abstract int KillCountAdd();
    public abstract bool GameDie();
    public abstract void End();

    public virtual void BossDie()
    {
        bossKillCount++;
    }

    public virtual void Victory()
    {
    }

    // 清空本局数据
    private void Clear()
    {
        isEnd = isDoubleCoin = isDoubleScore = false;
        score = endScoreRate = 0;
        // Every per-run counter returns to zero here; extraScoreRate is left because ReadyGo sets
        // it afresh.
        prePosZ = coin = diamond = killCount = bossKillCount = plusScoreRate = powerUpsCount = 0;
    }

    // 准备界面点击开始
    public void GameLoad()
    {
        // Clear has to run before GameBuild and ReadyGo, or it would wipe the bonuses set for this
        // run.
        Clear();
        GameBuild();
        HeroAgent.Ready();
        ViewGame.Open();
        SoundManage.PlayGame();
        ReadyGo();
    }

    public virtual void ReadyGo()
    {
        HeroAgent.ReadyGo();
        Environment.Instance.SetFollow();
        // 有双倍金币就用掉一个
        isDoubleCoin = DataPowerUp.HasDoubleCoin;
        // 准备界面的随机加成本局用掉：攻击已算进主角，积分加成留给本局
        extraScoreRate = DataPowerUp.extraScoreRate;
        // The random bonus is cleared right after being copied, so it applies to this run only.
        DataPowerUp.ExtraPlusClear();
        // 准备界面买的双倍积分开局用掉一个
        int doubleScoreID = DataPowerUp.HasDoubleScore;
        if (doubleScoreID > 0)
        {
            HeroAgent.UsePowerUp(doubleScoreID, false);
        }
        ViewGame.ShowGo();
    }

    // 返回实际增加的积分
    public int ScoreAdd(float value)
    {
        // 主角的积分加成和随机积分加成都是百分比
        float rate = (1 + plusScoreRate) * (1 + (HeroAgent.PlusScoreRate + extraScoreRate) / 100f);
        if (isDoubleScore)
        {
            rate *= 2;
        }
        // With plusScoreRate 1, hero rate 10 and extra 5, the rate is 2 × 1.15 = 2.3, or 4.6 with
        // double score; 0.4 then adds 1.84 to score.
        value *= rate;
        score += value;
        ViewGame.UpdateScore((int)score);
        // Score keeps the fraction but the return truncates it, so 1.84 returns 1 and small gains
        // can return 0.
        return (int)value;
    }

    public void CoinAdd(int value)
    {
        coin += value;
        ViewGame.UpdateCoin(coin);
    }

    public void DiamondAdd(int value)
    {
        diamond += value;
        ViewGame.UpdateDiamond(diamond);
    }

    public void SetEndScoreRate(float value)
    {
        endScoreRate = value;
    }

    public void SetPlusScoreRate(int value)
    {
        plusScoreRate = value;
    }

    public void SetDoubleScore(bool value)
    {
        isDoubleScore = value;
    }

    public void PowerUpsUse()
    {
        powerUpsCount++;
    }

    // 暂停：时间停止，不响应操作
    public void GamePause()
    {
        // A time scale of zero halts time-based movement, and input is switched off so nothing is
        // acted on during the pause.
        Time.timeScale = 0;
        HeroAgent.SetInputEnable(false);
    }

    public void CancelPause()
    {
        Time.timeScale = 1;
        HeroAgent.SetInputEnable(true);
    }

    // 重新开始本局
    public virtual void GameReStart()
    {
        // Time scale is restored first in case the restart comes from the pause menu.
        Time.timeScale = 1;
        Clear();
        HeroAgent.Stop();
        HeroAgent.Ready();
        ViewGame.Open();
        ReadyGo();
    }

    // 退出本局，回到主菜单场景
    public virtual void GameQuit()
    {
        HeroAgent.Stop();
        Environment.Instance.Clear();
        Environment.Instance.SwichToMenu();
        // Restored so the menu runs at normal speed after quitting from a pause.
        Time.timeScale = 1;
        SoundManage.PlayMain();
    }
}
