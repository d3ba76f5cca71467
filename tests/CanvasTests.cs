/*
 * Exercises the popups and overlays of the scene's HyperCubeCanvas. Each test drives the canvas
 * through its public show and click methods, advances simulated time with Scene.Run where a popup
 * acts after a delay, and checks the visible state, the answers recorded in _calls, the URLs
 * handed to Application and the values kept in the registry and the save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opencoding.Console;
using UnityEngine;
using Xunit;

public class CanvasTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so every test builds its own scene in
    /// a new data folder and starts with an empty call list.
    /// </summary>
    readonly Scene _scene = Play.Start();
    readonly List<string> _calls = new List<string>();
    HyperCubeCanvas Canvas => _scene.Canvas;
    /// <summary>
    /// Fetched again on each use rather than held, so it reads whatever registry the manager
    /// returns at that moment.
    /// </summary>
    static LocalRegistry Registry => LocalRegistryManager.GetLocalRegistry();

    void Called(object param) => _calls.Add("called");

    [Fact]
    public void TheRatingPopupSavesTheRatingAndFollowsTheLinkOnlyForAHighOne()
    {
        HyperCubePlatform.RewardedVideoCallback callback = (shown, rewarded) => _calls.Add(shown + " " + rewarded);
        // The URL is kept so it can be put back afterwards. An empty rating URL makes the popup
        // refuse to open, return false and answer the callback at once with not shown and not
        // rewarded.
        string url = Registry.Config.RatingUrl;
        Registry.Config.RatingUrl = "";
        Assert.False(Canvas.DisplayRatingPopup(callback));
        Assert.Equal("False False", _calls.Last());
        Registry.Config.RatingUrl = url;

        Assert.True(Canvas.DisplayRatingPopup(callback));
        // With five stars, the rated version is recorded and that star disabled at once. The link
        // opens and the callback fires only after the delay that Scene.Run(1.1) covers.
        Canvas.OnRatingPopupRateClicked(5);
        Assert.Equal("1.0", Registry.LastRatedVersion);
        Assert.False(Canvas.RatingStars[4].interactable);
        Scene.Run(1.1);
        Assert.Equal(new[] { url }, Application.OpenedUrls);
        Assert.Equal("True True", _calls.Last());
        Assert.Equal("1.0", HyperCubeSaveManager.Instance.GameSaveContainer.LastRatedVersion);

        Canvas.DisplayRatingPopup(callback);
        // With two stars, the feedback popup opens after the delay instead of the link. The count
        // staying at 2 shows the callback is held back until that popup closes, and Assert.Single
        // confirms no second URL was opened.
        Canvas.OnRatingPopupRateClicked(2);
        Scene.Run(1.1);
        Assert.True(Canvas.FeedbackPopup.activeSelf);
        Assert.Equal(2, _calls.Count);
        Canvas.OnFeedbackPopUpClosed();
        Assert.Equal("True True", _calls.Last());
        Assert.Single(Application.OpenedUrls);

        Canvas.DisplayRatingPopup(callback);
        // Closing without rating answers shown but not rewarded, and hides both the popup and the
        // black screen behind it.
        Canvas.OnRatingPopupCloseClicked();
        Assert.Equal("True False", _calls.Last());
        Assert.False(Canvas.RatingPopup.activeSelf || Canvas.BlackScreen.activeSelf);
    }

    [Fact]
    public void TheBackKeyClosesTheRatingAndNotificationPopups()
    {
        Canvas.DisplayRatingPopup((shown, rewarded) => _calls.Add("rating " + rewarded));
        Play.Type(_scene, "escape");
        Assert.False(Canvas.RatingPopup.activeSelf);
        Assert.Equal("rating False", _calls.Single());

        Canvas.DisplayRequestNotifications(Called);
        // For the notifications popup, escape counts as a refusal and is stored in the registry.
        Play.Type(_scene, "escape");
        Assert.False(Canvas.ReqNotificationsPopup.activeSelf);
        Assert.Equal(RequestNotificationsStatus.AnsweredNo, Registry.NotificationsStatus);
    }

    [Fact]
    public void TheMessagePopupShowsItsActionButtonOnlyWithAnAction()
    {
        // The key is localized before display. Without an action only the OK button shows, using
        // the green sprite.
        Canvas.ShowMessagePopup("ok_button", Called);
        Assert.Equal("OK", Canvas.MessagePopUpText.text);
        Assert.False(Canvas.MessagePopUpActionButton.gameObject.activeSelf);
        Assert.Same(Canvas.GreenButtonSprite, Canvas.MessagePopupOkButton.sprite);
        Canvas.CloseMessagePopup();
        Assert.False(Canvas.MessagePopup.activeSelf);

        Canvas.ShowMessagePopup("objective_up", Called, true, param => _calls.Add("action"));
        Assert.True(Canvas.MessagePopUpActionButton.gameObject.activeSelf);
        Assert.Equal("OK", Canvas.MessagePopUpActionButtonText.text);
        // The list holds everything recorded in this test. "action" lands between the two "called"
        // entries, so the click runs the action callback before the close callback.
        Canvas.OnMessagePopupActionClick();
        Assert.Equal(new[] { "called", "action", "called" }, _calls);
    }

    [Fact]
    public void TheCrossPromoShowsALoadedImageSizedToItAndOpensItsLink()
    {
        Canvas.DisplayCrossPromo(shown => _calls.Add("promo " + shown));
        Assert.Equal("promo False", _calls.Last());

        string image = Path.Combine(Play.NewFolder(), "promo.png");
        File.WriteAllBytes(image, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 4, 0, 0, 0, 2, 0 });
        // Availability is checked only after Scene.Run(0.1), which gives the image time to load.
        Canvas.InitCrossPromo(image, "https://example.com/game");
        Scene.Run(0.1);
        Assert.True(Canvas.IsCrossPromoAvailible);
        Assert.True(Canvas.DisplayCrossPromo(shown => _calls.Add("promo " + shown)));
        // The popup's rect is sized from the loaded image, so its offsetMax must come out at (345,
        // 172.5). Both sides are compared as formatted text.
        Assert.Equal(new Vector2(345f, 172.5f).ToString(), ((RectTransform)Canvas.CrossPromoPopup.transform).offsetMax.ToString());
        Assert.Equal(1024, Canvas.CrossPromoImage.sprite.texture.width);
        Canvas.OnCrossPromoBrowseClicked();
        Assert.Equal("https://example.com/game", Application.OpenedUrls.Single());
        Assert.Equal("promo True", _calls.Last());
        Assert.False(Canvas.CrossPromoPopup.activeSelf);
    }

    [Fact]
    public void PopupsHandOnTheirAnswers()
    {
        Canvas.DisplayRequestNotifications(param => _calls.Add("notifications"));
        Canvas.ValidateNotificationsRequest();
        Assert.Equal(RequestNotificationsStatus.AnsweredYes, Registry.NotificationsStatus);
        Assert.True(Registry.LocalNotificationsEnabled && NativeFeaturesManager.Instance.RegistrationAsked);

        // Passing true hides the close button. Clicking update opens the update URL, which is the
        // first of the two URLs checked below.
        Canvas.DisplayGameNeedUpdate(true);
        Assert.False(Canvas.UpdatePopup.GetComponent<UpdatePopup>().CloseButton.gameObject.activeSelf);
        Canvas.UpdatePopup.GetComponent<UpdatePopup>().OnUpdateClicked();
        Canvas.OnUpdatePopClosed();
        // With an empty update URL, neither the popup nor the black screen is shown.
        Registry.Config.UpdateUrl = "";
        Canvas.DisplayGameNeedUpdate();
        Assert.False(Canvas.UpdatePopup.activeSelf || Canvas.BlackScreen.activeSelf);

        Canvas.DisplayFeedbackPopup(param => _calls.Add("feedback"));
        Canvas.OnSendFeedbackClicked();
        Assert.Equal(new[] { "https://example.com/update", "https://example.com/support?version=1.0" }, Application.OpenedUrls);

        Canvas.DisplayExitgame(param => _calls.Add("exit"));
        // The exit callback is delayed: nothing new is recorded by 0.5 s, and it has arrived by
        // 1.1 s. The two earlier entries come from the notifications and feedback answers.
        Canvas.OnExitgamePopUpClosed();
        Scene.Run(0.5);
        Assert.Equal(new[] { "notifications", "feedback" }, _calls);
        Scene.Run(0.6);
        Assert.Equal("exit", _calls.Last());
        Canvas.OnExitgameClicked();
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void LoadingAndTheBlackScreenFadeIn()
    {
        Canvas.EnableLoading();
        Assert.True(Canvas.LoadingAnim.activeSelf);
        Canvas.DisableLoading();
        Assert.Equal(Color.white, Canvas.CanvasBG.GetComponent<UnityEngine.UI.Image>().color);

        // The black screen starts transparent and fades in. Its callback fires only once the alpha
        // has reached 0.75, which happens somewhere between 0.1 s and 0.3 s.
        Canvas.EnableBlackScreen(Called);
        Assert.Equal(0f, Canvas.BlackScreen.GetComponent<UnityEngine.UI.Image>().color.a);
        Scene.Run(0.1);
        Assert.Empty(_calls);
        Scene.Run(0.2);
        Assert.Equal(0.75f, Canvas.BlackScreen.GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Single(_calls);
    }

    [Fact]
    public void TheDebugConsoleOpensOnlyWhenTheSaveAllowsIt()
    {
        DebugConsole.Instance.IsVisible = false;
        Canvas.OpenConsole();
        Assert.False(DebugConsole.Instance.IsVisible);
        // Opening the console is ignored until the save's AllowedToDebug flag is set.
        HyperCubeSaveManager.Instance.GameSaveContainer.AllowedToDebug = true;
        Canvas.OpenConsole();
        Assert.True(DebugConsole.Instance.IsVisible);
    }
}
