/*
 * Shows a modal message box that pauses play until closed. Both Open overloads call Show, which
 * builds the static panel references on first use, saves the time scale and sets it to zero. The
 * confirm and close buttons both reach Close, which restores that saved scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ViewMsg
{
	private static GameObject panel;
	private static GameObject content;
	private static Button btn_confirm;
    private static Text msg;
    private static Text tit;
    private static float lastTimeScale = 1;

	private static void Init()
	{
        panel = ViewRoot.GetPanel("ViewMsg");
		content = panel.transform.Find("content").gameObject;
        btn_confirm = content.transform.Find("btn_confirm").GetComponent<Button>();
        Button btn_close = content.transform.Find("btn_close").GetComponent<Button>();
        msg = content.transform.Find("msg").GetComponent<Text>();
        tit = content.transform.Find("title/value").GetComponent<Text>();
        btn_close.onClick.AddListener(Close);
	}

    public static void Open(string str, UnityAction func,string title = "提示")
    {
        Show();
		// Clearing first stops callbacks from earlier opens piling up. Close is added ahead of
		// func so that play resumes before func runs.
		btn_confirm.onClick.RemoveAllListeners();
        btn_confirm.onClick.AddListener(Close);
        btn_confirm.onClick.AddListener(func);
        msg.text = str;
        tit.text = title;
    }

    public static void Open(string str, string title = "提示")
    {
        Show();
		btn_confirm.onClick.RemoveAllListeners();
        btn_confirm.onClick.AddListener(Close);
        msg.text = str;
        tit.text = title;
    }

    static void Show()
    {
        // The scale is saved only when the box is not already showing, so a second Open does not
        // record the 0 set by the first and later restore 0 on Close.
        if (panel == null || !panel.activeSelf) lastTimeScale = Time.timeScale;
        if (panel == null)
        {
            Init();
        }
		panel.SetActive(true);
		ViewRoot.SetTop(panel.transform);
		// Play is paused while the box is up; Close gives back the time scale it found.
		Time.timeScale = 0;
        content.transform.localScale = Vector3.one;
        content.transform.DOScale(Vector3.zero, 0.2f).From().SetUpdate(true).Restart();
    }

	private static void Close()
	{
		Time.timeScale = lastTimeScale;
		panel.SetActive(false);
	}
}
