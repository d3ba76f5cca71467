using System;
using UnityEngine;

/// <summary>
/// The game's start: gets the config and the save from the game's server, then opens the game view.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public GameViewScript GameView;

    /// <summary>
    /// The running game's score.
    /// </summary>
    public SecureValue<long> CurrentGameScore = 0L;

    /// <summary>
    /// True until the player has continued once in this game.
    /// </summary>
    public bool IsContinueAvailable { get; set; }

    private HyperCubeGameSaveContainer Save
    {
        get { return HyperCubeSaveManager.Instance.GameSaveContainer; }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        var init = GameCommand.Send<BackendInitializationResponseData>("init");
        LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
        // Without a reply, the last config received and a new save are used.
        if (init != null)
            registry.Config = init.Config;
        registry.LastPlayedVersion = HyperCubeSettings.Instance.GameVersion;
        LocalRegistryManager.SaveLocalRegistry();
        HyperCubeSaveManager.Instance.GameSaveContainer = (init == null ? null : init.response.GameSave) ?? new HyperCubeGameSaveContainer();

        GameView.LoadDictionary();
        OpenGameView();
    }

    /// <summary>
    /// Opens the game view for a new game; its OnEnable deals the letters.
    /// </summary>
    public void OpenGameView()
    {
        IsContinueAvailable = true;
        GameView.gameObject.SetActive(false);
        GameView.gameObject.SetActive(true);
    }

    public bool IsTutorialPlayed()
    {
        return Save.TutorialPlayed;
    }

    /// <summary>
    /// The best score in the save; with includeCurrentGame, the running game's score counts too.
    /// </summary>
    public int GetHighScore(bool includeCurrentGame)
    {
        return includeCurrentGame ? (int)Math.Max(Save.HighScore, CurrentGameScore) : Save.HighScore;
    }

    public void AddCurrency(int amount)
    {
        Save.Coins += amount;
    }

    /// <summary>
    /// Unless the player left from pause, a score above the best becomes the new best; the save is
    /// sent and the score card shown.
    /// </summary>
    public void ShowScoreCard(bool exitFromPause)
    {
        if (!exitFromPause && CurrentGameScore > Save.HighScore)
            Save.HighScore = (int)CurrentGameScore;
        HyperCubePlatform.Instance.SaveGame(false);
        GameView._scoreCardScript.gameObject.SetActive(true);
    }

    /// <summary>
    /// One more completed game in the save, sent again since the score card has sent it already.
    /// </summary>
    public void TrackPlayerCompletedGames()
    {
        Save.CompletedGames++;
        HyperCubePlatform.Instance.SaveGame(false);
    }

    public bool AreAdsDisabled()
    {
        return Save.AdsDisabled;
    }

    /// <summary>
    /// Ends the game as a time-out with no continue does.
    /// </summary>
    public void InitiateGameEnd()
    {
        GameView.PrepareEndGame();
    }
}
