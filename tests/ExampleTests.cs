/*
 * Runs the console program end to end. It points XDG_DATA_HOME at a fresh folder with no tutorial
 * flag and scripts the input through a replaced stdin. It then checks the printed screen for the
 * clock, 14 tiles, the missing-letter message, the word and a popup.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void TheStartShowsTheDealAndSaysWhenATypedLetterIsNotOnTheBoard()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Play.NewFolder(tutorialPlayed: false));
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("wait 0.2\n" + string.Join("\n", "abcdefghijklmnopqrstuvwxyz".ToCharArray()) + "\nHyperCubeCanvas.ShowMessagePopup ok_button\n"));
        Program.Main();
        string screen = output.ToString();
        Assert.Contains("time: 1:00", screen);
        Assert.Matches("tiles: ([A-Z][0-9]+[*$]* ){14}", screen);
        Assert.Contains("no free tile with ", screen);
        Assert.Contains("word: M", screen);
        Assert.Contains("shown: MessagePopup \"OK\"", screen);
    }
}
