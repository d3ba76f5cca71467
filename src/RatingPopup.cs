/*
 * The Android back button closes the rating popup through the shared canvas.
 */
using UnityEngine;

public class RatingPopup : MonoBehaviourPopup {
    public override void HandleAndroidBackButton() {
        HyperCubeCanvas.Instance.OnRatingPopupCloseClicked();
    }
}
