/*
 * Sets up the continue offer and handles its two answers. Paying spends the config's cost, uses up
 * the game's continue and resumes the view. Declining hands on to the view's cancel prompt.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered when the clock runs out: continue for coins (or a video, when one is available), or not.
/// </summary>
public class ContinuePopup : MonoBehaviour
{
    public GameViewScript GameView;
    public Button PayButton;
    public Text CostText;
    public Button VideoButton;
    public Button NoThanksButton;

    private int Cost
    {
        get { return LocalRegistryManager.GetLocalRegistry().Config.ContinueCost; }
    }

    public void Init(bool hasCost, bool videoAvailable)
    {
        PayButton.gameObject.SetActive(hasCost);
        // E.g. with a cost of 50 and 40 coins, the pay button shows but is off. Cost is reread
        // from the config on each use.
        PayButton.interactable = HyperCubeSaveManager.Instance.GameSaveContainer.Coins >= Cost;
        CostText.text = Cost.ToString();
        VideoButton.gameObject.SetActive(videoAvailable);
    }

    public void OnPayClicked()
    {
        GameManager.Instance.AddCurrency(-Cost);
        GameManager.Instance.IsContinueAvailable = false;
        gameObject.SetActive(false);
        GameView.AnimTransitionToResume();
    }

    public void OnNoThanksClicked()
    {
        gameObject.SetActive(false);
        GameView.PromptCancelContinue();
    }
}
