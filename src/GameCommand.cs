using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Sends a named command and its data to the game's server. A reply with an error is logged and
/// gives no result; else its data is read as GameCommandResult.
/// </summary>
internal static class GameCommand {
    public static GameCommandResult<T> Send<T>(string command, object data = null) {
        var reply = JsonConvert.DeserializeObject<CommandJSONResponse>(GameServer.Send(command, JsonConvert.SerializeObject(data)));
        if (!string.IsNullOrEmpty(reply.Error)) {
            Debug.LogError(command + ": " + reply.Error);
            return null;
        }
        return JsonConvert.DeserializeObject<GameCommandResult<T>>(reply.Data);
    }
}

/// <summary>
/// The account in the init reply; nothing reads a member of it.
/// </summary>
public class AccountData {
}

public class BackendInitializationResponseData {
    [JsonProperty("account")]
    public AccountData Account;

    [JsonProperty("gameSave")]
    public HyperCubeGameSaveContainer GameSave;
}

/// <summary>
/// response and channel bind by field name; only config is renamed.
/// </summary>
internal class GameCommandResult<T> {
    public T response;
    public int channel;
    [JsonProperty("config")]
    public GameConfig Config;
}
