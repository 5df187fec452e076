/*
 * Drives the loading screen. On each Open, three character images and the logo snap back to hidden
 * start poses, then a timed fly-in, logo slam and screen shake replay. The start button swaps
 * itself for the progress bar and calls LoginController.Enter. The completion callback closes this
 * panel and brings up the home view, widgets, main music and default environment.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ViewLoad {
    private static GameObject panel;
    private static GameObject progress_bar;
    private static Image progress_bar_value;
    private static Transform ch1;
    private static Transform ch2;
    private static Transform ch3;
    private static Transform logo;
    private static Transform start;
    private static Transform root;
    private static Image bg;
    private static Image logo_bg;
    private static bool isFirstTime = true;
    private static Sequence seq;

    /// <summary>
    /// Looks up every child node once and wires the start button; Open calls it only while panel is
    /// null.
    /// </summary>
    private static void Init() {
        panel = ViewRoot.GetPanel("ViewLoad");
        progress_bar = panel.transform.Find("root/progress_bar").gameObject;
        progress_bar_value = progress_bar.transform.Find("value").GetComponent<Image>();
        bg = panel.transform.Find("root/bg").GetComponent<Image>();
        ch1 = panel.transform.Find("root/ch1");
        ch2 = panel.transform.Find("root/ch2");
        ch3 = panel.transform.Find("root/ch3");
        logo = panel.transform.Find("root/logo");
        logo_bg = logo.GetComponent<Image>();
        start = panel.transform.Find("root/start");
        start.GetComponent<Button>().onClick.AddListener(ClickEnter);
        root = panel.transform.Find("root");

        InitAnim();
    }

    private static void ClickEnter() {
        start.gameObject.SetActive(false);
        progress_bar.SetActive(true);
        Object.Destroy(panel.transform.Find("root/start_copy").gameObject);
        // LoadSuccess is handed over as the completion callback to run once entering finishes.
        LoginController.Instance.Enter(LoadSuccess);
    }

    private static void LoadSuccess() {
        Close();
        ViewHome.Open();
        ViewWidget.Init();
        SoundManage.PlayMain();
        Environment.Instance.ShowDefault();
    }

    public static void Open() {
        if (panel == null) {
            Init();
        }
        panel.SetActive(true);
        if (isFirstTime) {
            isFirstTime = false;
        }
        InitState();
        InitAnim();
        FinalShake();
    }

    /// <summary>
    /// Running tweens on each animated node are killed first so a replay does not fight a
    /// half-finished one. The characters then sit below their targets at scale zero, and the logo
    /// is transparent at eight times size.
    /// </summary>
    private static void InitState() {
        ch1.DOKill();
        ch2.DOKill();
        ch3.DOKill();
        logo.DOKill();
        start.DOKill();
        ch1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
        ch2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300);
        ch3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -190);
        ch3.localScale = ch2.localScale = ch1.localScale = Vector3.zero;
        logo_bg.color = new Color(1, 1, 1, 0);
        logo.localScale = new Vector3(8, 8, 8);
    }

    /// <summary>
    /// Timeline in seconds: ch1 moves from 0.1 to 0.4, ch2 from 0.25 to 0.5 and ch3 from 0.38 to
    /// 0.58. The logo fade and shrink start as ch3 lands and end at 0.68, when the 0.1 s shake
    /// begins.
    /// </summary>
    private static void InitAnim() {
        ch1.GetComponent<RectTransform>().DOAnchorPos(new Vector2(30, -39), 0.3f).SetDelay(0.1f);
        ch1.DOScale(1.3f, 0.3f).SetDelay(0.1f);

        ch2.GetComponent<RectTransform>().DOAnchorPos(new Vector2(205, -241), 0.25f).SetDelay(0.25f);
        ch2.DOScale(1, 0.25f).SetDelay(0.25f);

        ch3.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-249, 207), 0.2f).SetDelay(0.38f);
        ch3.DOScale(1, 0.2f).SetDelay(0.38f);

        logo_bg.DOFade(1, 0.1f).SetDelay(0.58f);
        logo.DOScale(1, 0.1f).SetDelay(0.58f);

        // The shake can leave root offset, so its end callback snaps it back to the origin.
        root.DOShakePosition(0.1f, 5f, 50, 80f).SetDelay(0.68f).OnComplete(() => {
            root.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        });
    }

    /// <summary>
    /// Adds the pulsing ImageEffect1 only if the start button lacks one, so repeated Opens do not
    /// stack copies.
    /// </summary>
    private static void FinalShake() {
        if (start.GetComponent<ImageEffect1>() == null) {
            ImageEffect1 p = start.gameObject.AddComponent<ImageEffect1>();
            p._speed = 80f;
            p._scaleTo = 1.1f;
            p._shadowScaleTo = 1.4f;
            p._pulseTime = 1.2f;
        }
    }

    public static void Close() {
        panel.SetActive(false);
    }

    /// <summary>
    /// Image.fillAmount is clamped to 0..1, so callers pass a fraction, e.g. 0.5 for a half-full
    /// bar.
    /// </summary>
    public static void UpdateBar(float value) {
        progress_bar_value.fillAmount = value;
    }
}
