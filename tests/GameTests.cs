using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Drives the example's scenes through the stand-in as the example does: typed lines, pointer events, frames.
public abstract class GameTest
{
    /// <summary>
    /// The name carries the process id, so two test processes never share one preference file.
    /// </summary>
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), $"gameos-tests-{Environment.ProcessId}.txt");

    protected GameTest(string scene)
    {
        // The variable is set before the first Restart so that PlayerPrefs reads this path, and
        // deleting the file means a new test sees no keys such as HasSaveGame.
        Environment.SetEnvironmentVariable("GAMEOS_PREFS", Prefs);
        File.Delete(Prefs);
        Restart(scene);
    }

    // As a new start of the game: nothing kept but the saved preferences.
    protected static void Restart(string scene)
    {
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Player.Frame();
        Player.Frame();
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Each line must give null from Player.Run; any other value fails the test at that
            // line and shows the value.
            Assert.Null(Player.Run(line));
        }
    }

    /// <summary>
    /// When several shown objects share a name, the last in Player.Shown's order wins; null when
    /// none is shown, which is how the tests check that a panel is hidden.
    /// </summary>
    protected static GameObject Shown(string name) => Player.Shown().LastOrDefault(go => go.name == name);
    /// <summary>
    /// Throws when nothing by that name is shown or it has no TMP_Text, and the text is compared
    /// after Player.Plain.
    /// </summary>
    protected static string Text(string name) => Player.Plain(Shown(name).GetComponent<TMP_Text>().text);
    /// <summary>
    /// Unlike Text, this keeps the raw text, so rich-text tags such as the rain's color tags are
    /// still there.
    /// </summary>
    protected static List<string> Texts(string name) => Player.Shown().Where(go => go.name == name).Select(go => go.GetComponent<TMP_Text>().text).ToList();

    // The entry shown with the selection's brackets.
    protected static string Selected() => Player.Shown()
        .FirstOrDefault(go => go.GetComponent<TMP_Text>() is TMP_Text t && Player.Plain(t.text).StartsWith("[ "))?.name;
}

public class MainMenuTests : GameTest
{
    public MainMenuTests() : base("MainMenu") { }

    [Fact]
    public void KeysMoveSkipDisabledWrapOpenSettingsAndStartTheGame()
    {
        Assert.Equal("New Game", Selected());
        // Continue is greyed out because the constructor deleted the preference file, so no save
        // exists.
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f), Shown("Continue").GetComponent<TMP_Text>().color);
        // Down from New Game lands on Settings, so the greyed Continue entry is passed over.
        Run("DownArrow");
        Assert.Equal("Settings", Selected());
        Run("W");
        Assert.Equal("New Game", Selected());
        // S moves as DownArrow does and Space activates, so Settings opens and MainPanel is
        // hidden.
        Run("S", "Space");
        Assert.Null(Shown("MainPanel"));
        Assert.Equal("  BACK  ", Text("Back"));
        Run("S", "S");
        Assert.Equal("Back", Selected());
        Run("Return");
        Assert.NotNull(Shown("MainPanel"));
        Run("S");
        Assert.Equal("New Game", Selected());
        Run("KeypadEnter");
        // New Game goes through LoadingScreen first, and Boot is active after 0.2 seconds of
        // waiting.
        Assert.Equal("LoadingScreen", Host.SceneName);
        Run("wait 0.2");
        Assert.Equal("Boot", Host.SceneName);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Run("UpArrow", "UpArrow", "Return");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PointerHoverSelectsAndClickActivates()
    {
        Run("hover Quit");
        Assert.Equal("Quit", Selected());
        // Hovering the disabled Continue leaves the selection on Quit.
        Run("hover Continue");
        Assert.Equal("Quit", Selected());
        Run("click Settings");
        Assert.Null(Shown("MainPanel"));
        Run("click Back");
        Assert.NotNull(Shown("MainPanel"));
    }

    [Fact]
    public void RainFillsTheWidthFallsMutatesAndComesBack()
    {
        List<RectTransform> columns = Player.Shown().Where(go => go.name == "RainColumn(Clone)").Select(go => (RectTransform)go.transform).ToList();
        Assert.Equal(22, columns.Count);
        // The 22 columns reach across the width: the last one's x lies within 37.4 of
        // Scenes.Width.
        Assert.InRange(columns.Last().anchoredPosition.x, Scenes.Width - 37.4f, Scenes.Width);
        float[] before = columns.Select(c => c.anchoredPosition.y).ToArray();
        List<string> chars = Texts("RainColumn(Clone)");
        // The bottom character leads the fall, so it is the white one.
        Assert.All(chars, t => Assert.StartsWith("<color=#FFFFFF>", t.Split('\n').Last()));
        // The first column is pushed far below the screen, so after one frame it should be back at
        // Scenes.Height; it is left out of the fall measurements by the Skip(1).
        columns[0].anchoredPosition = new Vector2(0f, -5000f);
        Run("");
        // Each column's fall over one frame is before minus after, because y goes down as a column
        // falls.
        float[] fallen = columns.Select((c, i) => before[i] - c.anchoredPosition.y).Skip(1).ToArray();
        // The bounds are 170/60 ≈ 2.83 and 380/60 ≈ 6.33 per frame, with 0.01 slack for float
        // rounding.
        Assert.All(fallen, d => Assert.InRange(d, 170f / 60f - 0.01f, 380f / 60f + 0.01f));
        // Falls that differ show the columns do not all move at one speed.
        Assert.True(fallen.Distinct().Count() > 1);
        Assert.NotEqual(chars, Texts("RainColumn(Clone)"));
        Assert.Equal(Scenes.Height, columns[0].anchoredPosition.y);
    }
}

