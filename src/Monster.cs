/*
 * Tracks damage to a monster and removes it once total damage reaches hp, crediting the current
 * controller with a boss or a normal kill. A boss is also pushed forward each frame so it stays
 * ahead of the hero until killed; Reset returns it to its start and revives it for a restarted
 * run.
 */
using UnityEngine;

// 怪物，血量和是否boss由预制件设置
public class Monster : Unit
{
    public int hp = 100;
    public bool isBoss;

    // 已受伤害
    private int hurtValue;
    private bool isDie;
    // boss 没被打死前挡在主角前方的距离，在射程之内
    private const float bossDistance = 10;
    private Vector3 startPos;

    void Start()
    {
        startPos = transform.position;
    }

    // 主角赶上 boss 时 boss 向前退，始终挡在路上直到被打死
    void Update()
    {
        if (!isBoss) return;
        Vector3 pos = transform.position;
        float z = HeroAgent.heroPos.z + bossDistance;
        // Only moves forward: with the hero at z 40 a boss at 45 jumps to 50, while one at 60
        // stays put.
        if (pos.z < z) transform.position = new Vector3(pos.x, pos.y, z);
    }

    // 返回是否被打死
    public bool Hurt(int value)
    {
        // 死后飞来的子弹不再计算
        if (isDie) return false;

        hurtValue += value;
        // Damage adds up across hits: with hp 100, hits of 60 and 50 kill on the second hit.
        if (hurtValue < hp) return false;

        isDie = true;
        Effect.Play("Smoke_End", transform.position);
        // Deactivated rather than destroyed, so Reset can bring it back.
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
        transform.position = startPos;
        hurtValue = 0;
        isDie = false;
    }
}
