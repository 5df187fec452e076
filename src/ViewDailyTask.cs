/*
 * Runs the daily-task panel: Open builds it on first use through Init, slides it in and fills it
 * from DataTask.DailyTaskDic through initData, and Close slides it out and returns to the home
 * view. Tasks with ids below 8 fill the item rows and higher ids fill the boxes. Init routes every
 * row and box to the one Click handler, which reads the pressed object's name to find the task id.
 * Claiming a reward redraws the whole panel from the data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ViewDailyTask
{
    private static GameObject panel;

    private static float time = 0.3f;

    public static void Init()
    {
        panel = ViewRoot.GetPanel("ViewDailyTask");

        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);

        Transform trans;
        // Rows item_0 to item_7 and boxes box_1 to box_3 each get a Button with no visual
        // transition plus a ButtonTrigger; a child that Find does not return is skipped.
        for (int i = 0; i < 8; i++)
        {
            trans = panel.transform.Find("dm_panel/content/item_" + i);
            if (trans != null)
            {
                trans.gameObject.AddComponent<Button>().onClick.AddListener(Click);
                trans.GetComponent<Button>().transition = Selectable.Transition.None;
                trans.gameObject.AddComponent<ButtonTrigger>();
            }
        }
        for (int i = 1; i <= 3; i++)
        {
            trans = panel.transform.Find("dm_panel/boxes/box_" + i);
            if (trans != null)
            {
                trans.gameObject.AddComponent<Button>().onClick.AddListener(Click);
                trans.GetComponent<Button>().transition = Selectable.Transition.None;
                trans.gameObject.AddComponent<ButtonTrigger>();
            }
        }
    }
    /// <summary>
    /// Returns true as soon as any daily task has status UNFINISHED, the same status Click requires
    /// before paying a reward; an empty dictionary gives false.
    /// </summary>
    public static bool CheckNew()
    {
        foreach (var item in DataTask.DailyTaskDic)
        {
            if (item.Value.curStatus == Task.TaskStatus.UNFINISHED)
                return true;
        }
        return false;
    }
    private static void initData()
    {
        Task task;
        Transform trans;
        foreach (var item in DataTask.DailyTaskDic)
        {
            task = item.Value;

            // Ids 0 to 7 map straight to item_<id>; any higher id maps to box_<id - 7>, so id 8
            // fills box_1 and id 10 fills box_3.
            if (task.id < 8)
            {
                trans = panel.transform.Find("dm_panel/content/item_" + task.id);

                trans.Find ("desc").GetComponent<Text> ().text = task.des;
                trans.Find ("value").GetComponent<Text> ().text = task.curProgress + "/" + task.neededCount;
                trans.Find ("gold_cnt").GetComponent<Text> ().text = "" + task.reward;
                trans.Find ("gold_medal_cnt").GetComponent<Text> ().text = "X" + task.score;

                trans.Find ("icon").GetComponent<Image> ().sprite = GameRes.GetIcon (task.rewardType);

                trans.Find ("finished").gameObject.SetActive (task.curStatus == Task.TaskStatus.COMPLETED);
                //动画特效
                if (task.curStatus == Task.TaskStatus.UNFINISHED)
                {
                    // Only rows whose status is UNFINISHED get the square effect; any other status
                    // stops it, so the redraw after a claim clears the effect on that row.
                    ButtonEffect effect = ButtonEffect.Add (trans.gameObject);
                    effect.Play (ButtonEffect.EffectType.Square, new Vector2 (140, 190), new Vector3 (-60f, -100f, 0), 0.35f);
                }
                else
                {
                    ButtonEffect.StopEffect (trans.gameObject);
                }
            }
            else
            {
                trans = panel.transform.Find("dm_panel/boxes/box_" + (task.id - 7));

                trans.Find("gold_medal_cnt").GetComponent<Text>().text = "" +task.neededCount;
                // For rewardType 3, packReward is read by position: entry 0 is the count on
                // reward_1, entry 1 shows reward_2 only when it parses to non-zero, and entry 2 is
                // a "type-count" pair.
                if (task.rewardType == 3)
                {
                    for (int index = 0; index < task.packReward.Length; index++)
                    {
                        string rewardItem = task.packReward[index];
                        if (index == 0)
                        {
                            trans.Find("reward_1").gameObject.SetActive(true);
                            trans.Find("reward_1/gold_cnt").GetComponent<Text>().text = "X" + rewardItem;
                        }
                        else if (index == 1)
                        {
                            if (int.Parse(rewardItem) != 0)
                            {
                                trans.Find("reward_2").gameObject.SetActive(true);
                                trans.Find("reward_2/prop_cnt").GetComponent<Text>().text = "X" + rewardItem;
                            }
                        }
                        else if (index == 2)
                        {
                            // Splitting on '-' gives the icon type and the count, so "2-30" would
                            // show GetIcon(2) with "X30"; a type of 0 leaves reward_3 as it was.
                            string[] str = rewardItem.Split(new char[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
                            int diamondType = int.Parse(str[0]);
                            if (diamondType != 0)
                            {
                                trans.Find("reward_3").gameObject.SetActive(true);
                                trans.Find("reward_3/diamond_cnt").GetComponent<Text>().text = "X" + str[1];
                                trans.Find("reward_3/diamond").GetComponent<Image>().sprite = GameRes.GetIcon(diamondType);
                            }
                        }
                    }
                }

                trans.Find("finished").gameObject.SetActive(task.curStatus == Task.TaskStatus.COMPLETED);

                if (task.curStatus == Task.TaskStatus.UNFINISHED)
                {
                    ButtonEffect effect = ButtonEffect.Add(trans.gameObject);
                    // Boxes use a larger effect area, 195 by 195, than the 140 by 190 of the rows.
                    effect.Play(ButtonEffect.EffectType.Square, new Vector2(195, 195), new Vector3(-99f, -95f, 0), 0.35f);
                }
                else
                {
                    ButtonEffect.StopEffect(trans.gameObject);
                }
            }
        }
        // The score fills the bar out of 100: a score of 45 gives fillAmount 0.45, and Image
        // clamps anything above 100 to a full bar.
        panel.transform.Find("dm_panel/progress_bg/progress").GetComponent<Image>().fillAmount = DataTask.DailyTaskScore / 100f;
    }
    public static void Open()
    {
        if (panel == null)
            Init();

        panel.SetActive(true);

        // The panel starts 1280 units up and slides to 0 while the close button rises from -70 to
        // 90, both over time seconds.
        panel.transform.Find("dm_panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280f, 0);
        panel.transform.Find("dm_panel").GetComponent<RectTransform>().DOAnchorPosY(0, time);

        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(140f, -70f, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(90f, time);

        initData();
    }
    public static void Close()
    {
        panel.transform.Find("dm_panel").GetComponent<RectTransform>().DOAnchorPosY(1280f, time);

        // The home view opens and the panel is deactivated only when the close-button tween
        // completes, so the slide-out is seen first.
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70f, time).OnComplete(
        () =>
        {
            ViewHome.Open();
            panel.SetActive(false);
        });
    }
    private static void Click()
    {
        // The pressed object's name gives the id: "item_3" loses its 5-character prefix to give 3,
        // and "box_2" loses 4 characters to give 2 + 7 = 9, matching initData. Any other name
        // leaves -1 and nothing happens.
        string name = EventSystem.current.currentSelectedGameObject.name;
        int id = -1;
        if (name.Contains("item"))
        {
            name = name.Substring(5, name.Length - 5);
            id = int.Parse(name);
        }
        else if (name.Contains("box"))
        {
            name = name.Substring(4, name.Length - 4);
            id = int.Parse(name) + 7;
        }

        if (id == -1)
            return;

        Task task = DataTask.GetDailyTask(id);
        // Only an UNFINISHED task pays out; the reward is recorded in DataTask before the redraw,
        // so the new statuses and score show.
        if (task.curStatus == Task.TaskStatus.UNFINISHED)
        {
            DataTask.ReceiveDailyTaskReward(id);

            ViewWidget.ShowSuccessTip(1, 100);

            initData();
        }
    }
}