public class BootTests : GameTest
{
    public BootTests() : base("Boot") { }

    [Fact]
    public void TypesTheLogScrollsAndLogsIn()
    {
        Run("wait 40");
        Assert.StartsWith("BIOS v2.91", Text("Terminal"));
        Assert.EndsWith("Architecture: x86_64\n\nlogin: ", Text("Terminal"));
        var text = (RectTransform)Shown("Terminal").transform;
        // The terminal text is scrolled so that its bottom meets the bottom of the screen:
        // anchoredPosition.y is the text height minus Scenes.Height, within one unit.
        Assert.InRange(text.anchoredPosition.y, text.rect.height - Scenes.Height - 1f, text.rect.height - Scenes.Height + 1f);
        // The "\\b" in the typed line is a backspace, so a, b, backspace, c leaves two characters
        // and two stars; the trailing L is the start of the reply being typed out.
        Run("type player", "wait 1", "type ab\\bc");
        Assert.EndsWith("login: player\nPassword: **\nL", Text("Terminal"));
        Run("wait 0.5");
        Assert.EndsWith("Password: **\nLogin OK!\n", Text("Terminal"));
        Run("wait 1");
        Assert.Equal("Desktop", Host.SceneName);
    }
}

public class DesktopTests : GameTest
{
    public DesktopTests() : base("Desktop") { }

    private static List<RectTransform> Windows()
    {
        // The children of WindowLayer in sibling order, so the last one is drawn on top.
        Transform layer = Shown("WindowLayer").transform;
        return Enumerable.Range(0, layer.childCount).Select(i => (RectTransform)layer.GetChild(i)).ToList();
    }

    [Fact]
    public void IconsOpenTerminalAndPlaceholderWindowsInCascade()
    {
        // The desktop shows ten icon labels; menus opened later add more Label objects, hence the
        // Skip(10) in the wallpaper test.
        Assert.Equal(10, Texts("Label").Count);
        Assert.Equal("Chat", Texts("Label")[1]);
        Assert.Equal("OC", Texts("Monogram")[2]);
        Assert.Equal((Color)new Color32(124, 92, 252, 255), Player.Shown().Where(go => go.name == "Tile").ElementAt(1).GetComponent<Image>().color);
        Run("click Terminal");
        // One click only selects an icon; no window opens without a double click.
        Assert.Empty(Windows());
        Run("doubleclick Terminal", "doubleclick Chat");
        Assert.Equal(new[] { "Terminal", "Chat" }, Texts("Title"));
        Assert.Equal("Chat\n\nComing soon.", Text("Body"));
        Assert.Equal((Color)new Color32(124, 92, 252, 255), Shown("Accent").GetComponent<Image>().color);
        // The second window is offset 28 right and 28 down from the first at (-260, -60); the drag
        // test confirms that start, since -260 + 50 = -210 and -60 + 20 = -40.
        Assert.Equal(new Vector2(-232f, -88f), Windows()[1].anchoredPosition);
        Assert.NotNull(Windows()[0].GetComponent<TerminalController>());
    }

