/*
 * Drives the eagle's rounds, its end menu and the accuracy meter only through GameScene clicks,
 * space presses and waits, then checks what the game printed. Play.Output swaps standard output or
 * error for a StringWriter during a run and restores it even if the run throws. Play.Until runs
 * frames until its condition holds or its seconds run out. The meter tests read a press's score
 * from the first printed line.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EagleTests
{
    [Fact]
    public void RoundsRepeatUntilThePumpkinIsWholeThenTheEndMenuShows()
    {
        var scene = GameScene.Load();
        int rounds = 0;
        string output = Play.Output(() =>
        {
            GameScene.Click(scene.eagle.GetComponent<Eagle>().GoToObserver);
            while (rounds < 10)
            {
                // By the meter test's rule a press scores 52 × (1 − |place|), so waiting for the
                // pointer to be within 0.3 of the centre gives over 36.4 a round; with the pumpkin
                // finishing at 100, that takes 2 or 3 rounds, the range asserted below.
                Play.Until(() => scene.endMenu.activeSelf || scene.MeterShown && Math.Abs(scene.PointerPlace) < 0.3f, 60);
                if (scene.endMenu.activeSelf) break;
                GameScene.PressSpace();
                rounds++;
                // The meter is still shown 0.9 seconds after a press and hidden by 1.1, so this
                // wait keeps the next check from pressing again on the same meter.
                GameScene.Wait(1.1f);
            }
            GameScene.Wait(1.5f);
        });

        Assert.InRange(rounds, 2, 3);
        Assert.Equal(rounds, Regex.Matches(output, @"Sounds plays uh[0-6] once").Count);
        Assert.Equal(rounds, Regex.Matches(output, "Sounds plays building once").Count);
        Assert.Contains("Music plays flying", output);
        Assert.Contains("Music plays observing", output);
        Assert.Equal(5, scene.PiecesShown);
        Assert.True(scene.endMenu.activeSelf);
        Assert.Equal("MenuView", scene.cameraFollow.target.name);
        Assert.Equal("menu", scene.music.clip.name);
        Assert.True(Vector3.Distance(scene.eagle.transform.position, scene.nest.position) < 0.1f);
    }

    [Fact]
    public void EndMenuQuitsAndOpensTheLink()
    {
        var eagle = GameScene.Load().eagle.GetComponent<Eagle>();
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        string output = Play.Output(() =>
        {
            GameScene.Click(eagle.WhoIsPrometheusClicked);
            GameScene.Click(eagle.QuitGame);
        });
        // Removed so that the handler doesn't stay on the static event and run again when later
        // tests quit.
        Application.quitting -= onQuit;

        Assert.True(quit);
        Assert.Contains("Opening https://en.wikipedia.org/wiki/Prometheus", output);
        Assert.Equal(2, Regex.Matches(output, "plays buttonClick").Count);
    }
}

public class AccuracyMeterTests
{
    static float Press() => float.Parse(Play.Output(GameScene.PressSpace).Split('\n')[0], CultureInfo.CurrentCulture);

    [Fact]
    public void ScoreIs52AtTheCentreAndNearNothingAtTheEdges()
    {
        var scene = GameScene.Load();
        scene.eagle.GetComponent<Eagle>().GotToObserver();
        Assert.True(Play.Until(() => Math.Abs(scene.PointerPlace) < 0.15f, 5));
        float centre = Press();
        Assert.Equal(52 * (1 - Math.Abs(scene.PointerPlace)), centre, 3);
        Assert.InRange(centre, 30, 52);

        Object.FindObjectOfType<AccuracyMeter>().StartMeter();
        // Beyond 0.97 from the centre the score is at most 52 × 0.03 = 1.56, inside the 0 to 5
        // expected.
        Assert.True(Play.Until(() => Math.Abs(scene.PointerPlace) > 0.97f, 5));
        float edge = Press();
        Assert.Equal(52 * (1 - Math.Abs(scene.PointerPlace)), edge, 3);
        Assert.InRange(edge, 0, 5);
    }

    [Fact]
    public void SpaceCountsOnlyWhileTheMeterRunsAndOnce()
    {
        var scene = GameScene.Load();
        GameScene.Wait(0.2f);
        Assert.Equal("", Play.Output(GameScene.PressSpace));

        Object.FindObjectOfType<AccuracyMeter>().StartMeter();
        Assert.NotEqual("", Play.Output(GameScene.PressSpace));
        Assert.Equal("", Play.Output(GameScene.PressSpace));
        GameScene.Wait(0.9f);
        Assert.True(scene.MeterShown);
        GameScene.Wait(0.2f);
        Assert.False(scene.MeterShown);
    }
}
