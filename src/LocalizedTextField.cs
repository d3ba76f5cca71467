/*
 * A UI Text that shows the localized form of a stored key and switches to the local font whenever
 * the key is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedTextField : Text
{
	[SerializeField]
	private string _localizedText;

	public string LocalizedText
	{
		get
		{
			return _localizedText;
		}
		set
		{
			_localizedText = value;
			text = LocalizationManager.Instance.Localize(value);
			HypercubeUtils.SwitchToLocalFont(this);
		}
	}

	protected override void Awake()
	{
		Start();
		// An empty key leaves the existing text as it is.
		if (!string.IsNullOrEmpty(_localizedText))
		{
			LocalizedText = _localizedText;
		}
	}
}
