/*
 * Checks the game's building blocks outside the canvas: the word dictionary and its letter deals,
 * tamper-checked values, offers read from JSON, localization, the local command server, BZip2
 * round trips, and three UI components that draw or size themselves. Each test builds what it
 * needs itself. Components are added to bare GameObjects and given a Host.Frame so their per-frame
 * work runs.
 */
using System.IO;
using System.Linq;
using System.Text;
using Alphanalyze;
using ICSharpCode.SharpZipLib.BZip2;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// Loads a new dictionary from the dictionary-en resource for each caller, so tests share no
    /// dictionary state.
    /// </summary>
    static LexIndex Dictionary()
    {
        var dictionary = new LexIndex();
        dictionary.LoadResource("dictionary-en");
        return dictionary;
    }

    [Fact]
    public void TheDictionaryKnowsItsWordsAndScoresRareLettersHigher()
    {
        var dictionary = Dictionary();
        Assert.True(dictionary.IsAWord("house"));
        Assert.False(dictionary.IsAWord("HOUS"));
        Assert.Equal(1, dictionary.LetterScore('E'));
        // Z must score strictly more than T and at most 10. The random letter must be an uppercase
        // A to Z.
        Assert.InRange(dictionary.LetterScore('Z'), dictionary.LetterScore('T') + 1, 10);
        Assert.Contains(dictionary.RandomLetter(), "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    [Fact]
    public void CombinedLettersHoldAWholeWord()
    {
        var dictionary = Dictionary();
        // Only words of three letters or more count as candidates, matching the lower bound on the
        // deal's length.
        var words = File.ReadAllLines(Path.Combine(Resources.Folder, "dictionary-en.txt")).Where(w => w.Length >= 3).ToList();
        for (int deal = 0; deal < 20; deal++)
        {
            string letters = dictionary.CombineWordsIntoLetters(10, 4, 3, 10, 0);
            Assert.InRange(letters.Length, 3, 10);
            // A word fits when, for each distinct letter, the deal holds at least as many copies
            // as the word uses. Each of the 20 deals must fit some word.
            Assert.Contains(words, w => w.GroupBy(c => c).All(g => letters.Count(c => c == g.Key) >= g.Count()));
        }
    }

    [Fact]
    public void ASecureValueReadsAsItsValueAndThrowsOnceTampered()
    {
        SecureValue<long> score = 41L;
        score = score + 1;
        Assert.Equal("42", score.ToString());
        // Changes the private _value without going through the type, and the read that follows
        // must detect this and throw.
        typeof(SecureValue<long>).GetField("_value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(score, 999L);
        Assert.Throws<SecureValueException>(() => (long)score);
    }

    [Fact]
    public void AnOfferReadFromJsonKeepsTheDefaultsOfAbsentKeys()
    {
        // Only id, amount, dollarValue and iOSSKU are given, and absent keys keep their defaults,
        // such as an empty Content and consumable true. With just the iOS SKU the offer is not an
        // in-app; it becomes one once AndroidSKU is set as well.
        var offer = JsonConvert.DeserializeObject<HCBaseOffer>("{\"id\":\"coins\",\"amount\":50,\"dollarValue\":0.99,\"iOSSKU\":\"a\"}");
        Assert.Equal("coins", offer.Id.Value);
        Assert.Equal(50L, offer.Amount.Value);
        Assert.Equal("", offer.Content.Value);
        Assert.True(offer.IsConsumable);
        Assert.False(offer.IsAnInApp);
        offer.AndroidSKU = "b";
        Assert.True(offer.IsAnInApp);
        Assert.Equal("$0.99", offer.FormattedPrice);
    }

    [Fact]
    public void TextsAreLocalizedAndUnknownKeysStayAsTheyAre()
    {
        Assert.Equal("OK", LocalizationManager.Instance.Localize("ok_button"));
        Assert.Equal("5s", LocalizationManager.Instance.Localize("5s"));
        var label = new GameObject("Label", typeof(RectTransform)).AddComponent<LocalizedTextField>();
        label.LocalizedText = "ok_button";
        Assert.Equal("OK", label.text);
    }

    [Fact]
    public void TheServerAnswersUnknownCommandsWithAnError()
    {
        // A fresh persistent data path means the server has no earlier save. An unknown command
        // yields null, while init returns a game save.
        Application.persistentDataPath = Play.NewFolder();
        Assert.Null(GameCommand.Send<object>("unknown"));
        Assert.NotNull(GameCommand.Send<BackendInitializationResponseData>("init").response.GameSave);
    }

    [Fact]
    public void BZip2GivesBackWhatItCompressed()
    {
        byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("a word game ", 100)));
        var compressed = new MemoryStream();
        // isStreamOwner is false, so the output stream stays open. Reading Length on a closed
        // MemoryStream in the check below would throw.
        BZip2.Compress(new MemoryStream(data), compressed, false, 9);
        var restored = new MemoryStream();
        BZip2.Decompress(new MemoryStream(compressed.ToArray()), restored, false);
        Assert.True(compressed.Length < data.Length);
        Assert.Equal(data, restored.ToArray());
    }

    [Fact]
    public void ThePieGaugeDrawsAFanForItsValue()
    {
        var gauge = new GameObject("Gauge", typeof(RectTransform)).AddComponent<PieGauge>();
        gauge.Value = 0.25f;
        Host.Frame();
        var mesh = gauge.GetComponent<CanvasRenderer>().mesh;
        // A value of 0.25 gives a centre vertex plus five rim vertices. They are drawn as four
        // triangles that all share vertex 0, and the last rim vertex lies at x = -100.
        Assert.Equal(6, mesh.vertices.Length);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5 }, mesh.triangles);
        Assert.Equal(-100f, mesh.vertices[5].x, 3);
        Assert.Equal(512, gauge.GetComponent<CanvasRenderer>().texture.width);
        // mesh was read before Clear, so the empty triangle list shows Clear empties that same
        // mesh.
        gauge.Clear();
        Assert.Empty(mesh.triangles);

        // Deactivated in the frame it is made, before Start: it clears, then draws once active again.
        var hidden = new GameObject("Hidden", typeof(RectTransform)).AddComponent<PieGauge>();
        hidden.gameObject.SetActive(false);
        hidden.gameObject.SetActive(true);
        Host.Frame();
        // 16 triangles of three indices each.
        Assert.Equal(3 * 16, hidden.GetComponent<CanvasRenderer>().mesh.triangles.Length);
    }

    [Fact]
    public void TheProgressBarIsItsValueOfTheFullWidth()
    {
        var bar = new GameObject("Bar", typeof(RectTransform)).AddComponent<ProgressBar>();
        bar.Value = 0.5f;
        // A value of 0.5 gives a width of 50, which is half of a full width of 100 here.
        Assert.Equal(50f, ((RectTransform)bar.transform).rect.width);
    }

    [Fact]
    public void RenderingHintAddsTheOrderToTheShaderQueueDownToDirectChildren()
    {
        var parent = new GameObject("Parent");
        var child = new GameObject("Child");
        var grandChild = new GameObject("GrandChild");
        child.transform.SetParent(parent.transform, false);
        grandChild.transform.SetParent(child.transform, false);
        foreach (var o in new[] { parent, child, grandChild })
            o.AddComponent<Renderer>().material = new Material();
        parent.AddComponent<RenderingHint>().renderingOrder = 5;
        Host.Frame();
        // The order 5 is added to the shader queue for the parent and its direct child, giving
        // 2005. The grandchild keeps -1.
        Assert.Equal(new[] { 2005, 2005, -1 }, new[] { parent, child, grandChild }.Select(o => o.GetComponent<Renderer>().material.renderQueue));
    }
}
