/*
 * Fires the animator's fadeOut trigger on FadeOut, using the Animator cached in Start.
 */
using UnityEngine;

public class FadeController : MonoBehaviour
{
    Animator animator;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void FadeOut()
    {
        animator.SetTrigger("fadeOut");
    }
}
