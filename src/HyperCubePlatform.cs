using System.Collections.Generic;
using UnityEngine;

public enum RequestNotificationsStatus { NotAsked, AnsweredYes, AnsweredNo }

/// <summary>
/// The device platform's services. The ad, achievement and notification services are not here: no
/// banner or rewarded video is ever available, achievements are kept in memory, and notification
/// answers are kept in the local registry.
/// </summary>
public class HyperCubePlatform
{
    public delegate void AdDisplayCallback(bool adDisplayed);
    public delegate void RewardedVideoCallback(bool displayed, bool rewarded);

    public static HyperCubePlatform Instance { get; } = new HyperCubePlatform();

    /// <summary>
    /// The value last reported for each achievement (the highest, where asked).
    /// </summary>
    public readonly Dictionary<string, int> Achievements = new Dictionary<string, int>();

    public void DisplayAdBanner(string placement, AdDisplayCallback callback, bool atBottom)
    {
        callback(false);
    }

    public void HideAdBanner()
    {
    }

    public bool IsRewardedVideoAvailible(string placement)
    {
        return false;
    }

    public void ReportAchievementSignal(string name, int value, bool keepHighest = false)
    {
        int reported;
        if (keepHighest && Achievements.TryGetValue(name, out reported) && reported > value)
            return;
        Achievements[name] = value;
    }

    /// <summary>
    /// Sends the save in use to the game's server. It is sent at once, so there is no loading to
    /// show.
    /// </summary>
    public void SaveGame(bool showLoading)
    {
        GameCommand.Send<object>("save", HyperCubeSaveManager.Instance.GameSaveContainer);
    }

    /// <summary>
    /// Opens the support page of the config; withVersion adds the game's version to the URL.
    /// </summary>
    public void OpenSupportURL(bool withVersion)
    {
        string url = LocalRegistryManager.GetLocalRegistry().Config.SupportUrl;
        Application.OpenURL(withVersion ? url + "?version=" + HyperCubeSettings.Instance.GameVersion : url);
    }

    public void SetRequestForNotificationsStatus(RequestNotificationsStatus status)
    {
        LocalRegistryManager.GetLocalRegistry().NotificationsStatus = status;
        LocalRegistryManager.SaveLocalRegistry();
    }

    public void EnableLocalNotifications()
    {
        LocalRegistryManager.GetLocalRegistry().LocalNotificationsEnabled = true;
        LocalRegistryManager.SaveLocalRegistry();
    }
}
