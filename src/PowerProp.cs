/*
 * Applies and reverts power-up effects, one instance per item id. Trigger applies the effect. A
 * timed effect stores its duration in seconds in value and calls StartTime, which starts a
 * per-frame countdown that reports the remaining fraction to the game view. When the countdown
 * ends, Remove runs Undo and then tells HeroAgent the item is gone. An instant effect acts inside
 * Trigger and calls Remove at once. Because Remove is guarded by isRemoved, an early Remove also
 * ends the countdown, and the effect is never undone twice.
 */
using System.Collections;
using UnityEngine;

// 道具效果基类，限时道具在游戏协程里倒计时，瞬间道具触发后立即移除
public class PowerProp
{
    protected int id;
    protected int value;
    /// <summary>
    /// Set once by Remove and never cleared, so each instance applies Undo and the HeroAgent notice
    /// at most once.
    /// </summary>
    private bool isRemoved;

    public PowerProp(int id)
    {
        this.id = id;
    }

    public virtual void Trigger(byte type, int value)
    {
        this.value = value;
    }

    // 限时道具开始倒计时，value为秒数
    protected void StartTime()
    {
        CoroutineRunner.StartGameRunner(CountDown());
    }

    private IEnumerator CountDown()
    {
        float time = value;
        while (time > 0)
        {
            // Yielding a plain value makes Unity resume the coroutine on the next frame, so the
            // loop ticks once per frame.
            yield return 1;
            // 已被提前移除或替换
            if (isRemoved) yield break;
            time -= Time.deltaTime;
            // The ratio falls from 1 toward 0. With value 5, it reports 0.5 after 2.5 seconds. The
            // final tick can report slightly below 0, because time may overshoot.
            ViewGame.UpdatePowerUpCool(id, time / value);
        }
        // With value 0 the loop body never runs, so the effect is removed as soon as the coroutine
        // starts.
        Remove();
    }

    // 撤销效果
    protected virtual void Undo()
    {
    }

    public void Remove()
    {
        if (isRemoved) return;
        isRemoved = true;
        Undo();
        HeroAgent.PowerUpRemove(id);
    }
}

// 护盾
public class Shield : PowerProp
{
    public Shield(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        base.Trigger(type, value);
        HeroAgent.curHero.SetShield(true);
        StartTime();
    }

    protected override void Undo()
    {
        HeroAgent.curHero.SetShield(false);
    }
}

// 冲刺
public class Rush : PowerProp
{
    public Rush(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        base.Trigger(type, value);
        HeroAgent.curHero.SetRush(true);
        HeroAgent.SpeedUp();
        StartTime();
    }

    protected override void Undo()
    {
        HeroAgent.curHero.SetRush(false);
        HeroAgent.SpeedReset();
    }
}

// 双倍积分
public class DoubleScore : PowerProp
{
    public DoubleScore(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        base.Trigger(type, value);
        GameAttribute.curController.SetDoubleScore(true);
        StartTime();
    }

    protected override void Undo()
    {
        GameAttribute.curController.SetDoubleScore(false);
    }
}

// 磁铁，场景里没有可吸的物品，只计时
public class Magnet : PowerProp
{
    public Magnet(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        base.Trigger(type, value);
        StartTime();
    }
}

// 变身机甲
public class Evolve : PowerProp
{
    public Evolve(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        base.Trigger(type, value);
        HeroAgent.Evo();
        StartTime();
    }

    protected override void Undo()
    {
        HeroAgent.Degenerate();
    }
}

// 血瓶
public class HPBottle : PowerProp
{
    public HPBottle(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        // 传奇升级的血瓶回复量加在瓶子上
        HeroAgent.AddHP(value + DataPowerUp.PlusHPbottle);
        // No countdown is started here, and Undo is the empty base one, so Remove only flags the
        // instance and notifies HeroAgent.
        Remove();
    }
}

// 能量瓶
public class MPBottle : PowerProp
{
    public MPBottle(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        HeroAgent.AddMP(value);
        Remove();
    }
}

// 大招：炸飞附近障碍，伤害附近怪物
public class Super : PowerProp
{
    public Super(int id) : base(id) { }

    public override void Trigger(byte type, int value)
    {
        GameObject go = Effect.GetEffectObj("End_Exo");
        go.transform.SetParent(HeroAgent.curHero.transform);
        go.transform.localPosition = new Vector3(0, 0.5f, 0);

        // Checks everything within radius 10 of the hero. A collider with ColliderUnit is flung;
        // otherwise, one with Monster is hurt. No collider gets both.
        Collider[] cols = Physics.OverlapSphere(HeroAgent.heroPos, 10f);
        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].GetComponent<ColliderUnit>())
            {
                cols[i].GetComponent<ColliderUnit>().HitFly();
            }
            else if (cols[i].GetComponent<Monster>())
            {
                cols[i].GetComponent<Monster>().Hurt(value);
            }
        }
        Remove();
    }
}
