using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Hero whose double jump recharges after skillValue seconds.
/// </summary>
public class Juccumy : Hero {

    private float curTime;

    override public void ReadyGo(HeroInfo heroInfo)
    {
        base.ReadyGo(heroInfo);

        heroController.SetCanDoubleJump();
        heroController.SetCallBack(DoubleJumpTrriger);
    }

    void DoubleJumpTrriger()
    {
        // The base class's coroutines (the mech's IEEvolve) go on; no cooldown is running here,
        // since the double jump comes back only when one ends.
        StartCoroutine(CDCool());
    }

    IEnumerator CDCool()
    {
        curTime = skillValue;

        while (curTime>0)
        {
            curTime -= Time.deltaTime;
            // Reports remaining cooldown as a 1 to 0 fraction; a skillValue of zero divides by
            // zero.
            ViewGame.UpdateSkillCool(curTime/skillValue);

            yield return 1;
        }
        heroController.SetCanDoubleJump();
    }
}
