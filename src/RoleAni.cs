/*
 * Drives a display character's Animator. PlayMain fires walk, then perform after 2 seconds, then
 * perform again every 12 seconds. Stop or another PlayMain halts the chain, and Stop also plays
 * idle.
 */
using UnityEngine;
using System.Collections;

public class RoleAni : MonoBehaviour {

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

	public void PlayMain () {
        StopAllCoroutines();
        StartCoroutine(PlayPos());
    }

    public void PlayRun()
    {
        animator.Play("idle_run");
    }

    IEnumerator PlayPos()
    {


        animator.SetTrigger("walk");

        yield return new WaitForSeconds(2);

        animator.SetTrigger("perform");

        StartCoroutine(PalyLoop());



    }

    IEnumerator PalyLoop()
    {
        yield return new WaitForSeconds(12);
        animator.SetTrigger("perform");
        // Each pass starts a fresh coroutine instead of looping, so only StopAllCoroutines ends
        // the chain.
        StartCoroutine(PalyLoop());
    }

    public void Stop()
    {
        Debug.Log(this.transform.parent + " Stop");


        StopAllCoroutines();
        animator.Play("idle");
    }
}
