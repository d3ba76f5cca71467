using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first play's two steps: find the word, then validate it.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    public GameViewScript GameView;
    public Text TutoPtsObjectif;
    public Text StepOneText;
    public Text StepTwoText;

    public void InitTuto(int gameTime, int wordBonusTime)
    {
        StepOneText.text = string.Format(LocalizationManager.Instance.Localize("tuto_step_one"), gameTime, wordBonusTime);
        StepOneText.gameObject.SetActive(true);
        StepTwoText.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the step that validates the word, and records in the save that the tutorial was
    /// played.
    /// </summary>
    public void TutoGoStepTwo()
    {
        StepTwoText.text = LocalizationManager.Instance.Localize("tuto_step_two");
        StepOneText.gameObject.SetActive(false);
        StepTwoText.gameObject.SetActive(true);
        HyperCubeSaveManager.Instance.GameSaveContainer.TutorialPlayed = true;
    }

    void Update()
    {
        // The tutorial ends once the word of step two is no longer ready to validate.
        if (StepTwoText.gameObject.activeSelf && !GameView.WordIsGood)
            gameObject.SetActive(false);
    }
}
