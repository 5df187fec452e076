/*
 * Holds the UI root and its EventSystem, both found in Init by the UIRoot tag, so Init must run
 * before any panel is created. Panels are loaded from Resources under UI/, parented to the root
 * and moved to the top.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI 根节点：所有界面都从 UI/ 下的预制件生成，挂在 UIRoot 下。
/// </summary>
public class ViewRoot
{
    private static Transform uiRoot;
    private static EventSystem eventSystem;

    public static void Init()
    {
        uiRoot = GameObject.FindWithTag("UIRoot").transform;
        eventSystem = uiRoot.Find("EventSystem").GetComponent<EventSystem>();
    }

    // 生成界面，名字与预制件相同
    public static GameObject GetPanel(string name)
    {
        // Each call creates a new instance. The views keep theirs in static fields and call this
        // only once.
        GameObject panel = Object.Instantiate(Resources.Load<GameObject>("UI/" + name), uiRoot);
        panel.name = name;
        SetTop(panel.transform);
        return panel;
    }

    // 界面放到最上面，飘字层始终在它之上
    public static void SetTop(Transform panel)
    {
        panel.SetAsLastSibling();
        Transform widget = uiRoot.Find("ViewWidget");
        // ViewWidget is lifted after the panel, so tips stay drawn above it.
        if (widget != null) widget.SetAsLastSibling();
    }

    // 开关界面点击
    public static void SetUIEventEnable(bool value)
    {
        eventSystem.enabled = value;
    }
}
