/*
 * Drives a two-phase loading bar on the coroutine runner, initializing resources and the player
 * halfway, then calls back.
 */
using System.Collections;
using UnityEngine;

public class LoginController
{
    #region 单例
    /// <summary>
    /// Created lazily on first access of Instance.
    /// </summary>
    private static LoginController instance;

    public static LoginController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoginController();
            }
            return instance;
        }
    }
    #endregion

    public void Enter(System.Action callBack)
    {
        CoroutineRunner.StartCoroutineRunner(IELoad(callBack));
    }

    private IEnumerator IELoad(System.Action callBack)
    {
        // Progress rises with frame time, so the first half takes about 0.5 s; after init it rises
        // at 0.3x, about 1.67 s more, then waits 0.2 s.
        float progress = 0;
        while (progress < 0.5f)
        {
            progress += Time.deltaTime;
            ViewLoad.UpdateBar(progress);
            yield return 1;
        }
        GameRes.Init();
        Player.Init();
        while (progress < 1f)
        {
            progress += Time.deltaTime * 0.3f;
            ViewLoad.UpdateBar(progress);
            yield return 1;
        }

        yield return new WaitForSeconds(0.2f);
        callBack();
    }
}
