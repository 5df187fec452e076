/*
 * Drives the in-game HUD: Open builds it once through Init, which caches every label, bar and
 * button, then resets the counters, goal panel, power-up counts and skill icon for a new run.
 * Other code pushes values in through the public Update, Reach and cool methods, which write to
 * those cached references. The pause, restart, quit and revive dialogs hand control to
 * GameAttribute.curController and share CloseDialog. Active power-up icons live in
 * curPowerUpItemList, each named by its id, and are laid out 95 units apart from the left.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections;

public class ViewGame
{
    private static GameObject panel;
    private static GameObject dialogs;
    private static GameObject pause_dialog;
    private static Image goImage;

    private static Image maxHP;
    private static Image curHP;
    private static Image skillIcon;
    private static Image skillCool;

    private static GameObject goal;
    private static Text scoreLabel;
    private static Text coinLabel;
    private static Text diamondLabel;
    private static Transform coinIcon;
    private static Text goalScoreLabel;
    private static Text goalKillLabel;
    private static GameObject goalScoreGet;
    private static GameObject goalKillGet;
    private static Transform buttom;
    private static GameObject runBar;
    private static GameObject mpBar;
    private static Image runBarValue;
    private static Image mpBarValue;
    private static Transform left;
    private static Transform powerupParent;
    private static GameObject powerupItem ;

    /// <summary>
    /// Clones of powerupItem for the power-ups now running, in on-screen order; each clone's name
    /// is its id as text, which getIndex matches on.
    /// </summary>
    private static List<GameObject> curPowerUpItemList = new List<GameObject>();

    /// <summary>
    /// Kept so UpdateCoin can tell whether the last punch on the coin icon still plays.
    /// </summary>
    private static Tweener coinTween;
    /// <summary>
    /// The coin icon's position in a 720 by 1280 space, computed once in Init and returned as is by
    /// CoinPos.
    /// </summary>
    private static Vector3 coinPos;
    /// <summary>
    /// The pulse on the mp bar text, checked the same way by TweenText.
    /// </summary>
    private static Tweener tween;

    private static void Init()
    {
        panel = ViewRoot.GetPanel("ViewGame");

        Transform topLeft = panel.transform.Find("top_left");
        Button pauseBtn = topLeft.Find("btn_pause").GetComponent<Button>();
        pauseBtn.onClick.AddListener(ClickPause);
        maxHP = topLeft.Find("hp").GetComponent<Image>();
        curHP = topLeft.Find("hp/value").GetComponent<Image>();
        skillIcon = topLeft.Find("skill").GetComponent<Image>();
        skillCool = skillIcon.transform.Find("cool").GetComponent<Image>();

        Transform topRight = panel.transform.Find("top_right");
        scoreLabel = topRight.Find("score/value").GetComponent<Text>();
        coinLabel = topRight.Find("coin/value").GetComponent<Text>();
        diamondLabel = topRight.Find("diamond/value").GetComponent<Text>();
        coinIcon = topRight.Find("coin/icon");
        coinPos = Camera.main.WorldToScreenPoint(coinIcon.position);
        // Screen pixels become the 720 by 1280 space: an icon at x 540 on a 1080-pixel-wide screen
        // gives 720 * 0.5 = 360, times ViewWidget.scaleRatex; y is scaled the same way without
        // that factor.
        coinPos = new Vector3(720 * (coinPos.x / Screen.width) * ViewWidget.scaleRatex,
            1280 * (coinPos.y / Screen.height), 0);
        goal = topRight.Find("goal").gameObject;
        goalScoreLabel = goal.transform.Find("score/value").GetComponent<Text>();
        goalKillLabel = goal.transform.Find("kill/value").GetComponent<Text>();
        goalScoreGet = goal.transform.Find("score/get").gameObject;
        goalKillGet = goal.transform.Find("kill/get").gameObject;

        dialogs = panel.transform.Find("dialogs").gameObject;
        pause_dialog = dialogs.transform.Find("pause_dialog").gameObject;
        Button quitBtn = pause_dialog.transform.Find("btn_quit").GetComponent<Button>();
        Button restartBtn = pause_dialog.transform.Find("btn_restart").GetComponent<Button>();
        Button continueBtn = pause_dialog.transform.Find("btn_continue").GetComponent<Button>();
        quitBtn.onClick.AddListener(ClickQuit);
        restartBtn.onClick.AddListener(ClickReStart);
        continueBtn.onClick.AddListener(ClickContinue);
        goImage = dialogs.transform.Find("go").GetComponent<Image>();

        Transform right = panel.transform.Find("right");
        runBar = right.Find("run_bar").gameObject;
        runBarValue = right.Find("run_bar/value").GetComponent<Image>();
        buttom = panel.transform.Find("buttom");
        mpBar = buttom.Find("mp_bar").gameObject;
        mpBarValue = buttom.Find("mp_bar/value").GetComponent<Image>();
        powerupParent = buttom.Find("powerupParent");
        powerupItem = buttom.Find("powerupItem").gameObject;
        powerupItem.SetActive(false);

        left = panel.transform.Find("left");
        // Every child of left gets ClickUsePowerUp, which reads the id from the child's name, so
        // each child must be named powerUp_<id>.
        foreach (Transform item in left)
        {
            Button btn = item.GetComponent<Button>();
            btn.onClick.AddListener(ClickUsePowerUp);
        }
    }

    public static void Open()
    {
        if (panel == null)
            Init();

        panel.SetActive(true);
        scoreLabel.text = "0";
        coinLabel.text = "0";
        diamondLabel.text = "0";
        runBarValue.fillAmount = 0;
        // Width 30 is the empty-bar width that UpdateMpBar also uses as its base.
        mpBarValue.rectTransform.sizeDelta = new Vector2(30, 34);

        // Adventure runs hide the goal panel; any other game type shows the current level's
        // goal[0] as the score target and goal[1] as the kill target, both starting at 0.
        if (GameAttribute.gameType == GameAttribute.GameType.Adventure)
        {
            goal.SetActive(false);
        }
        else
        {
            goal.SetActive(true);
            Level level = DataLevel.GetLevel(GameAttribute.CurLevelID);
            goalScoreGet.SetActive(false);
            goalKillGet.SetActive(false);
            goalScoreLabel.text = "" + 0 + "/" + level.goal[0];
            goalKillLabel.text = "" + 0 + "/" + level.goal[1];
        }

        RefreshPowerUpNum();

        ShowSkillIcon();

    }
    private static void ShowSkillIcon()
    {
        // The icon id is 400 plus the hero id; the label is set only for ids 0 to 4, so any other
        // id keeps whatever text it had, and ids 3 and 4 share one label.
        skillIcon.sprite = GameRes.GetIcon(400 + HeroAgent.ID);
        skillCool.fillAmount = 0;
        Text label = skillIcon.transform.Find("label").GetComponent<Text>();
        switch (HeroAgent.ID)
        {
            case 0:
                label.text = "消灭奖励";
                break;
            case 1:
                label.text = "二段跳";
                break;
            case 2:
                label.text = "护盾";
                break;
            case 3:
                label.text = "金币加成";
                break;
            case 4:
                label.text = "金币加成";
                break;
        }
    }
    private static void RefreshPowerUpNum()
    {
        Debug.Log("RefreshPowerUpNum");
        left.Find("powerUp_300/value").GetComponent<Text>().text = DataPowerUp.GetPowerUp(300).num.ToString();
        left.Find("powerUp_203/value").GetComponent<Text>().text = DataPowerUp.GetPowerUp(203).num.ToString();
        left.Find("powerUp_302/value").GetComponent<Text>().text = DataPowerUp.GetPowerUp(302).num.ToString();
        left.Find("powerUp_204/value").GetComponent<Text>().text = DataPowerUp.GetPowerUp(204).num.ToString();
        // Each price tag shows only when that power-up's count is 0 or less and
        // NetTimeUtil.doubleBlack is true; with stock left it is always hidden.
        if (DataPowerUp.GetPowerUp(300).num <= 0)
        {
            left.Find("powerUp_300/price").gameObject.SetActive(NetTimeUtil.doubleBlack);
        }
        else
        {
            left.Find("powerUp_300/price").gameObject.SetActive(false);
        }
        if (DataPowerUp.GetPowerUp(203).num <= 0)
        {
            left.Find("powerUp_203/price").gameObject.SetActive(NetTimeUtil.doubleBlack);
        }
        else
        {
            left.Find("powerUp_203/price").gameObject.SetActive(false);
        }
        if (DataPowerUp.GetPowerUp(302).num <= 0)
        {
            left.Find("powerUp_302/price").gameObject.SetActive(NetTimeUtil.doubleBlack);
        }
        else
        {
            left.Find("powerUp_302/price").gameObject.SetActive(false);
        }
        if (DataPowerUp.GetPowerUp(204).num <= 0)
        {
            left.Find("powerUp_204/price").gameObject.SetActive(NetTimeUtil.doubleBlack);
        }
        else
        {
            left.Find("powerUp_204/price").gameObject.SetActive(false);
        }
    }
    public static void Close()
    {
        panel.SetActive(false);
    }
    private static void ClickPause()
    {
        dialogs.SetActive(true);
        pause_dialog.SetActive(true);
        // Gameplay is paused before the background music is muted; CloseDialog gives the music
        // back as the settings switch has it.
        GameAttribute.curController.GamePause();

        AndroidInterface.Instance.GamePause();
        SoundManage.PauseBGM(true);
    }
    private static void ClickContinue()
    {
        CloseDialog();
        GameAttribute.curController.CancelPause();
    }
    private static void ClickReStart()
    {
        // A restart costs 1 phy: the dialog is closed and the controller restarted before the phy
        // is taken; without enough phy the phy pack opens and the pause dialog stays up.
        if (Player.PhyEnough(1))
        {
            CloseDialog();
            GameAttribute.curController.GameReStart();
            Player.ModifyPhy(-1);
        }
        else
        {
            ViewGiftbag.OpenPhyPack();
        }
    }
    private static void ClickQuit()
    {
        CloseDialog();
        GameAttribute.curController.GameQuit();
    }
    public static void ShowReviveDialog(string tip)
    {
        CoroutineRunner.StartCoroutineRunner(DelayShow(tip));
    }
    private static IEnumerator DelayShow(string tip)
    {
        // The revive pack opens one second after the request, with ClickCancelRevive as its cancel
        // handler, which closes the dialog and ends the run through the controller.
        yield return new WaitForSeconds(1);

        ViewGiftbag.OpenRevivePack(1, ClickCancelRevive, tip);
    }
    private static void ClickCancelRevive()
    {
        CloseDialog();
        GameAttribute.curController.End();
    }
    /// <summary>
    /// Shared close for the pause, revive and start banner dialogs; the music goes back to the
    /// settings switch, also after the start banner.
    /// </summary>
    private static void CloseDialog()
    {
        pause_dialog.SetActive(false);
        goImage.gameObject.SetActive(false);
        dialogs.SetActive(false);

        SoundManage.PauseBGM(false);
    }
    public static void UpdateScore(int value)
    {
        scoreLabel.text = value.ToString();
    }
    public static void UpdateGoalScore(string value)
    {
        goalScoreLabel.text = value;
    }
    public static void UpdateGoalKill(string value)
    {
        goalKillLabel.text = value;
    }
    public static void ReachGoalScore()
    {
        goalScoreGet.SetActive(true);
    }
    public static void ReachGoalKill()
    {
        goalKillGet.SetActive(true);
    }
    public static void UpdateCoin(int value)
    {
        coinLabel.text = value.ToString();
        // The label always updates, but a new punch on the coin icon starts only when none is
        // playing, so a quick run of pickups does not stack tweens.
        if (coinTween != null && coinTween.IsPlaying())
            return;
        coinTween = coinIcon.DOPunchScale(new Vector2(0.2f, 0.2f), 0.15f, 3, 1f);
    }
    public static Vector3 CoinPos()
    {
        return coinPos;
    }
    public static void UpdateDiamond(int value)
    {
        diamondLabel.text = value.ToString();
    }
    public static void UpdateHP(float curValue, float maxValue)
    {
        // Both bars are scaled so 200 HP spans 71 units: a max of 300 gives a width of 106.5 and a
        // current value of 150 gives 53.25, at a fixed height of 63.
        maxHP.rectTransform.sizeDelta = new Vector2(maxValue / 200 * 71, 63);
        curHP.rectTransform.sizeDelta = new Vector2(curValue / 200 * 71, 63);
    }
    public static void UpdateRunBar(float value)
    {
        runBarValue.fillAmount = value;
    }
    public static void UpdateMpBar(float mp,float value)
    {
        // value adds up to 320 units on top of the 30-unit base: 0.5 gives 190 and 1 gives 350.
        // Above 100 mp the bar is white with its text shown, and the power mark appears once value
        // passes 0.98; at 100 or below it turns red with both hidden.
        mpBarValue.rectTransform.sizeDelta = new Vector2(30+320*value, 34);
        if (mp > 100)
        {
            mpBar.transform.Find("text").gameObject.SetActive(true);
            mpBarValue.color = Color.white;
            if (value > 0.98f)
            {
                mpBar.transform.Find("power").gameObject.SetActive(true);
                TweenText();
            }
            else
            {
                mpBar.transform.Find("power").gameObject.SetActive(false);
            }
        }
        else {
            mpBar.transform.Find("power").gameObject.SetActive(false);
            mpBar.transform.Find("text").gameObject.SetActive(false);
            mpBarValue.color = Color.red;
        }
    }
    private static void TweenText()
    {
        if (tween != null && tween.IsPlaying())
            return;
        // Scale is reset to 1 before each pulse, which grows to 1.2 and back in ten yoyo loops of
        // 0.15 seconds, 1.5 seconds in all; calls while it plays are ignored.
        mpBar.transform.Find("text").localScale = Vector3.one;
        tween = mpBar.transform.Find("text").DOScale(new Vector3(1.2f,1.2f,1),0.15f).SetLoops(10,LoopType.Yoyo);
    }
    private static void ClickUsePowerUp()
    {
        string name = EventSystem.current.currentSelectedGameObject.name;
        // Skipping the 8 characters of "powerUp_" turns the name "powerUp_302" into id 302.
        int id = int.Parse(name.Substring(8));
        int num = DataPowerUp.GetPowerUp(id).num;

        // With stock the power-up is used, logged and the counts redrawn. Without stock, 204 and
        // 302 each have their own offer and every other id shares a third; NetTimeUtil.doubleBlack
        // picks a direct DataShop.Buy over the ViewGiftbag pack, and both are handed
        // RefreshPowerUpNum as their callback.
        if (num > 0)
        {
            HeroAgent.UsePowerUp(id, false);
            UmengAnalyze(id);
            RefreshPowerUpNum();
        }
        else
        {
            if (id == 204)
            {
                if (NetTimeUtil.doubleBlack)
                {
                    DataShop.Buy("DDXZ.And.V1.GiftPack2", 0, RefreshPowerUpNum);
                }
                else
                {
                    ViewGiftbag.OpenCallMechaPack(RefreshPowerUpNum);
                }
            }
            else if (id == 302)
            {
                if (NetTimeUtil.doubleBlack)
                {
                    DataShop.Buy("DDXZ.And.V1.UniqueSkill1", 0, RefreshPowerUpNum);
                }
                else
                {
                    ViewGiftbag.OpenUniqueSkillPack(RefreshPowerUpNum);
                }
            }
            else
            {
                if (NetTimeUtil.doubleBlack)
                {
                    DataShop.Buy("DDXZ.And.V1.GiftPack4", 0, RefreshPowerUpNum);
                }
                else
                {
                    ViewGiftbag.OpenPropPack(RefreshPowerUpNum);
                }
            }
        }
    }

    private static void UmengAnalyze(int id)
    {
        int per_price = DataPowerUp.GetPowerUp(id).price;

        // Ids without a case keep this fallback, so id 205 is logged as "unknow_205"; the name
        // goes to Umeng.GA.Use with a count of 1 and the power-up's price.
        string powerUpName = "unknow_" + id;

        switch (id)
        {
            case 300:
                powerUpName = "blood_vial";
                break;
            case 203:
                powerUpName = "magnet";
                break;
            case 302:
                powerUpName = "stroke";
                break;
            case 204:
                powerUpName = "mecha";
                break;
        }

        Umeng.GA.Use(powerUpName, 1, per_price);
    }
    public static void AddPowerUpIcon(int id)
    {
        GameObject prefap = UnityEngine.Object.Instantiate(powerupItem);
        prefap.SetActive(true);
        // SetParent keeps the world transform by default, so local position and scale are set
        // after it: x is 95 times the icons already shown, putting the third icon at 190.
        prefap.transform.SetParent(powerupParent);
        prefap.transform.localPosition = new Vector3(95 * curPowerUpItemList.Count, 0, 0);
        prefap.transform.localScale = Vector3.one;
        prefap.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(1000 + id);
        // The id as text is the key getIndex matches on.
        prefap.name = "" + id;
        curPowerUpItemList.Add(prefap);
    }
    private static int getIndex(int id)
    {
        // Returns the first icon whose name equals the id, or -1 when none does.
        for (int i = 0; i < curPowerUpItemList.Count; i++)
        {
            if (curPowerUpItemList[i].name == "" + id)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// 移除
    /// </summary>
    /// <param name="id"></param>
    public static void RemovePowerUpIcon(int id)
    {
        // getIndex runs twice; the second call finds the same entry because the list is unchanged
        // until RemoveAt and Unity defers Destroy until after the current frame's update.
        UnityEngine.Object.Destroy(curPowerUpItemList[getIndex(id)]);
        curPowerUpItemList.RemoveAt(getIndex(id));

        //刷新坐标
        for (int index = 0; index < curPowerUpItemList.Count; index++)
        {
            // The rest are laid out again from the left, 95 units apart like a new icon.
            curPowerUpItemList[index].transform.localPosition = new Vector3(95 * index, 0, 0);
        }


    }
    public static void UpdatePowerUpCool(int id, float value)
    {
        // value goes straight to fillAmount on the cool child of that power-up's icon.
        curPowerUpItemList[getIndex(id)].transform.Find("cool").GetComponent<Image>().fillAmount = value;
    }

    public static void UpdateSkillCool(float value)
    {
        skillCool.fillAmount = value;
    }
    public static void ShowGo()
    {
        dialogs.SetActive(true);
        goImage.gameObject.SetActive(true);
        // The banner starts clear at scale 5, fades in over 0.1 seconds while shrinking to 1.5
        // over 0.2 seconds, then after a 1-second delay grows back to 5 and fades out over 0.3
        // seconds.
        goImage.color = new Color(1, 1, 1, 0);
        goImage.DOFade(1, 0.1f);
        goImage.transform.localScale = new Vector2(5, 5);
        goImage.transform.DOScale(new Vector3(1.5f,1.5f), 0.2f).SetEase(Ease.OutQuad);
        goImage.transform.DOScale(new Vector2(5, 5), 0.3f).SetDelay(1);
        // The end of the fade-out, about 1.3 seconds in, hides the banner and the dialog layer
        // through CloseDialog.
        goImage.DOFade(0, 0.3f).SetDelay(1).OnComplete(
        () =>
        {
            CloseDialog();
        });
    }
    public static void SetCallPowerUpShow(bool value)
    {
        // Shows or hides only the power-up 204 button in the left column.
        left.Find("powerUp_204").gameObject.SetActive(value);
    }
}
