using Newtonsoft.Json;

/// <summary>
/// The config the game's server sends with each command's result.
/// </summary>
public class GameConfig
{
    [JsonProperty("initialGameTime")]
    public int InitialGameTime = 60;

    [JsonProperty("wordBonusTime")]
    public int WordBonusTime;

    // "value x count" entries, e.g. "5x3,8x2"; parsed by GameViewScript.ParseConfig.
    [JsonProperty("objectiveProgression")]
    public string ObjectiveProgression = string.Empty;

    // "lang:offset" entries, e.g. "fr:2,de:-1".
    [JsonProperty("languageOffset")]
    public string LanguageOffset = string.Empty;

    [JsonProperty("continueCost")]
    public int ContinueCost;

    [JsonProperty("continueTime")]
    public int ContinueTime;

    [JsonProperty("resetOnResume")]
    public bool ResetOnResume;

    [JsonProperty("minRatingForReview")]
    public int MinRatingForReview;

    [JsonProperty("ratingUrl")]
    public string RatingUrl = string.Empty;

    [JsonProperty("updateUrl")]
    public string UpdateUrl = string.Empty;

    [JsonProperty("supportUrl")]
    public string SupportUrl = string.Empty;
}
