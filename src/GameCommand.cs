using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BackendInitializationResponseData {
    [JsonProperty("account")]
    public AccountData Account;

    [JsonProperty("gameSave")]
    public HyperCubeGameSaveContainer GameSave;
}
#pragma warning restore 0649

/// <summary>
/// response and channel bind by field name; only config is renamed.
/// </summary>
internal class GameCommandResult<T> {
    public T response;
    public int channel;
    [JsonProperty("config")]
    public GameConfig Config;
}
