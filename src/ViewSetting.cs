/*
 * Settings panel. Three buttons toggle music, sound effects and vibration through SoundManage, and
 * Refresh then rereads all three states into their labels. The code button passes the field text
 * to DataProp.ReceiveCodeGift. Close slides out, opens home and hides the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//设置：音乐、音效、震动开关和兑换码
public class ViewSetting
{
    static GameObject panel;
    static RectTransform content;
    static RectTransform btn_close;
    static Text musicLabel;
    static Text soundLabel;
    static Text vibrateLabel;
    static InputField codeField;
    static float time = 0.3f;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewSetting");
        content = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);

        musicLabel = content.Find("btn_music/label").GetComponent<Text>();
        soundLabel = content.Find("btn_sound/label").GetComponent<Text>();
        vibrateLabel = content.Find("btn_vibrate/label").GetComponent<Text>();
        content.Find("btn_music").GetComponent<Button>().onClick.AddListener(ClickMusic);
        content.Find("btn_sound").GetComponent<Button>().onClick.AddListener(ClickSound);
        content.Find("btn_vibrate").GetComponent<Button>().onClick.AddListener(ClickVibrate);

        codeField = content.Find("code/field").GetComponent<InputField>();
        // The text is sent exactly as typed, even when empty.
        content.Find("code/btn_code").GetComponent<Button>().onClick.AddListener(() => DataProp.ReceiveCodeGift(codeField.text));
    }

    public static void Open()
    {
        if (panel == null) Init();
        panel.SetActive(true);
        content.anchoredPosition = new Vector2(0, 1280);
        content.DOAnchorPosY(0, time);
        btn_close.anchoredPosition = new Vector2(0, -70);
        btn_close.DOAnchorPosY(90, time);
        Refresh();
    }

    static void Refresh()
    {
        // Labels are read from SoundManage on every refresh, so they show the stored state rather
        // than a local copy.
        musicLabel.text = SoundManage.isBGMEnable() ? "开" : "关";
        soundLabel.text = SoundManage.isSoundEnable() ? "开" : "关";
        vibrateLabel.text = SoundManage.isVibrateEnable() ? "开" : "关";
    }

    // 开着就静音，关着就打开
    static void ClickMusic()
    {
        // The current enabled state is passed as the mute flag: when enabled it mutes, and when
        // disabled it unmutes.
        SoundManage.SetBGMMute(SoundManage.isBGMEnable());
        Refresh();
    }

    static void ClickSound()
    {
        SoundManage.SetSoundMute(SoundManage.isSoundEnable());
        Refresh();
    }

    static void ClickVibrate()
    {
        // SetVibrate takes an enable flag, so the state is negated here, unlike the mute setters
        // above.
        SoundManage.SetVibrate(!SoundManage.isVibrateEnable());
        Refresh();
    }

    static void Close()
    {
        content.DOAnchorPosY(1280, time);
        btn_close.DOAnchorPosY(-70, time).OnComplete(() =>
        {
            // Home opens before this panel hides, and both happen after the close button's slide
            // ends.
            ViewHome.Open();
            panel.SetActive(false);
        });
    }
}
