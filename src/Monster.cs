using UnityEngine;

// 怪物，血量和是否boss由预制件设置
public class Monster : Unit
{
    public int hp = 100;
    public bool isBoss;

    // 已受伤害
    private int hurtValue;
    private bool isDie;

    // 返回是否被打死
    public bool Hurt(int value)
    {
        // 死后飞来的子弹不再计算
        if (isDie) return false;

        hurtValue += value;
        if (hurtValue < hp) return false;

        isDie = true;
        Effect.Play("Smoke_End", transform.position);
        gameObject.SetActive(false);
        if (isBoss)
        {
            GameAttribute.curController.BossDie();
        }
        else
        {
            GameAttribute.curController.KillCountAdd();
        }
        return true;
    }

    public override void Reset()
    {
        hurtValue = 0;
        isDie = false;
    }
}
