/*
 * Tutorial overlay. CheckViewGuide picks the first unfinished guide in DataGuide order and shows
 * its steps one at a time. ShowStep fades the backdrop in after the step's delay, then shows the
 * dialog and a pulsing hand over the target button. A click on the backdrop calls Next, and
 * canClick ignores clicks until the fade completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//新手指引：按顺序找第一个未完成的指引，逐步显示对话和手指，点击继续，最后一步后保存完成
public class ViewGuide
{
    static GameObject panel;
    static Image bg;
    static Transform dialog;
    static Image head;
    static Text dialogText;
    static Transform hand;
    static Guide curGuide;
    static int stepIndex;
    static bool canClick;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewGuide");
        bg = panel.transform.Find("bg").GetComponent<Image>();
        bg.GetComponent<Button>().onClick.AddListener(Next);
        dialog = panel.transform.Find("dialog");
        head = dialog.Find("head").GetComponent<Image>();
        dialogText = dialog.Find("text").GetComponent<Text>();
        hand = panel.transform.Find("hand");
    }

    public static void CheckViewGuide()
    {
        // 指引进行中时不重新开始
        if (panel != null && panel.activeSelf) return;

        // If every guide is finished, curGuide stays null and nothing opens.
        curGuide = null;
        foreach (Guide guide in DataGuide.GuideList)
        {
            if (!guide.finish)
            {
                curGuide = guide;
                break;
            }
        }
        if (curGuide == null) return;

        if (panel == null) Init();
        panel.SetActive(true);
        ViewRoot.SetTop(panel.transform);
        stepIndex = 0;
        ShowStep();
    }

    // 按钮路径从UI根节点查找，例如 "ViewHome/left/btn_pass"
    static Transform FindButton(Step step)
    {
        // Panels are instantiated under the UI root, so the path is resolved from this panel's
        // parent. A path that is not found returns null, and the hand then stays hidden.
        return panel.transform.parent.Find(step.btnPath);
    }

    static void ShowStep()
    {
        Step step = curGuide.steps[stepIndex];
        canClick = false;
        dialog.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
        // Stops the previous step's endless pulse before a new one can start.
        hand.DOKill();
        bg.color = new Color(0, 0, 0, 0);
        // 延迟后背景渐显，再显示对话框和手指
        bg.DOFade(step.bgAlpha, 0.2f).SetDelay(step.delay).OnComplete(() =>
        {
            canClick = true;
            dialog.gameObject.SetActive(true);
            dialog.localPosition = step.dialogPos;
            head.sprite = GameRes.GetIcon(step.headIconID);
            dialogText.text = step.dialog;

            Transform btn = FindButton(step);
            if (step.isDisplay && btn != null)
            {
                hand.gameObject.SetActive(true);
                hand.position = btn.position;
                // The button's world position is taken first, then the offset is added in the
                // hand's local space.
                hand.localPosition += step.handOffset;
                hand.localScale = Vector3.one;
                hand.DOScale(new Vector3(0.8f, 0.8f, 1), 0.4f).SetLoops(-1, LoopType.Yoyo);
            }
        });
    }

    static void Next()
    {
        if (!canClick) return;
        // The step and its button are captured before stepIndex advances, because the click below
        // belongs to the step just finished.
        Step step = curGuide.steps[stepIndex];
        Transform btn = FindButton(step);

        stepIndex++;
        if (stepIndex < curGuide.steps.Length)
        {
            ShowStep();
        }
        else
        {
            hand.DOKill();
            panel.SetActive(false);
            DataGuide.SetGuideFinsh(curGuide);
        }

        // 有功能的步骤执行按钮的点击
        if (step.hasFuc && btn != null)
        {
            // The click is invoked after the next step is set up, or after the panel is hidden and
            // the guide saved. So a handler that calls CheckViewGuide on a middle step returns
            // early, and on the last step it finds the panel inactive.
            btn.GetComponent<Button>().onClick.Invoke();
        }
    }
}
