/*
 * Plays whole rounds through Play. A test starts a scene, often with a changed GameConfig, puts
 * known letters on the tiles with Deal, types letters and commands, and advances time with
 * Scene.Run. It then reads the view's texts, gauges and buttons and the save. Together the tests
 * cover scoring against the objective, editing the word, delayed warnings, running out of time and
 * paying to continue, ending and restarting, pausing, and the first-play tutorial.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class GameTests
{
    /// <summary>
    /// Fetched on each use, so after a restart it reads the save of whichever manager instance is
    /// current.
    /// </summary>
    static HyperCubeGameSaveContainer Save => HyperCubeSaveManager.Instance.GameSaveContainer;

    [Fact]
    public void AWordWorthTheObjectiveScoresAndDealsTheNextRound()
    {
        var scene = Start(config: c => c.ObjectiveProgression = "5x1,8x1");
        var view = scene.View;
        Assert.Equal("1:00", view._timerText.text);
        Assert.Equal("0/5", view._pointsObjectiveText.text);
        Deal(view, "HOUSE");
        // The expected score is the sum of the five letters' points, taken from the same method
        // the view uses.
        int points = "HOUSE".Sum(c => view.GetPointsForChar(c));

        Type(scene, "h", "o", "u", "s");
        // HOUS is not a word, so the valid button stays off until the last letter is typed.
        Assert.False(Interactable(view._validButton));
        Type(scene, "e");
        Assert.Equal("HOUSE", view._wordText.text);
        Assert.Equal(points + "/5", view._pointsObjectiveText.text);
        Assert.Equal(1f, view._pointsGauge.Value);
        Assert.True(Interactable(view._validButton));

        // Submitting scores the word and collects the one coin Deal put on the first tile. It also
        // adds five seconds to the clock, moves to the 8-point objective and clears every tile's
        // Paw mark.
        Type(scene, "ok", "wait 0");
        Assert.Equal(points, (long)scene.GameManager.CurrentGameScore);
        Assert.Equal(1, Save.Coins);
        Assert.Equal("1:05", view._timerText.text);
        Assert.Equal("0/8", view._pointsObjectiveText.text);
        Assert.Equal("Next words: 8 points!", view.MessageText.text);
        Assert.All(view._letterButtons, t => Assert.False(t.Paw));
    }

    [Fact]
    public void EraseTakesBackTheLastLetterAndClearTheWholeWord()
    {
        var scene = Start();
        Deal(scene.View, "CAT");
        // Erase removes only the last letter and frees its tile again, clearing its Paw mark and
        // making it clickable.
        Type(scene, "c", "a", "t", "GameViewScript.EraseLetter");
        Assert.Equal("CA", scene.View._wordText.text);
        Assert.False(scene.View._letterButtons[2].Paw);
        Assert.True(Interactable(scene.View._letterButtons[2].gameObject));

        Type(scene, "GameViewScript.ClearWord");
        Assert.Equal("", scene.View._wordText.text);
        Assert.All(scene.View._letterButtons, t => Assert.False(t.Paw));
    }

    [Fact]
    public void WarningsShowOneAndAHalfSecondsAfterTheWordChanges()
    {
        // An objective of 50 is out of reach for HOUSE, so the complete word gets the
        // not-enough-points warning.
        var scene = Start(config: c => c.ObjectiveProgression = "50x1");
        var view = scene.View;
        Deal(view, "HOUSE");
        Type(scene, "h", "o");
        Assert.False(view.InvalidWordIndicator.activeSelf);
        // No warning shows right after typing; it appears once the 1.6 s run has passed.
        Scene.Run(1.6);
        Assert.True(view.InvalidWordIndicator.activeSelf);

        // Typing again hides the warning that was shown, and the next warning waits for the delay
        // again. A real word gets the points warning instead of the invalid-word one.
        Type(scene, "u", "s", "e");
        Assert.False(view.InvalidWordIndicator.activeSelf || view.NotEnoughPointsIndicator.activeSelf);
        Scene.Run(1.6);
        Assert.True(view.NotEnoughPointsIndicator.activeSelf);
        Assert.False(view.InvalidWordIndicator.activeSelf);
    }

    [Fact]
    public void WhenTheClockRunsOutPayingContinuesAfterTheCountDown()
    {
        var scene = Start(config: c => c.InitialGameTime = 1);
        var popup = scene.View.Continuepopup;
        scene.GameManager.AddCurrency(4);
        Scene.Run(1.2);
        Assert.True(Shown(popup));
        // Four coins are not enough to pay. After the fifth coin, the popup has to be initialised
        // again before its pay button turns on.
        Assert.False(popup.PayButton.interactable);

        scene.GameManager.AddCurrency(1);
        popup.Init(true, false);
        Assert.True(popup.PayButton.interactable);
        Type(scene, "ContinuePopup.OnPayClicked");
        Assert.False(Shown(popup));
        // Paying spends all five coins, and no further continue is available in this game.
        Assert.Equal(0, Save.Coins);
        Assert.False(scene.GameManager.IsContinueAvailable);
        Assert.Equal("3", scene.View._countDown.text);

        // The clock restarts at 0:20 only after the three-second count-down, then ticks down once
        // per second.
        Scene.Run(3.1);
        Assert.False(Shown(scene.View._countDown));
        Assert.Equal("0:20", scene.View._timerText.text);
        Scene.Run(1);
        Assert.Equal("0:19", scene.View._timerText.text);
    }

    [Fact]
    public void NoThanksEndsTheGameAndTheBestScoreSurvivesARestart()
    {
        string folder = NewFolder();
        // WordBonusTime 0 stops the word from adding time, so the one-second clock still runs out.
        var scene = Start(folder, c => { c.InitialGameTime = 1; c.WordBonusTime = 0; });
        Deal(scene.View, "HOUSE");
        Type(scene, "h", "o", "u", "s", "e", "ok");
        long score = scene.GameManager.CurrentGameScore;
        Scene.Run(1.2);
        Type(scene, "ContinuePopup.OnNoThanksClicked");
        Assert.True(Shown(scene.View.CancelContinuePopup));
        // Closing the cancelled popup ends the game. With no earlier score, this one shows as both
        // the score and the best, marked as new.
        Type(scene, "ContinueCancelledPopup.Close", "wait 0");
        var card = scene.View._scoreCardScript;
        Assert.True(Shown(card));
        Assert.Equal(score.ToString(), card.ScoreText.text);
        Assert.Equal(score.ToString(), card.BestScoreText.text);
        Assert.True(card.NewHighScoreMark.activeSelf);

        // Restarting in the same folder shows that the best score, the completed game and the last
        // played version were all saved.
        scene = Start(folder);
        Assert.Equal(score, scene.GameManager.GetHighScore(false));
        Assert.Equal(1, Save.CompletedGames);
        Assert.Equal("1.0", LocalRegistryManager.GetLocalRegistry().LastPlayedVersion);
    }

    [Fact]
    public void EscapePausesResumeCountsDownAndExitFromPauseCountsNoGame()
    {
        var scene = Start();
        var view = scene.View;
        Type(scene, "escape");
        Assert.True(view._pausePopup.activeSelf);
        // While the game is paused, the clock stands still at 1:00.
        Scene.Run(1.1);
        Assert.Equal("1:00", view._timerText.text);

        Type(scene, "GameViewScript.AnimTransitionToResume true");
        Assert.False(view._pausePopup.activeSelf);
        Scene.Run(3.1);
        Assert.True(Interactable(view._letterButtons[0].gameObject));
        Scene.Run(1);
        Assert.Equal("0:59", view._timerText.text);

        // Ending the game from the pause shows the score card but adds nothing to the completed
        // games.
        Type(scene, "escape", "GameViewScript.PrepareEndGame false true", "wait 0");
        Assert.True(Shown(view._scoreCardScript));
        Assert.Equal(0, Save.CompletedGames);

        Type(scene, "ScoreCardScript.OnReplayClicked");
        Assert.False(Shown(view._scoreCardScript));
        Assert.True(view.BottomPanel.activeSelf);
        Assert.Equal("1:00", view._timerText.text);
    }

    [Fact]
    public void TheFirstPlayIsATutorialWithTheClockStopped()
    {
        var scene = Start(NewFolder(tutorialPlayed: false));
        var view = scene.View;
        string word = LocalizationManager.Instance.Localize("cat_tutorial_word");
        // The tutorial word is laid out on tiles 1, 3, 7, 11 and 13. Only the first of these glows
        // and can be clicked.
        Assert.Equal(word, new string(new[] { 1, 3, 7, 11, 13 }.Select(i => view._letterButtons[i].Letter).ToArray()));
        Assert.True(view._letterButtons[1].Glowed);
        Assert.Single(view._letterButtons, t => Interactable(t.gameObject));

        Type(scene, word[0].ToString());
        // Each correct letter moves the glow to the next tile of the word, while the clock stays
        // at 1:00.
        Assert.True(view._letterButtons[3].Glowed);
        Assert.True(Interactable(view._letterButtons[3].gameObject));
        Scene.Run(1.1);
        Assert.Equal("1:00", view._timerText.text);

        Type(scene, word.Substring(1).Select(c => c.ToString()).ToArray());
        // Finishing the word marks the tutorial as played and shows step two. Typing ok closes it,
        // the clock starts, and it reads 1:04 a second later.
        Assert.True(Save.TutorialPlayed);
        Assert.True(view.TutoHandler.StepTwoText.gameObject.activeSelf);
        Type(scene, "ok");
        Assert.False(Shown(view.TutoHandler));
        Scene.Run(1.1);
        Assert.Equal("1:04", view._timerText.text);
    }
}
