/*
 * Serializable holder pairing an offer type with its GameObject and two UI text fields.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SpotOfferGO
{
	public SpotOfferTypes OfferType;

	public GameObject OfferGO;

	public Text LocalizedText;
	public Text PriceOrValue;
}
