/*
 * Adds a looping highlight over a button. The prefab is loaded once as a child of the button, only
 * the child for the chosen EffectType is shown, sized and placed, and it then scales up while
 * fading out on repeat. Play always stops the previous loops first, so tweens never stack.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 按钮高亮特效：在按钮上叠一个循环放大淡出的框，预制件为 UI/ButtonEffect，每种类型一个子节点。
/// </summary>
public class ButtonEffect : MonoBehaviour
{
    public enum EffectType
    {
        Square,
    }

    private GameObject effect;
    private Tweener scaleTween;
    private Tweener fadeTween;

    // 取得或添加
    public static ButtonEffect Add(GameObject go)
    {
        ButtonEffect e = go.GetComponent<ButtonEffect>();
        if (e == null) e = go.AddComponent<ButtonEffect>();
        return e;
    }

    public static void StopEffect(GameObject go)
    {
        ButtonEffect e = go.GetComponent<ButtonEffect>();
        if (e != null) e.Stop();
    }

    // size 大小，offset 相对按钮的位置，每 time 秒一次
    public void Play(EffectType type, Vector2 size, Vector3 offset, float time)
    {
        if (effect == null)
        {
            // Loaded from Resources on the first Play only; later calls reuse the same instance.
            effect = Instantiate(Resources.Load<GameObject>("UI/ButtonEffect"), transform);
            effect.name = "ButtonEffect";
        }
        Stop();
        effect.SetActive(true);

        foreach (Transform t in effect.transform)
        {
            // Only the child whose name equals the enum name stays active, so a prefab child must
            // be named after its enum member, such as Square.
            t.gameObject.SetActive(t.name == type.ToString());
        }
        RectTransform rect = effect.transform.Find(type.ToString()).GetComponent<RectTransform>();
        Image image = rect.GetComponent<Image>();
        rect.sizeDelta = size;
        rect.anchoredPosition = offset;
        // Scale and colour are reset before the tweens start, so each restart begins at full size
        // and full opacity.
        rect.localScale = Vector3.one;
        image.color = Color.white;

        // Infinite loops restart from the beginning, so every time seconds the frame jumps back to
        // scale 1 and alpha 1.
        scaleTween = rect.DOScale(1.15f, time).SetLoops(-1);
        fadeTween = image.DOFade(0, time).SetLoops(-1);
    }

    void Stop()
    {
        if (scaleTween != null) scaleTween.Kill();
        if (fadeTween != null) fadeTween.Kill();
        if (effect != null) effect.SetActive(false);
    }
}
