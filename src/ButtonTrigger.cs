/*
 * Plays the click sound whenever the Button on the same object is clicked; a Button must be on
 * that object before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮点击音效。
/// </summary>
public class ButtonTrigger : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        SoundManage.PlayUISound("click");
    }
}
