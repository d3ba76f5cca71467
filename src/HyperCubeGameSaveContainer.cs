/*
 * Holds the save's JSON-mapped fields, plus singletons for the save in use and the game's
 * settings.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's save, which the game's server keeps.
/// </summary>
public class HyperCubeGameSaveContainer
{
    [JsonProperty("allowedToDebug")]
    public bool AllowedToDebug;

    [JsonProperty("lastRatedVersion")]
    public string LastRatedVersion = string.Empty;

    [JsonProperty("tutorialPlayed")]
    public bool TutorialPlayed;

    [JsonProperty("highScore")]
    public int HighScore;

    [JsonProperty("coins")]
    public int Coins;

    [JsonProperty("completedGames")]
    public int CompletedGames;

    [JsonProperty("adsDisabled")]
    public bool AdsDisabled;
}

public class HyperCubeSaveManager
{
    public static HyperCubeSaveManager Instance { get; } = new HyperCubeSaveManager();

    /// <summary>
    /// Starts as an empty save, so coins, high score and flags read as zero or false until
    /// GameManager's Start replaces it.
    /// </summary>
    public HyperCubeGameSaveContainer GameSaveContainer = new HyperCubeGameSaveContainer();
}

public class HyperCubeSettings
{
    public static HyperCubeSettings Instance { get; } = new HyperCubeSettings();

    public string GameVersion
    {
        // Read from Application.version on each access.
        get { return Application.version; }
    }
}
