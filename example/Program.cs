/*
 * Drives the game from standard input. Main builds the scene, runs two frames and prints the
 * screen. Then, for each non-empty line, it echoes the line, passes it to Do, runs one frame and
 * prints again. Do turns a line into a tile or button click, a key press, real-time frames or a
 * reflective method call through Call. Call gives untyped delegate parameters callbacks built by
 * Printing. Print reads tiles, texts and active popups straight from their components.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, runs its frames and turns typed lines into taps, then prints what
/// the screen shows. Lines: a letter taps the first free tile with that letter; "ok" taps validate;
/// "escape" presses the back key; "wait N" runs frames for N seconds; "Class.Method [arguments]" calls
/// that public method on the scene's component of that class, as a button's OnClick does.
/// </summary>
public static class Program
{
    /// <summary>
    /// How many of Application.OpenedUrls Print has already listed; each Print skips that many,
    /// then stores the new count.
    /// </summary>
    static int _urlsShown;

    public static void Main()
    {
        // Saves and the local registry live in a "word-game" folder under the user's local
        // application data.
        string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "word-game");
        var scene = Scene.Build(dataPath);
        // The first frame starts the game, the second one shows its view.
        Host.Frame();
        Host.Frame();
        Print(scene);
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            try
            {
                Do(scene, line);
            }
            catch (Exception e)
            {
                // Reflection wraps a called method's exception in another one, so the inner
                // message is printed. The frame and print below still run.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Host.Frame();
            Print(scene);
        }
    }

    /// <summary>
    /// What a typed line does; the next frame shows it.
    /// </summary>
    public static void Do(Scene scene, string line)
    {
        string[] words = line.Split(' ');
        if (line.Length == 1 && char.IsLetter(line[0]))
        {
            // Case does not matter: "e" picks the first tile showing E whose paw is not set.
            char letter = char.ToUpperInvariant(line[0]);
            var tile = scene.View._letterButtons.FirstOrDefault(t => t.Letter == letter && !t.Paw);
            if (tile == null)
                Console.WriteLine("no free tile with " + letter);
            else
                tile.GetComponent<Button>().Click();
        }
        else if (line == "ok")
            scene.View._validButton.GetComponent<Button>().Click();
        else if (line == "escape")
            Host.PressKey(KeyCode.Escape);
        else if (words[0] == "wait")
            Scene.Run(double.Parse(words[1]));
        else if (words[0].Contains('.'))
            Call(words[0].Split('.')[0], words[0].Split('.')[1], words.Skip(1).ToArray());
        else
            Console.WriteLine("unknown: " + line);
    }

    static void Call(string className, string methodName, string[] typed)
    {
        // Takes the first component whose type's short name matches, then its first public method
        // of that name with at least as many parameters as typed words; when none is found this
        // throws, and Main prints the error.
        var target = Host.All.First(b => b.GetType().Name == className);
        var method = target.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length >= typed.Length);
        // Typed words are converted to parameter types ("3" to int, "true" to bool). Later
        // delegate parameters get a printing callback, and the rest their default or null, so
        // "ContinueCancelledPopup.Show" prints closed(...) once that popup closes.
        var arguments = method.GetParameters().Select((p, i) =>
            i < typed.Length ? Convert.ChangeType(typed[i], p.ParameterType)
            : typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Printing(p.ParameterType, p.Name)
            : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        method.Invoke(target, arguments);
    }

    // A callback that prints what it is called with.
    static Delegate Printing(Type delegateType, string name)
    {
        // Invoke gives the delegate's parameters. The compiled lambda boxes each argument into an
        // object array and passes it, with the parameter's name, to PrintCallback.
        var parameters = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
        var values = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
        var print = typeof(Program).GetMethod(nameof(PrintCallback), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        return Expression.Lambda(delegateType, Expression.Call(print, Expression.Constant(name), values), parameters).Compile();
    }

    static void PrintCallback(string name, object[] values)
    {
        Console.WriteLine(name + "(" + string.Join(", ", values) + ")");
    }

    static void Print(Scene scene)
    {
        var view = scene.View;
        // Tiles and word print only while the view and its bottom panel are on. A tile prints its
        // letter, its points text, * for a set paw and $ for a coin, e.g. E1*.
        if (view.gameObject.activeInHierarchy && view.BottomPanel.activeSelf)
        {
            Console.WriteLine("tiles: " + string.Join(" ", view._letterButtons.Select(t => t.Letter + t.PointsText.text + (t.Paw ? "*" : "") + (t.Coin ? "$" : ""))));
            Console.WriteLine("word: " + view._wordText.text + "  points: " + view._pointsObjectiveText.text + (view._validButton.GetComponent<Button>().interactable ? "  (ok to validate)" : ""));
        }
        Console.WriteLine("score: " + Plain(view._scoreText.text) + "  time: " + view._timerText.text + "  coins: " + HyperCubeSaveManager.Instance.GameSaveContainer.Coins);
        // Only objects active in the hierarchy are listed, so a popup under an inactive parent is
        // not.
        foreach (var shown in new[] { view.InvalidWordIndicator, view.NotEnoughPointsIndicator, view.TutoHandler.gameObject, view._countDown.gameObject,
            view._pausePopup, view.Continuepopup.gameObject, view.CancelContinuePopup.gameObject, view._scoreCardScript.gameObject,
            scene.Canvas.MessagePopup, scene.Canvas.CrossPromoPopup, scene.Canvas.RatingPopup, scene.Canvas.UpdatePopup,
            scene.Canvas.FeedbackPopup, scene.Canvas.ExitgamePopup, scene.Canvas.ReqNotificationsPopup, scene.Canvas.LoadingAnim }.Where(o => o.activeInHierarchy))
            Console.WriteLine("shown: " + shown.name + Describe(shown.transform));
        foreach (var url in Application.OpenedUrls.Skip(_urlsShown))
            Console.WriteLine("opened: " + url);
        _urlsShown = Application.OpenedUrls.Count;
        if (Application.QuitRequested)
            Console.WriteLine("the game quit");
    }

    // The texts and buttons that show under a popup.
    static string Describe(Transform transform)
    {
        // Walks active children depth first; an inactive child hides its whole subtree. Texts
        // print quoted without markup, and buttons print bracketed, with ", off" when not
        // interactable.
        string described = string.Empty;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            var text = child.GetComponent<Text>();
            var button = child.GetComponent<Button>();
            if (text != null && text.text.Length > 0)
                described += " \"" + Plain(text.text) + "\"";
            if (button != null)
                described += " [" + child.name + (button.interactable ? "" : ", off") + "]";
            described += Describe(child);
        }
        return described;
    }

    static string Plain(string text)
    {
        // Strips rich-text tags: "<b>120</b>" becomes "120".
        return Regex.Replace(text, "<[^>]*>", "");
    }
}
