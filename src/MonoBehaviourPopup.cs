using UnityEngine;

/// <summary>
/// A popup that Android's back button (KeyCode.Escape in Unity) closes while it is active.
/// </summary>
public abstract class MonoBehaviourPopup : MonoBehaviour
{
    public abstract void HandleAndroidBackButton();

    protected virtual void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            HandleAndroidBackButton();
    }
}
