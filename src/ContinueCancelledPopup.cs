using System;
using UnityEngine;

/// <summary>
/// Shown when the player declines to continue; closing it hands on to the given handler.
/// </summary>
public class ContinueCancelledPopup : MonoBehaviour
{
    private EventHandler _closed;

    public void Show(EventHandler closed)
    {
        _closed = closed;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (_closed != null)
            _closed(this, EventArgs.Empty);
    }
}
