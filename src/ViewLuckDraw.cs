/*
 * Runs a weighted prize wheel. Init builds one slot per lucky prop by cloning the first slot, and
 * it sums the matching weights from rate into total. A click charges 5000 coins unless a free draw
 * is available, picks a slot by weight, and spins rotate_root so that slot lands under the
 * pointer. The spin's end callback grants and shows the reward, and isDrawing blocks new draws and
 * closing while a spin runs.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ViewLuckDraw : MonoBehaviour {
    private static GameObject panel;
    /// <summary>
    /// Weights per slot index, parallel to DataProp.LuckProps; they sum to 1000, so slot 6 wins on
    /// average 600 draws in 1000.
    /// </summary>
    private static int[] rate = new int[] { 50, 180, 20, 15, 30, 5, 600, 100 };
    private static int total;
    private static bool isDrawing = false;
    private static bool hasFree;
    private static Transform rotate_root;
    private static float rotateTime = 6f;
    private static Transform reward;
    private static float time = 0.3f;
    private static int drawCount = 0;

    public static void Init() {
        panel = ViewRoot.GetPanel("ViewLuckDraw");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        panel.transform.Find("luck_draw_panel/arrow").GetComponent<Button>().onClick.AddListener(() => {
            OnDrawClick();
        });
        Transform t = panel.transform.Find("luck_draw_panel/luck_pan_root/rotate_root/reward_items");
        for (int i = 0; i < DataProp.LuckProps.Count; i++) {
            Prop p = DataProp.LuckProps[i];
            Transform go;
            if (i == 0) {
                go = t.Find("reward_item_0");
            } else {
                go = GameObject.Instantiate(t.Find("reward_item_0").gameObject).transform;
                go.name = "reward_item_" + i;
                go.SetParent(t);
                go.localScale = new Vector3(1, 1, 1);
                // Slot i is turned a further -45*i degrees from slot 0 around the wheel center,
                // which RotateToIndex undoes to bring it under the pointer.
                go.Rotate(new Vector3(0, 0, -45 * i));
                go.localPosition = new Vector3(0, 0, 0);
            }
            go.Find("icon").GetComponent<Image>().overrideSprite = GameRes.GetIcon(p.id);
            go.Find("desc").GetComponent<Text>().text = "X" + p.num;
            if (go.Find("desc").GetComponent<Shadow>() == null) {
                go.Find("desc").gameObject.AddComponent<Shadow>().effectDistance = new Vector2(3, 2);
            }
            // Only weights for slots actually built are summed, so total matches the wheel.
            total += rate[i];
        }
        rotate_root = panel.transform.Find("luck_draw_panel/luck_pan_root/rotate_root");
    }

    /// <summary>
    /// Refreshes hasFree from DataProp; InitState reads it to choose the free or gold price label.
    /// </summary>
    public static bool CheckNew() {
        hasFree = DataProp.LuckDrawHasFree;
        return hasFree;
    }

    private static void InitState() {
        panel.transform.Find("luck_draw_panel/arrow/price_free").gameObject.SetActive(hasFree);
        panel.transform.Find("luck_draw_panel/arrow/price_gold").gameObject.SetActive(!hasFree);
    }

    public static void Open() {
        if (panel == null) {
            Init();
        }
        InitState();
        panel.SetActive(true);
        // Slides the wheel down from 1280 to 0 and the close button from -70 to 90 over time
        // seconds.
        panel.transform.Find("luck_draw_panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280, 0);
        panel.transform.Find("luck_draw_panel").GetComponent<RectTransform>().DOAnchorPosY(0, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(140, 150 - 220, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(100 - 10, time);
    }

    /// <summary>
    /// Ignored during a spin; the home view opens and the panel hides only after the slide-out
    /// finishes.
    /// </summary>
    public static void Close() {
        if (isDrawing) {
            return;
        }
        panel.transform.Find("luck_draw_panel").GetComponent<RectTransform>().DOAnchorPosY(1280, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70, time).OnComplete(() => {
            ViewHome.Open();
            panel.SetActive(false);
        });
    }

    /// <summary>
    /// Seeds Unity's generator from the time of year in tenths of a second, e.g. day 1 at
    /// 00:00:01.250 gives 864012.
    /// </summary>
    private static int initSeed() {
        DateTime now = DateTime.Now;
        int seed = ((((now.DayOfYear * 24) + now.Hour) * 60 + now.Minute) * 60 + now.Second) * 10 + now.Millisecond / 100;
        UnityEngine.Random.InitState(seed);
        return seed;
    }

    private static void OnDrawClick() {
        if (isDrawing) {
            return;
        }
        // A free draw skips payment; otherwise the draw needs 5000 coins and does nothing if they
        // are short.
        if (!hasFree) {
            if (Player.CoinEnough(5000)) {
                Player.ModifyCoin(-5000);
            } else {
                return;
            }
        }
        isDrawing = true;
        hasFree = false;
        // The lifetime draw count lives in saved data and grows on every draw, free or paid.
        drawCount = DataHelper.LoadInt("drawCount", 0);
        drawCount++;
        DataHelper.Save("drawCount", drawCount);

        initSeed();
        // luckNum falls in 1..total, and the loop subtracts weights until it is no longer
        // positive. With 240: 240-50=190, 190-180=10, 10-20=-10, so id is 2.
        int luckNum = UnityEngine.Random.Range(1, 2147483640) % total + 1;
        int id = -1;
        while (luckNum > 0) {
            id++;
            luckNum -= rate[id];
        }

        RotateToIndex(id);
    }

    private static void RotateToIndex(int index) {
        if (rotate_root == null) {
            return;
        }
        float offset = UnityEngine.Random.Range(-0.45f, 0.45f);
        // Equals -4320 + 45*(index+offset) degrees: twelve full turns plus the slot's angle. An
        // offset within ±0.45 of a slot (±20.25°) keeps the pointer inside the chosen slot, and
        // FastBeyond360 keeps the full turns rather than taking the shortest path.
        float angle = 360f * (-12 + (offset + index) * 1 / rate.Length);
        rotate_root.DOLocalRotate(new Vector3(0, 0, angle), rotateTime, RotateMode.FastBeyond360).SetEase(Ease.OutSine).OnComplete(() => {
            RotateComplete(index);
        });
    }

    /// <summary>
    /// isDrawing clears first so the wheel works again, and InitState reruns because hasFree was
    /// cleared when the draw began.
    /// </summary>
    private static void RotateComplete(int id) {
        isDrawing = false;
        DataProp.GetLuckReward(id);
        InitState();
        ViewAward.Open(DataProp.LuckProps[id], null);
    }
}
