/*
 * End-of-level panel. OpenVictory and OpenFail both call Show for score, bonus rate and coins,
 * then set the title and toggle the stars and kills blocks. The back button hands control to
 * GameQuit. Restart spends one stamina point or opens the stamina pack.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//结算界面：胜利显示星数和击杀，失败只显示积分和金币
public class ViewResult
{
    static GameObject panel;
    static RectTransform content;
    static Text title;
    static GameObject stars;
    static Text scoreLabel;
    static Text plusLabel;
    static Text coinLabel;
    static GameObject kill;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewResult");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        title = content.Find("title").GetComponent<Text>();
        stars = content.Find("stars").gameObject;
        scoreLabel = content.Find("score/value").GetComponent<Text>();
        plusLabel = content.Find("score/plus").GetComponent<Text>();
        coinLabel = content.Find("coin/value").GetComponent<Text>();
        kill = content.Find("kill").gameObject;
        content.Find("btn_back").GetComponent<Button>().onClick.AddListener(ClickBack);
        content.Find("btn_restart").GetComponent<Button>().onClick.AddListener(ClickReStart);
    }

    public static void OpenVictory(int star, int score, int coin, int kills, Level level, int plusScoreRate)
    {
        Show(score, coin, plusScoreRate);
        title.text = "第" + level.fileID + "关 挑战成功";
        stars.SetActive(true);
        for (int i = 1; i <= 3; i++)
        {
            // Stars 1 through star are lit, so star 2 lights star_1 and star_2 and leaves star_3
            // off.
            stars.transform.Find("star_" + i + "/on").gameObject.SetActive(i <= star);
        }
        kill.SetActive(true);
        kill.transform.Find("value").GetComponent<Text>().text = kills.ToString();
    }

    public static void OpenFail(int score, int coin, int plusScoreRate)
    {
        Show(score, coin, plusScoreRate);
        title.text = "挑战失败";
        stars.SetActive(false);
        kill.SetActive(false);
    }

    static void Show(int score, int coin, int plusScoreRate)
    {
        if (panel == null) Init();
        panel.SetActive(true);
        scoreLabel.text = score.ToString();
        // plusScoreRate is a percent, so 20 shows as +20%.
        plusLabel.text = "+" + plusScoreRate + "%";
        coinLabel.text = coin.ToString();
        content.anchoredPosition = new Vector2(0, 1280);
        // SetUpdate(true) lets the slide play even if the game is paused when the result opens.
        content.DOAnchorPosY(0, time).SetUpdate(true);
    }

    static void ClickBack()
    {
        panel.SetActive(false);
        GameAttribute.curController.GameQuit();
    }

    // 同暂停界面的重新开始：消耗1点体力，不够时打开体力礼包
    static void ClickReStart()
    {
        // Stamina is checked before anything changes. Then the panel hides, the game restarts, and
        // only after that is the point deducted.
        if (Player.PhyEnough(1))
        {
            panel.SetActive(false);
            GameAttribute.curController.GameReStart();
            Player.ModifyPhy(-1);
        }
        else
        {
            // Without enough stamina this panel stays open underneath the pack, so restart can be
            // pressed again after buying.
            ViewGiftbag.OpenPhyPack();
        }
    }
}
