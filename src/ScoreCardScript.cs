using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of a game: its score, the best score and the last words.
/// </summary>
public class ScoreCardScript : MonoBehaviour
{
    public Text ScoreText;
    public Text BestScoreText;
    public GameObject NewHighScoreMark;
    public Text LastWordsText;

    public void Init(int score, bool newHighScore, List<string> lastWords)
    {
        ScoreText.text = score.ToString();
        BestScoreText.text = GameManager.Instance.GetHighScore(false).ToString();
        NewHighScoreMark.SetActive(newHighScore);
        LastWordsText.text = string.Join(" ", lastWords);
    }

    /// <summary>
    /// The replay button's OnClick.
    /// </summary>
    public void OnReplayClicked()
    {
        gameObject.SetActive(false);
        GameManager.Instance.OpenGameView();
    }
}
