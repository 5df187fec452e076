using UnityEngine;

/// <summary>
/// 对象池单位的基类。Destroy 只是隐藏，单位仍留在池的队列里，回收时照常入栈。
/// </summary>
public class Unit : MonoBehaviour
{
    // 从池里再次取出时
    public virtual void Reset() { }

    // 回收进池时
    public virtual void Recovery() { }

    // 被撞飞后离场
    public void Destroy()
    {
        gameObject.SetActive(false);
    }
}
