// Stand-in for the game's server, which is not here: it answers in-process the commands that
// GameCommand sends, as the server's reply envelope {data, hash, error}. "init" gives the account,
// the save it last stored (or null) and the config of server-config.json; "save" stores the save it
// is sent in a file under Application.persistentDataPath; any other command gets an error.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class GameServer
{
    public static string Send(string command, string data)
    {
        string savePath = Path.Combine(Application.persistentDataPath, "server-save.json");
        var reply = new JObject();
        switch (command)
        {
            case "init":
                reply["data"] = new JObject
                {
                    ["response"] = new JObject
                    {
                        ["account"] = new JObject(),
                        ["gameSave"] = File.Exists(savePath) ? JToken.Parse(File.ReadAllText(savePath)) : JValue.CreateNull()
                    },
                    ["channel"] = 0,
                    ["config"] = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-config.json")))
                }.ToString(Formatting.None);
                break;
            case "save":
                File.WriteAllText(savePath, data);
                reply["data"] = "{}";
                break;
            default:
                reply["error"] = "unknown command: " + command;
                break;
        }
        return reply.ToString(Formatting.None);
    }
}
