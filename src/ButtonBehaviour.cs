/*
 * Passes its Button's clicks on to OnButtonClicked, doing nothing when no handler is attached, and
 * switches the Button's interactable state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonBehaviour : MonoBehaviour
{
    public event Action OnButtonClicked;

    /// <summary>
    /// Its Button's OnClick.
    /// </summary>
    public void OnClick()
    {
        if (OnButtonClicked != null)
            OnButtonClicked();
    }

    public void SetInteractible(bool interactable)
    {
        GetComponent<Button>().interactable = interactable;
    }
}
