/*
 * Lighty triggers the Exo power-up as soon as its run starts and again each time a
 * skillValue-second cooldown ends. During the cooldown it updates the skill bar every frame with
 * the remaining fraction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Lighty : Hero {

    private float curTime;

    public override void ReadyGo(HeroInfo heroInfo)
    {
        base.ReadyGo(heroInfo);

        SkillTrigger();
    }

    void SkillTrigger()
    {
        HeroAgent.UsePowerUp((int)PowerUpType.Exo, true);

        StartCoroutine(CDCool());
    }

    IEnumerator CDCool()
    {
        curTime = skillValue;
        Debug.Log("skillValue:" + curTime);

        while (curTime > 0)
        {
            curTime -= Time.deltaTime;
            ViewGame.UpdateSkillCool(curTime / skillValue);

            yield return 1;
        }

        SkillTrigger();
    }
    
}
