/*
 * Unity entry behaviour. On Awake it sets up the view root, opens the loading view and initializes
 * global state, in that order, and each frame it handles the K debug key and the Escape key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Main : MonoBehaviour {
    public Transform boss;
    public int count = 0;
    List<int> nums= new List<int>();
    private void Awake()
    {
        ViewRoot.Init();
        ViewLoad.Open();
        Global.Init();
    }

    void Update () {
        //debug
        if (Input.GetKeyDown(KeyCode.K))
        {
            NetTimeUtil.LoginClear();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape defers to the Android SDK's exit when the SDK reports one; otherwise a
            // confirm dialog calls Quit.
            if (AndroidInterface.Instance.UseSDKExit())
            {
                AndroidInterface.Instance.SDKExit();
            }              
            else
            {
                ViewMsg.Open("真的要残忍离开吗？", Quit, "提示");
            }
        }      
    }

    void Quit()
    {
        AndroidInterface.Instance.ExitGame();
    }

    private void ExplosionDamage()
    {
        GameObject go =  Effect.GetEffectObj("End_Exo");
        go.transform.SetParent(HeroAgent.curHero.transform);
        go.transform.localPosition = new Vector3(0,0.5f,0);

        Vector3 heroPos = HeroAgent.heroPos;
        // Every collider within 10 units of the hero that has a ColliderUnit is knocked away with
        // HitFly.
        Collider[] cols = Physics.OverlapSphere(heroPos, 10f);
        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].GetComponent<ColliderUnit>())
            {
                cols[i].GetComponent<ColliderUnit>().HitFly();
            }
        }
    }

    IEnumerator IETest()
    {
        while (true)
        {
            yield return 1;
            Debug.Log("Main loop");
        }
    }
}
