/*
 * Runs coroutines for static code on two hidden objects that survive scene loads: one for routines
 * that last the whole game and one for level routines, so StopGameRunner ends every level routine
 * without touching the long-lived ones. Each object is created on first use.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 协程运行器：常驻协程跑在一个对象上，关卡协程跑在另一个对象上，停关卡只停后者。
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner runner;
    private static CoroutineRunner gameRunner;

    private static CoroutineRunner Create(string name)
    {
        GameObject go = new GameObject(name);
        DontDestroyOnLoad(go);
        return go.AddComponent<CoroutineRunner>();
    }

    // 整个游戏期间的协程
    public static void StartCoroutineRunner(IEnumerator routine)
    {
        if (runner == null) runner = Create("CoroutineRunner");
        runner.StartCoroutine(routine);
    }

    // 关卡协程
    public static void StartGameRunner(IEnumerator routine)
    {
        if (gameRunner == null) gameRunner = Create("GameRunner");
        gameRunner.StartCoroutine(routine);
    }

    public static void StopGameRunner()
    {
        if (gameRunner != null) gameRunner.StopAllCoroutines();
    }
}
