/*
 * Shows a payment choice box for one product and target id. Open stores the product string, the id
 * and an optional callback in static fields. The two pay buttons pass these to DataShop.Buy,
 * differing only in the boolean flag, and the background button hides the box. Unlike the message
 * box, it does not pause play.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ViewPayBox
{
    private static GameObject panel;
    private static GameObject content;
    private static string pid;
    private static int id;
    private static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewPayBox");
        content = panel.transform.Find("content").gameObject;
        Button btn_close = panel.transform.Find("bg").GetComponent<Button>();
        Button btn_sms = content.transform.Find("btn_sms").GetComponent<Button>();
        Button btn_channel = content.transform.Find("btn_channel").GetComponent<Button>();
        btn_close.onClick.AddListener(Close);
        btn_sms.onClick.AddListener(ClickPaySMS);
        btn_channel.onClick.AddListener(ClickPayChannel);
    }

    public static void Open(string pidStr, int targetID, UnityAction func = null)
    {
        if (panel == null)
        {
            Init();
        }

        panel.SetActive(true);
        ViewRoot.SetTop(panel.transform);

        content.transform.localScale = Vector3.one;
        content.transform.DOScale(Vector3.zero, 0.2f).From().SetUpdate(true).Restart();

        pid = pidStr;
        id = targetID;
        callback = func;
    }

    static void Close()
    {
        panel.SetActive(false);
    }

    static void ClickPaySMS()
    {
        // Combining a null callback with Close yields just Close, so Buy always receives a
        // delegate that hides the box, even when Open got no func.
        DataShop.Buy(pid, false, id, callback + Close);
    }

    /// <summary>
    /// 渠道支付
    /// </summary>
    static void ClickPayChannel()
    {
        DataShop.Buy(pid, true, id, callback + Close);
    }
}
