/*
 * Holds the helpers the test classes share. Every scene gets a temporary folder, startup runs a
 * fixed number of frames, and each typed line goes through Program.Do followed by a frame. The
 * assembly attribute turns off parallel runs, because the tests share singletons, the registry,
 * the console and environment variables.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene in a data folder of its own and plays it as a user types.
/// </summary>
static class Play
{
    public static string NewFolder(bool tutorialPlayed = true)
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The saved tutorialPlayed flag skips the tutorial; pass false to get a first play.
        if (tutorialPlayed)
            File.WriteAllText(Path.Combine(folder, "server-save.json"), "{\"tutorialPlayed\":true}");
        return folder;
    }

    public static Scene Start(string folder = null, Action<GameConfig> config = null)
    {
        var scene = Scene.Build(folder ?? NewFolder());
        Host.Frame();
        Host.Frame();
        // The config is changed after the startup frames, and the game view is then reopened with
        // it.
        if (config != null)
        {
            config(LocalRegistryManager.GetLocalRegistry().Config);
            scene.GameManager.OpenGameView();
        }
        Host.Frame();
        return scene;
    }

    public static void Type(Scene scene, params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Do(scene, line);
            // Running a frame after every line lets each command take effect before the next one
            // runs.
            Host.Frame();
        }
    }

    /// <summary>Puts a word on the first tiles, with no coin but on the first.</summary>
    public static void Deal(GameViewScript view, string word)
    {
        for (int i = 0; i < 15; i++)
        {
            // Every tile's coin is reset, but tiles beyond the word keep the letters and points
            // they were dealt.
            view._letterButtons[i].Coin = i == 0;
            if (i < word.Length)
            {
                view._letterButtons[i].Letter = word[i];
                view._letterButtons[i].Points = view.GetPointsForChar(word[i]);
            }
        }
    }

    public static bool Shown(Component component) => component.gameObject.activeInHierarchy;

    public static bool Interactable(GameObject button) => button.GetComponent<Button>().interactable;
}
