/// <summary>
/// The kinds of offer a panel's slot shows; nothing names a value yet.
/// </summary>
public enum SpotOfferTypes
{
}
