using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide engine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A host on the shipped data with PlayerPrefs of its own, so each test starts as a new install.
/// </summary>
public static class TestGame
{
    public static Host NewHost(string scene = "game")
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        EngineHost.LogToConsole = false;
        Host host = new Host(null, prefs);
        host.LoadScene(scene);
        return host;
    }

    // Runs the commands and returns what the last one printed.
    public static string Run(Host host, params string[] commands)
    {
        string printed = "";
        foreach (string command in commands)
            printed = host.Execute(command);
        return printed;
    }
}

public class StartTests
{
    [Fact]
    public void FirstStartGoesToTheTutorialAndTheNextStartToTheMainMenu()
    {
        Host host = TestGame.NewHost();
        Assert.Contains("screen: start", host.Execute("screen"));
        Assert.Contains("screen: Tutorial", TestGame.Run(host, "click TapToStart", "wait 1", "screen"));

        host.LoadScene("game");
        Assert.Contains("screen: mainmenu", TestGame.Run(host, "click TapToStart", "wait 1", "screen"));
    }
}

public class ScreenChangeTests
{
    // A screen that moves on as it shows, as the multiplayer login does when it is already online.
    class MovesOnAsItShows : IScreen
    {
        public override void Show()
        {
            base.Show();
            Game.SetNextScreen(ScreenID.credits);
        }
    }

    [Fact]
    public void AScreenThatMovesOnAsItShowsStillFadesToTheNext()
    {
        Host host = TestGame.NewHost();
        MovesOnAsItShows screen = new GameObject("MovesOn").AddComponent<MovesOnAsItShows>();
        screen.id = ScreenID.undef;
        screen.overlay = Game.actScreen.overlay;
        Game.instance.screens.Insert(0, screen);

        Game.SetNextScreen(ScreenID.undef);
        Assert.Contains("screen: credits\n", TestGame.Run(host, "wait 2", "screen"));
    }
}
