using UnityEngine;

/// <summary>
/// Counts 3, 2, 1 a second apart on the game view's count-down before play resumes.
/// </summary>
public class TransitionToResumeController : MonoBehaviour
{
    public GameViewScript GameView;

    private const int Seconds = 3;
    private float _startTime = float.PositiveInfinity;

    public void StartCountDown()
    {
        _startTime = Time.time;
        // The count-down takes the pause popup's place.
        GameView._pausePopup.SetActive(false);
        GameView._countDown.text = Seconds.ToString();
        GameView._countDown.gameObject.SetActive(true);
    }

    void Update()
    {
        float elapsed = Time.time - _startTime;
        if (elapsed < 0f)
            return;
        if (elapsed < Seconds)
        {
            GameView._countDown.text = (Seconds - (int)elapsed).ToString();
            return;
        }
        _startTime = float.PositiveInfinity;
        GameView._countDown.gameObject.SetActive(false);
        GameView.ResumeGame();
    }
}
