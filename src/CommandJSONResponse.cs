/*
 * Holds a JSON reply's data, hash and error strings, empty by default.
 */
using Newtonsoft.Json;


public class CommandJSONResponse {
	[JsonProperty("data")]
	public string Data = string.Empty;

	[JsonProperty("hash")]
	public string Hash = string.Empty;

	[JsonProperty("error")]
	public string Error = string.Empty;
}