    [Fact]
    public void WindowsDragRaiseAndClose()
    {
        Run("doubleclick Terminal", "doubleclick Chat");
        RectTransform terminal = Windows()[0];
        Run("drag Terminal 50 20");
        Assert.Equal(new Vector2(-210f, -40f), terminal.anchoredPosition);
        // Dragging also raises the terminal to the last sibling, on top of Chat.
        Assert.Same(terminal, Windows()[1]);
        Run("click x");
        // Only Chat is left, so the x that was clicked closed the raised terminal.
        Assert.Equal(new[] { "Chat" }, Texts("Title"));
        Assert.True(terminal.gameObject == null);
    }

    [Fact]
    public void WallpaperMenuStaysOnScreenAppliesSavesAndCloses()
    {
        Run("rightclick Background 790 10");
        // The bullet marks the current wallpaper, Midnight before any choice.
        Assert.Equal(new[] { "• Midnight", "   Aurora", "   Circuit" }, Texts("Label").Skip(10));
        // The second right-click shows an offset of (-400, -300) from the click, so (790, 10)
        // would give (390, -290); the menu is pulled back to (240, -210) so it stays on screen.
        Assert.Equal(new Vector2(240f, -210f), ((RectTransform)Shown("MenuPanel").transform).anchoredPosition);
        Run("click Aurora");
        Assert.Null(Shown("ContextMenu"));
        Assert.Equal("Aurora", Shown("Background").GetComponent<Image>().sprite.name);
        Run("rightclick Background 100 500");
        Assert.Equal(new Vector2(-300f, 200f), ((RectTransform)Shown("MenuPanel").transform).anchoredPosition);
        Assert.Equal(new[] { "   Midnight", "• Aurora", "   Circuit" }, Texts("Label").Skip(10));
        Run("click Blocker");
        Assert.Null(Shown("ContextMenu"));
        // The wallpaper chosen before the restart comes back, so it was saved through the
        // preferences.
        Restart("Desktop");
        Assert.Equal("Aurora", Shown("Background").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TerminalEchoesAnswersClearsAndExits()
    {
        // The line of spaces adds nothing to the output, which ends after the answer to pwd.
        Run("doubleclick Terminal", "type pwd", "type   ");
        Assert.Equal("GameOS Terminal - type 'help' to see available commands.\nplayer@gameos:~$ pwd\n/home/player\n", Text("Output"));
        Run("type cd /etc");
        // The prompt shows the current directory, with the home directory as ~.
        Assert.Equal("player@gameos:/etc$ ", Text("Prompt"));
        Run("type clear");
        Assert.Equal("", Text("Output"));
        Run("type exit");
        Assert.Empty(Windows());
    }

    [Fact]
    public void UpAndDownRecallHistory()
    {
        // Up walks back from the newest line, Down walks forward again, and going past the newest
        // gives an empty input.
        Run("doubleclick Terminal", "type a", "type b", "type c", "UpArrow");
        Assert.Equal("c", Shown("Input").GetComponent<TMP_InputField>().text);
        Run("UpArrow");
        Assert.Equal("b", Shown("Input").GetComponent<TMP_InputField>().text);
        Run("DownArrow");
        Assert.Equal("c", Shown("Input").GetComponent<TMP_InputField>().text);
        Run("DownArrow");
        Assert.Equal("", Shown("Input").GetComponent<TMP_InputField>().text);
    }

    [Fact]
    public void TerminalsShareOneFilesystemAndExitClosesOnlyItsOwn()
    {
        // Two terminals are opened, a directory is made in the second and exit closes that one
        // only.
        Run("doubleclick >_", "doubleclick >_", "type mkdir shared", "type exit");
        Assert.Single(Windows());
        // The remaining terminal lists the directory made in the other, so both see one
        // filesystem.
        Run("click Input", "type ls");
        Assert.EndsWith("player@gameos:~$ ls\nshared/  notes.txt  readme.txt  targets.txt\n", Text("Output"));
    }

    [Fact]
    public void PauseStopsTimeNavigatesItsPanelSavesAndQuits()
    {
        var pause = Shown("PauseMenu").GetComponent<PauseMenu>();
        Assert.Null(Shown("PausePanel"));
        Run("Escape");
        // Escape opens the pause panel and stops time by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Save", Selected());
        // W from Save, the first entry, wraps to the last one.
        Run("W");
        Assert.Equal("Quit to desktop", Selected());
        // S returns to Save, and activating it writes HasSaveGame.
        Run("S", "Return");
        Assert.True(PlayerPrefs.HasKey("HasSaveGame"));
        // Two steps down from Save reach the options entry, whose panel replaces PauseOptions with
        // Back selected.
        Run("S", "S", "Return");
        Assert.Null(Shown("PauseOptions"));
        Assert.Equal("Back", Selected());
        // In that panel Back stays selected, whether moved by S or set by SetSelectedIndex(0).
        Run("S");
        Assert.Equal("Back", Selected());
        pause.SetSelectedIndex(0);
        Assert.Equal("Back", Selected());
        Run("Return");
        // With five entries, index 5 wraps to 0, which is Save, and index 3 is Quit to menu.
        pause.SetSelectedIndex(5);
        Assert.Equal("Save", Selected());
        pause.SetSelectedIndex(3);
        Assert.Equal("Quit to menu", Selected());
        Run("Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Shown("PausePanel"));
        // Up from Save gives Quit to desktop and a second Up gives Quit to menu.
        Run("Escape", "UpArrow", "UpArrow", "Return");
        Assert.Equal("MainMenu", Host.SceneName);
        // Leaving through the menu puts timeScale back to 1, and Continue turns white now that a
        // save exists.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Color.white, Shown("Continue").GetComponent<TMP_Text>().color);
        // S from New Game now stops on the enabled Continue, which loads Boot.
        Run("S", "Return", "wait 0.2");
        Assert.Equal("Boot", Host.SceneName);
        Restart("Desktop");
        // After a new launch, one Up from Save picks Quit to desktop, which asks the host to quit.
        Run("Escape", "UpArrow", "Return");
        Assert.True(Host.QuitRequested);
    }
}

public class SceneLoaderTests : GameTest
{
    public SceneLoaderTests() : base("MainMenu") { }

    [Fact]
    public void LoadsThroughTheLoadingScreenAfterProgressReachesOne()
    {
        SceneLoader loader = SceneLoader.Instance;
        var seen = new List<(float, string)>();
        bool complete = false;
        // Each progress value is recorded with the scene active at that moment, and completion
        // counts only if Desktop is active when it fires.
        loader.OnProgressChanged += progress => seen.Add((progress, Host.SceneName));
        loader.OnLoadComplete += () => complete = Host.SceneName == "Desktop";
        loader.LoadScene("Desktop");
        Run("");
        Assert.Equal("LoadingScreen", Host.SceneName);
        Run("wait 0.2");
        Assert.True(complete);
        // The last progress, 1, arrives while LoadingScreen is still active, before the switch to
        // Desktop.
        Assert.Equal((1f, "LoadingScreen"), seen.Last());
        // Progress values never go down.
        Assert.Equal(seen.Select(s => s.Item1).OrderBy(p => p), seen.Select(s => s.Item1));
        Assert.Same(loader, SceneLoader.Instance);
        loader.LoadScene("MainMenu");
        Run("wait 0.2");
        Assert.Same(loader, SceneLoader.Instance);
        // The loader stays one instance across loads, and exactly one root holds a SceneLoader
        // after MainMenu loads again.
        Assert.Single(Host.Roots, root => root.GetComponent<SceneLoader>() != null);
    }
}
