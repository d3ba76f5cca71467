using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to update the game; a forced update cannot be closed.
/// </summary>
public class UpdatePopup : MonoBehaviour
{
    public Button CloseButton;

    private string _url;

    public void Init(string url, bool forceUpdate)
    {
        _url = url;
        CloseButton.gameObject.SetActive(!forceUpdate);
    }

    /// <summary>
    /// The update button's OnClick.
    /// </summary>
    public void OnUpdateClicked()
    {
        Application.OpenURL(_url);
    }
}
