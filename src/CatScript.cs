using System;
using UnityEngine;

/// <summary>
/// The cat of the game view; its moods play on its Animator.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CatScript : MonoBehaviour
{
    private Animator Animator
    {
        get { return GetComponent<Animator>(); }
    }

    public bool ScoreCardMode
    {
        get { return Animator.GetBool("ScoreCardMode"); }
        set { Animator.SetBool("ScoreCardMode", value); }
    }

    public bool Agitated
    {
        get { return Animator.GetBool("Agitated"); }
        set { Animator.SetBool("Agitated", value); }
    }

    public bool ForceEyesClosed
    {
        get { return Animator.GetBool("ForceEyesClosed"); }
        set { Animator.SetBool("ForceEyesClosed", value); }
    }

    public bool Crying
    {
        get { return Animator.GetBool("Crying"); }
        set { Animator.SetBool("Crying", value); }
    }

    public void Cheer()
    {
        Animator.SetTrigger("Cheer");
    }

    public void Stress()
    {
        Animator.SetTrigger("Stress");
    }
}

/// <summary>
/// The cat as the game view holds it.
/// </summary>
[Serializable]
public class CatShopElement
{
    public CatScript CatScript;
}
