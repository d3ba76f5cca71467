/*
 * Runs one UI canvas of modal popups (message, rating, cross promotion, feedback, update, exit and
 * notification request), plus a loading indicator and a dimming overlay. Most display methods
 * store the caller's callback in a field, dim the background through ActiveBlackScreenBG and
 * activate their popup. The matching button handler hides the popup, clears the overlay, then
 * invokes and nulls the stored callback so it runs at most once. Other scripts reach the canvas
 * through the static Instance, which is set in Awake. A low rating chains into the feedback popup
 * before the rating callback fires.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Opencoding.Console;

public class HyperCubeCanvas : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awoken instance wins and Instance is null before any
	/// Awake has run.
	/// </summary>
	static HyperCubeCanvas _instance;
	public static HyperCubeCanvas Instance {get { return _instance; }}
	/// <summary>
	/// Captured in Start so DisableLoading can restore it after EnableLoading swaps in
	/// LoadingColor.
	/// </summary>
	Color _originalColor;
	public GameObject LoadingAnim;
	public Color LoadingColor;
	public GameObject LoadingBlocAnimation;
	public GameObject MessagePopup;
	public Image MessagePopupOkButton;
	public Sprite RedButtonSprite;
	public Sprite GreenButtonSprite;
	public Text MessagePopUpText;
	public Button MessagePopUpActionButton;
	public Text MessagePopUpActionButtonText;
	public Button ConsoleBtn;
	public GameObject BlackScreen;
	public GameObject CrossPromoPopup;
	public GameObject RatingPopup;
	public GameObject CanvasBG;
	public Image CrossPromoImage;
	public GameObject UpdatePopup;
	public GameObject FeedbackPopup;
	public GameObject ExitgamePopup;
	public GameObject ReqNotificationsPopup;
	public Button RatingPopupCloseButton;
	public Button[] RatingStars;

	/// <summary>
	/// A non-null texture is what makes the promo available. It is cleared whenever the URLs change
	/// and filled later by ContentRecievedDelegate.
	/// </summary>
	Texture2D _crossPromoTexture;
	string _crossPromoUrl;
	string _crossPromoImageUrl;
	/// <summary>
	/// Each callback field holds the single pending callback of one popup. A new display overwrites
	/// an unanswered one, and the handlers null it after invoking it.
	/// </summary>
	HyperCubePlatform.AdDisplayCallback _crossPromoCallback;
	HyperCubePlatform.RewardedVideoCallback _ratingCallback;
	CallbackInvoker.EventCallback _requestNotifCallback;
	CallbackInvoker.EventCallback _exitpopupclosed;
	CallbackInvoker.EventCallback _displayFeedbackClosed;
	CallbackInvoker.EventCallback _blackScreenCB;
	CallbackInvoker.EventCallback _messagePopUpActionButtonCB;
	CallbackInvoker.EventCallback _messagePopUpCloseCB;

	void Awake () 
	{
		_instance = this;
	}

	void Start()
	{
		_originalColor = CanvasBG.GetComponent<Image>().color;
		CrossPromoPopup.SetActive(false);
		RatingPopup.SetActive(false);
	}

	public void OpenConsole()
	{
		// Does nothing unless the save data allows debugging.
		if(HyperCubeSaveManager.Instance.GameSaveContainer.AllowedToDebug)
		DebugConsole.Instance.ShowConsoleInstantly();
	}

	// update popup
	public void OnUpdatePopClosed()
	{
		DisableBlackScreen();
		UpdatePopup.SetActive(false);
	}

	// cross promo
	public void OnCrossPromoBrowseClicked()
	{
		if(!string.IsNullOrEmpty(_crossPromoUrl))
			Application.OpenURL(_crossPromoUrl);
		// Closing always follows, so the promo callback reports true even when no link was set.
		OnCrossPromoClosedClicked();
	}

	public void OnCrossPromoClosedClicked()
	{
		CrossPromoPopup.SetActive(false);
		if(_crossPromoCallback != null)
			_crossPromoCallback(true);
	}

	public void InitCrossPromo(string imageUrl, string linkUrl)
	{
		Debug.Log("<color=blue>Init Cross Promo</color>");
		// A null, empty or whitespace-only image URL turns the promo off by clearing the link,
		// texture and callback, so IsCrossPromoAvailible becomes false.
		if(string.IsNullOrEmpty(imageUrl) || string.IsNullOrEmpty(imageUrl.Trim()))
		{
			_crossPromoUrl = null;
			_crossPromoImageUrl = null;
			_crossPromoTexture = null;
			_crossPromoCallback = null;
		}
		else if(imageUrl != _crossPromoImageUrl || _crossPromoUrl != linkUrl)
		{
			// A new download starts only when either URL differs from the cached pair. Repeated
			// calls with the same values keep the texture that is already loaded or pending.
			_crossPromoUrl = linkUrl;
			_crossPromoImageUrl = imageUrl;
			_crossPromoTexture = null;
			_crossPromoCallback = null;
			// The "(LANG)" token is replaced by the current language suffix only for the fetch.
			// The cached URL compared above keeps the token.
			ImageManager.Instance.GetTexture(imageUrl.Replace("(LANG)", LocalizationManager.Instance.LanguageCodeSuffix), ContentRecievedDelegate, false);
		}
	}

	private void ContentRecievedDelegate(string fileName, Texture2D image)
	{
		_crossPromoTexture = image;
	}

	public bool IsCrossPromoAvailible
	{
		get { return _crossPromoTexture != null; }
	}

	public void DisplayRequestNotifications(CallbackInvoker.EventCallback requestCallback)
	{
		_requestNotifCallback = requestCallback;
		ActiveBlackScreenBG();
		ReqNotificationsPopup.SetActive(true);
	}

	public void CloseRequestNotifications()
	{
		DisableBlackScreen();
		ReqNotificationsPopup.SetActive(false);
		if(_requestNotifCallback != null)
		{
			// Declining passes false. The status is then recorded even when no callback was
			// registered.
			_requestNotifCallback(false);
			_requestNotifCallback = null;
		}

		HyperCubePlatform.Instance.SetRequestForNotificationsStatus(RequestNotificationsStatus.AnsweredNo);
	}

	public void ValidateNotificationsRequest()
	{
		DisableBlackScreen();
		ReqNotificationsPopup.SetActive(false);
		if(_requestNotifCallback != null)
		{
			_requestNotifCallback(true);
			_requestNotifCallback = null;
		}

		// Accepting records the answer, then enables local notifications and registers natively,
		// after the callback has already run.
		HyperCubePlatform.Instance.SetRequestForNotificationsStatus(RequestNotificationsStatus.AnsweredYes);
		HyperCubePlatform.Instance.EnableLocalNotifications();
		NativeFeaturesManager.Instance.RegisterForNotifications();
	}

	// update game popup
	public void DisplayGameNeedUpdate(bool forceupdate = false)
	{
		string updateUrl = LocalRegistryManager.GetLocalRegistry().Config.UpdateUrl;
		// Without an update URL nothing is shown and the overlay is left as it was.
		if(string.IsNullOrEmpty(updateUrl))
			Debug.LogError ("Update URL is broken");
		else
		{
			ActiveBlackScreenBG();
			UpdatePopup.SetActive(true);
            UpdatePopup.GetComponent<UpdatePopup>().Init (updateUrl, forceupdate);
		}
	}

	public void DisplayExitgame(CallbackInvoker.EventCallback callback = null)
	{
		_exitpopupclosed = callback;
		ActiveBlackScreenBG();
		ExitgamePopup.SetActive(true);
	}

	public void OnExitgamePopUpClosed()
	{
		DisableBlackScreen();
		ExitgamePopup.SetActive(false);
		// The exit callback is delayed by one second through CallbackInvoker and runs in
		// ExitGameDelayReset rather than here.
		CallbackInvoker.Instance.InvokeCallback(ExitGameDelayReset, null, 1f, null);
	}

	void ExitGameDelayReset(object param)
	{
		if(_exitpopupclosed != null)
		{
			_exitpopupclosed(null);
			_exitpopupclosed = null;
		}
	}

	public void OnExitgameClicked()
	{
		Application.Quit();
	}

	public void DisplayFeedbackPopup(CallbackInvoker.EventCallback closeCallback = null)
	{
		_displayFeedbackClosed = closeCallback;
		ActiveBlackScreenBG();
		FeedbackPopup.SetActive(true);
	}

	public void OnFeedbackPopUpClosed()
	{
		DisableBlackScreen();
		FeedbackPopup.SetActive(false);
		if(_displayFeedbackClosed != null)
		{
			_displayFeedbackClosed(null);
			_displayFeedbackClosed = null;
		}
	}

	public void OnSendFeedbackClicked()
	{
		HyperCubePlatform.Instance.OpenSupportURL(true);
		// Closing afterwards makes sure the feedback close callback still fires after the support
		// page opens.
		OnFeedbackPopUpClosed();
	}

	public bool DisplayCrossPromo(HyperCubePlatform.AdDisplayCallback adClosedCallback)
	{
		// Without a loaded texture the callback gets false immediately and nothing appears. Unlike
		// the other popups, this one never dims the background.
		if(_crossPromoTexture == null)
		{
			adClosedCallback(false);
			return false;
		}
		_crossPromoCallback = adClosedCallback;
		Texture2D tex = _crossPromoTexture;
		// The sprite spans the whole texture, with its pivot at the bottom-left.
		Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
		CrossPromoImage.sprite = sprite;
		// compute height
		float crossPromoHeight = 690f * ((float)tex.height/tex.width);
		// move the popup according to the right frame size
		// The popup is sized by its offsets from its anchors, so it is 690 wide and keeps the
		// texture's aspect ratio. For a 1024x512 image the height is 345 and the offsets are
		// ±(345, 172.5).
		Vector2 size = new Vector2(345f,crossPromoHeight * 0.5f);
		RectTransform popupTransform = CrossPromoPopup.transform as RectTransform;
		popupTransform.offsetMin = -size;
		popupTransform.offsetMax = size;
		// display popup
		CrossPromoPopup.SetActive(true);
		return true;
	}
		
	public bool DisplayRatingPopup(HyperCubePlatform.RewardedVideoCallback adClosedCallback)
	{
		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
		// Shown only when a rating URL is configured. Otherwise the callback gets (false, false)
		// at once.
		if(!string.IsNullOrEmpty(localRegistry.Config.RatingUrl))
		{
			// RatingStars must hold at least five buttons. Each star is reset to a translucent
			// dark tint and re-enabled, undoing the state left by the previous rating.
			for(int i = 0 ; i < 5 ; ++i)
			{
				RatingStars[i].GetComponent<Image>().color = new Color(.0f,.0f,.0f,.23f);
				RatingStars[i].interactable = true;
			}
			RatingPopupCloseButton.interactable = true;
			_ratingCallback = adClosedCallback;
			ActiveBlackScreenBG();
			RatingPopup.SetActive(true);
			return true;
		}
		adClosedCallback(false,false);
		return false;
	}

	public void OnRatingPopupRateClicked(int rating)
	{
		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
		// The rating is recorded in the local registry as soon as a star is tapped, before the
		// popup closes.
		localRegistry.LastRatedVersion = localRegistry.LastPlayedVersion;
		LocalRegistryManager.SaveLocalRegistry();
		// All stars and the close button are disabled so no tap can interrupt the one-second delay
		// before closing.
		for(int i = 0 ; i < 5 ; ++i)
		{
			RatingStars[i].interactable = false;
		}
		RatingPopupCloseButton.interactable = false;
		// Lights the first rating stars. For example, a rating of 3 whitens indices 0 to 2.
		for(int i = 0 ; i < rating ; ++i)
		{
			RatingStars[i].GetComponent<Image>().color = Color.white;
		}

		// With MinRatingForReview at 4, a 4 or 5 leads to the store link and a 1 to 3 leads to
		// feedback. Both paths reward. Invoke looks these methods up by name string, so renaming
		// them breaks the call without a compile error.
		if(rating >= localRegistry.Config.MinRatingForReview)
			Invoke("OnRatingPopupRateFollowLink",1f);
		else
			Invoke("OnRatingPopupRateNoFollow",1f);
	}

	public void OnRatingPopupCloseClicked()
	{
		CloseRatingPopup(false,false);
	}

	public void OnRatingPopupRateNoFollow()
	{
		CloseRatingPopup(false,true);
	}

	public void OnRatingPopupRateFollowLink()
	{
		CloseRatingPopup(true,true);
	}

	/// <summary>
	/// There are three outcomes. The close button passes (false, false), giving no reward and
	/// callback (true, false). A high rating passes (true, true), opening the URL and giving
	/// callback (true, true). A low rating passes (false, true), showing feedback and deferring the
	/// callback.
	/// </summary>
	void CloseRatingPopup(bool followLink, bool giveReward)
	{
		if(giveReward)
		{
			HyperCubeSaveManager.Instance.GameSaveContainer.LastRatedVersion = HyperCubeSettings.Instance.GameVersion;
			HyperCubePlatform.Instance.SaveGame(false);
		}
		LocalRegistry localRegistry = LocalRegistryManager.GetLocalRegistry();
		if(followLink && !string.IsNullOrEmpty(localRegistry.Config.RatingUrl))
			Application.OpenURL(localRegistry.Config.RatingUrl);
		RatingPopup.SetActive(false);
		if(!followLink && giveReward)
		{
			// The overlay stays on because DisplayFeedbackPopup re-dims it and clears it itself on
			// close. The rating callback waits for OnFeedbackOfRatingClosed.
			DisplayFeedbackPopup(OnFeedbackOfRatingClosed);
		}
		else
		{
			if(_ratingCallback != null)
			{
				_ratingCallback(true,giveReward);
				_ratingCallback = null;
			}
			DisableBlackScreen();
		}
	}

	void OnFeedbackOfRatingClosed(object param)
	{
		// force reward
		if(_ratingCallback != null)
		{
			// Reports a completed, rewarded rating whether the player sent feedback or just
			// closed. The saved version was already written in CloseRatingPopup.
			_ratingCallback(true,true);
			_ratingCallback = null;
		}
	}

	// loading anim
	public void EnableLoading()
	{
		// Only the background colour changes. DisableLoading puts back the colour saved in Start.
		CanvasBG.GetComponent<Image>().color = LoadingColor;
		LoadingAnim.SetActive(true);
		LoadingBlocAnimation.SetActive(true);
	}

	public void DisableLoading()
	{
		LoadingBlocAnimation.SetActive(false);
		LoadingAnim.SetActive(false);
		CanvasBG.GetComponent<Image>().color = _originalColor;
	}

	public void EnableBlackScreen(CallbackInvoker.EventCallback callback = null)
	{
		_blackScreenCB = callback;
		Image img = BlackScreen.GetComponent<Image>();
		Color c = img.color;
		// Alpha starts at 0 and DOTween fades it to 0.75 over 0.2 seconds. FinishedBlackScreen
		// then fires the stored callback once.
		c.a = 0f;
		img.color = c;
		c.a = 0.75f;
		img.DOColor(c, 0.2f).SetEase(Ease.OutQuad).OnComplete(FinishedBlackScreen);
		BlackScreen.SetActive(true);
		// This shares LoadingAnim with EnableLoading, so any later DisableBlackScreen also hides a
		// loading animation that EnableLoading started.
		LoadingAnim.SetActive(true);   
	}

	void FinishedBlackScreen()
	{
		if(_blackScreenCB != null)
		{
			_blackScreenCB(null);
			_blackScreenCB = null;
		}
	}

	public void DisableBlackScreen()
	{
		LoadingAnim.SetActive(false);
		Image img = BlackScreen.GetComponent<Image>();
		Color c = img.color;
		c.a = 0f;
		// Alpha is reset to 0 so the next EnableBlackScreen fade starts from clear.
		img.color = c;
		BlackScreen.SetActive(false);
	}

	public void ShowMessagePopup(string messageLocKey, CallbackInvoker.EventCallback closeCallback = null, bool useActionButton = false, CallbackInvoker.EventCallback actionCallback = null, string actionButtonTextLocKey = "ok_button")
	{
		_messagePopUpActionButtonCB = actionCallback;
		_messagePopUpCloseCB = closeCallback;
		MessagePopUpText.text = LocalizationManager.Instance.Localize(messageLocKey);
		// The action button shows only when both useActionButton and a callback are given. The OK
		// button then turns red; otherwise it stays green alone.
		if(actionCallback != null && useActionButton)
		{
			MessagePopupOkButton.sprite = RedButtonSprite;
			MessagePopUpActionButton.gameObject.SetActive(true);
			MessagePopUpActionButtonText.text = LocalizationManager.Instance.Localize(actionButtonTextLocKey);
		}
		else
		{
			MessagePopupOkButton.sprite = GreenButtonSprite;
			MessagePopUpActionButton.gameObject.SetActive(false);
		}
		// black screen
		ActiveBlackScreenBG();
		MessagePopup.SetActive(true);
	}

	public void OnMessagePopupActionClick()
	{
		// The action callback runs first, and CloseMessagePopup then runs the close callback too,
		// so an action click fires both.
		if(_messagePopUpActionButtonCB != null)
		{
			_messagePopUpActionButtonCB(null);
			_messagePopUpActionButtonCB = null;
		}
		CloseMessagePopup();
	}

	public void CloseMessagePopup()
	{
		if(_messagePopUpCloseCB != null)
		{
			_messagePopUpCloseCB(null);
			_messagePopUpCloseCB = null;
		}
		DisableBlackScreen();
		BlackScreen.SetActive(false);
		MessagePopup.SetActive(false);
	}

	void ActiveBlackScreenBG()
	{
		// Sets alpha to 0.75 at once, with no fade and no callback, unlike EnableBlackScreen.
		Image img = BlackScreen.GetComponent<Image>();
		Color c = img.color;
		c.a = 0.75f;
		img.color = c;
		BlackScreen.SetActive(true);
	}
}
