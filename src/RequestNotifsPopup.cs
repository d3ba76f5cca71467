/*
 * The Android back button closes the notifications request through the shared canvas.
 */
using UnityEngine;

public class RequestNotifsPopup : MonoBehaviourPopup {
    public override void HandleAndroidBackButton() {
        HyperCubeCanvas.Instance.CloseRequestNotifications();
    }
}
