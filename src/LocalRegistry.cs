using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// What the device keeps between runs.
/// </summary>
public class LocalRegistry
{
    [JsonProperty("config")]
    public GameConfig Config;

    [JsonProperty("lastPlayedVersion")]
    public string LastPlayedVersion = string.Empty;

    [JsonProperty("lastRatedVersion")]
    public string LastRatedVersion = string.Empty;

    [JsonProperty("notificationsStatus")]
    public RequestNotificationsStatus NotificationsStatus;

    [JsonProperty("localNotificationsEnabled")]
    public bool LocalNotificationsEnabled;
}

public static class LocalRegistryManager
{
    private static LocalRegistry _registry;
    private static string _loadedFrom;

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "localregistry.json"); }
    }

    /// <summary>
    /// Loaded once from its file (a new one when there is none), and again only when the data
    /// folder changes.
    /// </summary>
    public static LocalRegistry GetLocalRegistry()
    {
        if (_registry == null || _loadedFrom != FilePath)
        {
            _loadedFrom = FilePath;
            _registry = File.Exists(FilePath) ? JsonConvert.DeserializeObject<LocalRegistry>(File.ReadAllText(FilePath)) : new LocalRegistry();
        }
        return _registry;
    }

    public static void SaveLocalRegistry()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(GetLocalRegistry()));
    }
}
