/*
 * Keeps one current hero and forwards game calls to it through static members, so the rest of the
 * game never holds a hero reference itself. Heroes are built on first use per ID from three loaded
 * prefabs and cached, so switching only changes which one is active. Selecting a hero plays a
 * short intro tween. Ready resets transforms and the camera, ReadyGo clears leftover power-ups and
 * applies level-10 bonuses, and Stop clears power-ups and reselects the same hero. Most members
 * read curHero directly, so a hero must be selected before they are called.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class HeroAgent
{
    /// <summary>
    /// Index of the selected hero; SelectHeroByDir and SelectRandomHero keep it within 0 to
    /// totalHeroNum - 1.
    /// </summary>
    private static sbyte curID = 0;
    public static sbyte ID
    {
        get
        {
            return curID;
        }
    }

    /// <summary>
    /// Set only by SelectHero; it is null until the first selection, and the property getters here
    /// dereference it without a check.
    /// </summary>
    public static Hero curHero;

    public static Vector3 heroPos
    {
        get
        {
            return curHero.heroPos;
        }
    }

    public static Transform tran
    {
        get
        {
            return curHero.transform;
        }
    }

    public static bool IsHurt
    {
        get
        {
            return curHero.IsHurt;
        }
    }

    /// <summary>
    /// Running power-up effects keyed by power-up ID, one per ID; PowerPropTrigger adds entries and
    /// PowerUpRemove drops them.
    /// </summary>
    private static Dictionary<int, PowerProp> actPowerUpDic = new Dictionary<int, PowerProp>();
    /// <summary>
    /// Cache of built heroes by ID, so GetHero instantiates each ID's prefabs only once.
    /// </summary>
    private static Dictionary<int, Hero> heroDic = new Dictionary<int, Hero>();
    private static byte totalHeroNum = 4;

    public static int PlusScoreRate
    {
        get
        {
            return curHero.PlusScoreRate;
        }
    }


    /// <summary>
    /// Returns the cached hero, or builds one: loads Hero_&lt;id&gt;, Model_&lt;id&gt; and
    /// ModelMech_&lt;id&gt; from Resources and renames the two models to "model" and "modelMech",
    /// because later code finds them by those names. It then parents them under the hero and adds a
    /// gravity-free Rigidbody and a CharacterController of height 1 centred at 0.5, so its capsule
    /// spans y 0 to 1 from the hero origin.
    /// </summary>
    private static Hero GetHero(int id)
    {
        if (heroDic.ContainsKey(id))
        {
            return heroDic[id];
        }

        GameObject heroGo = MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Hero/Hero_" + id));
        GameObject modelGo = MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Hero/Model/Model_" + id));
        GameObject modelMechGo = MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Hero/ModelMech/ModelMech_" + id));
        modelGo.name = "model";
        modelMechGo.name = "modelMech";
        heroGo.transform.SetParent(Global.GameScene);
        modelGo.transform.SetParent(heroGo.transform);
        modelMechGo.transform.SetParent(heroGo.transform);

        Rigidbody rigidbody = heroGo.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        CharacterController cc = heroGo.AddComponent<CharacterController>();
        cc.radius = 0.4f;
        cc.height = 1f;
        cc.center = new Vector3(0, 0.5f, 0);
        // The Hero component must already be on the Hero_<id> prefab; it is read here, not added.
        Hero hero = heroGo.GetComponent<Hero>();
        heroDic.Add(id, hero);

        return hero;
    }

    // 每局重回游戏选当前英雄
    public static void SelectCurHero()
    {
        SelectHero(curID);
    }

    // 每局开始选中英雄
    public static void SelectRandomHero()
    {
        // 目标关卡大于4且开启自动切换时随机切换英雄
        if (DataLevel.TargetLevID > 4 && NetTimeUtil.autoChangeHero)
        {
            // Random.Range with int arguments excludes the maximum, so this gives 0 to 3.
            sbyte random = (sbyte)Random.Range(0, totalHeroNum);
            SelectHero(random);
        }
        else
        {
            SelectHero(curID);
        }
    }

    // 点击切换英雄上下按钮
    public static sbyte SelectHeroByDir(sbyte dir)
    {
        // Wraps around: with 4 heroes, 3 + 1 gives 0 and 0 - 1 gives 3.
        sbyte targetID = (sbyte)(curID + dir);
        if (targetID > totalHeroNum - 1)
        {
            targetID = 0;
        }
        else if (targetID < 0)
        {
            targetID = (sbyte)(totalHeroNum - 1);
        }

        SelectHero(targetID);

        return targetID;
    }

    // 切换完英雄隐藏之前的英雄
    private static void SelectHero(sbyte id)
    {
        // Only a different, existing hero is hidden; reselecting the same ID keeps it active and
        // replays the intro.
        if (id != curID && curHero != null)
        {
            GameObject go = curHero.gameObject;
            go.SetActive(false);
            go.transform.Find("model").GetComponent<RoleAni>().Stop();
        }
        curID = id;
        curHero = GetHero(id);
        curHero.gameObject.SetActive(true);

        // The hero's own mech model is hidden and the normal model shown for the selection screen.
        Transform modelMechMesh = curHero.transform.Find("modelMech");
        modelMechMesh.gameObject.SetActive(false);

        Environment.Instance.ShowMech(curID);

        Transform model = curHero.transform.Find("model");
        model.gameObject.SetActive(true);

        SoundManage.PlaySlogan("slogan_" + id);
        ViewReady.ShowHeroTitle(id);
        // Intro: clear the rotation, place the hero at a fixed local spot, move 5 units along
        // local Z over 0.5 s, then turn to -180 degrees and play the main pose. SetUpdate(true)
        // runs these tweens independently of the time scale, so they play even when it is 0.
        curHero.transform.rotation = Quaternion.Euler(Vector3.zero);
        model.GetComponent<RoleAni>().PlayRun();
        curHero.transform.localPosition = new Vector3(0.16f, -1.45f, 0);
        curHero.transform.DOLocalMoveZ(5, 0.5f).SetUpdate(true).OnComplete(() =>
        {
            curHero.transform.DOLocalRotate(new Vector3(0, -180, 0), 0.5f).SetUpdate(true);
            model.GetComponent<RoleAni>().PlayMain();
        });
    }

    // 点击开始游戏主角朝前跑
    public static void MoveForward()
    {
        // Starts the run animation and moves to world Z -1 over 0.4 s; Ready kills this tween.
        tran.Find("model").GetComponent<RoleAni>().PlayRun();
        tran.DOMoveZ(-1, 0.4f);
    }

    public static void Ready()
    {
        // Kills any running tweens on the hero transform, such as the intro or MoveForward, so
        // they cannot move it after the reset below.
        tran.DOKill();
        curHero.transform.Find("model").localPosition = Vector3.zero;
        curHero.transform.Find("modelMech").localPosition = Vector3.zero;
        curHero.transform.Find("model").localScale = Vector3.one;
        curHero.transform.Find("modelMech").localScale = Vector3.one;
        curHero.transform.rotation = Quaternion.identity;
        tran.Find("model").rotation = Quaternion.identity;
        tran.Find("modelMech").rotation = Quaternion.identity;

        curHero.transform.Find("model").GetComponent<RoleAni>().Stop();

        curHero.Ready(curID);
        GameCamera.Instance.Ready(tran);
    }

    public static void ReadyGo()
    {
        // Iterates over a copy of the values, so the loop does not depend on actPowerUpDic staying
        // unchanged while Remove runs.
        List<PowerProp> list = new List<PowerProp>(actPowerUpDic.Values);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Remove();
        }
        list.Clear();

        GameCamera.Instance.Run();
        HeroInfo heroInfo = DataHero.GetHero(curID);
        curHero.ReadyGo(heroInfo);
        // 10级及以上属性增加
        if (heroInfo.level >= 10)
        {
            switch (curID)
            {
                // 漆酱兔 开局增加额外法力
                case 0:
                    curHero.SetExtraMpRate(2);
                    break;
                // 独眼小白 终点积分增加20%
                case 1:
                    GameAttribute.curController.SetEndScoreRate(0.2f);
                    break;
                // 有点奇怪 开局额外获取法力
                case 2:
                    curHero.SetExtraMpRate(5);
                    break;
                // 猫猫剔剔 开局获得一个道具
                case 3:
                    DataPowerUp.Add(303, 1);
                    break;
                // 假牙象新 增加积分倍率
                case 4:
                    GameAttribute.curController.SetPlusScoreRate(1);
                    break;
            }
        }
    }



    public static void Evo()
    {
        curHero.Evolve();
    }

    public static void Degenerate()
    {
        curHero.Degenerate();
    }

    // 使用道具，也分情况免费使用
    public static void UsePowerUp(int id, bool free = true)
    {
        // Maps a power-up ID to its effect class; any unlisted ID falls back to a Shield.
        PowerProp powerProp = null;
        switch (id)
        {
            case 200:
                powerProp = new Shield(id);
                break;
            case 201:
                powerProp = new Rush(id);
                break;
            case 202:
                powerProp = new DoubleScore(id);
                break;
            case 203:
                powerProp = new Magnet(id);
                break;
            case 204:
                powerProp = new Evolve(id);
                break;
            case 300:
                powerProp = new HPBottle(id);
                break;
            case 301:
                powerProp = new MPBottle(id);
                break;
            case 302:
                powerProp = new Super(id);
                break;
            default:
                powerProp = new Shield(id);
                break;
        }

        // The effect starts before any count is taken, so a free use (the default) never touches
        // stored counts; only free == false reports the use and calls DataPowerUp.Sub.
        PowerPropTrigger(id, powerProp);

        // 道具的数量扣除
        if (!free)
        {
            GameAttribute.curController.PowerUpsUse();
            DataPowerUp.Sub(id);
        }
    }

    private static void PowerPropTrigger(int id, PowerProp powerProp)
    {
        // 如果之前存在相同的道具，删除掉
        if (actPowerUpDic.ContainsKey(id))
        {
            // Ends the running effect with the same ID before the new one is started.
            actPowerUpDic[id].Remove();
        }
        // Type and value come from DataPowerUp's record for this ID, so every ID used here needs a
        // record there.
        PowerUp powerUp = DataPowerUp.GetPowerUp(id);
        // 显示倒计时的图标
        ViewGame.AddPowerUpIcon(id);
        actPowerUpDic.Add(id, powerProp);
        // 触发道具效果
        powerProp.Trigger(powerUp.type, powerUp.Value);
    }

    /// <summary>
    /// Counterpart of PowerPropTrigger: hides the countdown icon and drops the ID from the active
    /// set.
    /// </summary>
    public static void PowerUpRemove(int id)
    {
        ViewGame.RemovePowerUpIcon(id);
        actPowerUpDic.Remove(id);
    }

    /// <summary>
    /// Reviving first starts a Shield (ID 200) as a free use.
    /// </summary>
    public static void Revive()
    {
        UsePowerUp(200);
        curHero.Revive();
    }

    public static void AddHP(int value)
    {
        curHero.AddHP(value);
        // Shows the amount as a green popup at the hero's position; AddMP uses blue.
        ViewWidget.PopGreen(value, heroPos);
    }

    public static void AddMP(int value)
    {
        curHero.AddMP(value);
        ViewWidget.PopBlue(value, heroPos);
    }

    public static void Stop()
    {
        // Same cleanup as ReadyGo, then the controller is cleared and the current hero reselected,
        // which replays the selection intro.
        List<PowerProp> list = new List<PowerProp>(actPowerUpDic.Values);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Remove();
        }
        list.Clear();

        curHero.ClearController();
        SelectHero(curID);
        GameCamera.Instance.Stop();
    }

    public static void SetEnable(bool value)
    {
        curHero.SetEnable(value);
    }

    public static void SetInputEnable(bool value)
    {
        curHero.heroController.SetInputEnable(value);
    }

    public static void SpeedSlowDown()
    {
        curHero.heroController.SpeedSlowDown();
        // Slowing down also starts a free Shield (ID 200).
        UsePowerUp(200);
    }

    public static void SpeedUp()
    {
        curHero.heroController.SpeedUp();
    }

    public static void SpeedReset()
    {
        curHero.heroController.SpeedReset();
    }

    public static void SpeedAdd()
    {
        curHero.heroController.SpeedAdd();
    }

    public static void SetSpeed(int value)
    {
        curHero.heroController.SetSpeed(value);
    }

    public static HeroController GetCurController()
    {
        return curHero.heroController;
    }

}
