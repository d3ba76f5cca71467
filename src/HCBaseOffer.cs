/*
 * Holds one purchasable offer read from JSON under the property names in the attributes, with Id,
 * Content, Amount and CurrencyCost kept in SecureValue wrappers. The two derived properties are
 * skipped by the serializer.
 */
using Hypercube.Shared;
using HypercubeCommon.Shared;
using Newtonsoft.Json;

public class HCBaseOffer
{
	[JsonProperty(PropertyName = "dollarValue")]
	public float DollarValue;

	[JsonProperty(PropertyName = "id")]
	public SecureValue<string> Id = string.Empty;

	[JsonProperty(PropertyName = "content")]
	public SecureValue<string> Content = string.Empty;

	[JsonProperty(PropertyName = "amount")]
	public SecureValue<long> Amount = 0L;

	[JsonProperty(PropertyName = "isConsumable")]
	public bool IsConsumable = true;

	[JsonProperty(PropertyName = "androidSKU")]
	public string AndroidSKU = string.Empty;

	[JsonProperty(PropertyName = "iOSSKU")]
	public string IOSSKU = string.Empty;

	[JsonProperty(PropertyName = "currencyCost")]
	public SecureValue<long> CurrencyCost = 0L;

	[JsonIgnore]
	public bool IsAnInApp => !string.IsNullOrEmpty(IOSSKU) && !string.IsNullOrEmpty(AndroidSKU);

	[JsonIgnore]
	public string FormattedPrice => InAppManager.Instance.GetFormattedPriceOfInApp(this);
}
