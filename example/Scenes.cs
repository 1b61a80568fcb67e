/*
 * Builds each scene as a tree of objects under a Canvas root, registered with Host by name and run
 * when that scene loads. Host runs a builder with Awake held back, so every component is added and
 * every field filled by Set before any of them awakes. Later siblings are drawn over earlier ones,
 * so the order of creation decides what lies on top. Prefabs are built under an inactive holder,
 * which keeps their scripts from running and keeps Player from showing or finding them.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes in code, as Unity would load them from its scene files: the objects, the
/// scripts and their serialized fields, set as the Inspector sets them. Prefabs lie under an inactive
/// holder, and art is blank.
/// </summary>
public static class Scenes
{
    public const float Width = 800f, Height = 600f;

    public static void Register()
    {
        // These names are what LoadScene and loadingSceneName ask for; Host logs an error for any
        // name not registered here.
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("Boot", Boot);
        Host.RegisterScene("Desktop", Desktop);
        Host.RegisterScene("LoadingScreen", () => Text("Loading", Canvas(), "Loading..."));
    }

    private static void MainMenu()
    {
        Transform canvas = Canvas();
        Transform prefabs = Prefabs(canvas);
        // Made first, so the rain lies under the menu; its column template is a text in the
        // inactive holder.
        GameObject rain = Stretch("Rain", canvas);
        Set(rain.AddComponent<MatrixRainEffect>(), ("container", rain.transform), ("columnPrefab", Text("RainColumn", prefabs)));

        GameObject menu = Make("Menu", canvas, 400f, 300f);
        var controller = menu.AddComponent<MainMenuController>();
        GameObject main = Make("MainPanel", menu.transform, 400f, 300f);
        GameObject settings = Make("SettingsPanel", menu.transform, 400f, 300f);
        // Only the main panel starts shown; Player can't find Back until the settings panel is
        // active.
        settings.SetActive(false);
        var entries = new[]
        {
            ("New Game", MainMenuController.MenuAction.NewGame, main),
            ("Continue", MainMenuController.MenuAction.Continue, main),
            ("Settings", MainMenuController.MenuAction.Settings, main),
            ("Quit", MainMenuController.MenuAction.Quit, main),
            ("Back", MainMenuController.MenuAction.CloseSettings, settings),
        };
        var options = new MainMenuController.MenuOption[entries.Length];
        for (int i = 0; i < entries.Length; i++)
        {
            (string label, MainMenuController.MenuAction action, GameObject panel) = entries[i];
            // i runs across both panels, giving y = 60, 20, -20 and -60 for the main entries and
            // -100 for Back; each text starts empty, while its label goes into the option.
            TextMeshProUGUI text = Text(label, panel.transform, "", 60f - 40f * i);
            // The hover script's index is the option's place in the options array, so the two must
            // stay in step.
            Set(text.gameObject.AddComponent<MenuOptionHover>(), ("index", i), ("controller", controller));
            options[i] = new MainMenuController.MenuOption { label = label, text = text, action = action };
        }
        Set(controller, ("options", options), ("mainPanel", main), ("settingsPanel", settings));

        Set(new GameObject("SceneLoader").AddComponent<SceneLoader>(), ("loadingSceneName", "LoadingScreen"));
    }

    private static void Boot()
    {
        Transform canvas = Canvas();
        GameObject viewport = Stretch("Viewport", canvas);
        GameObject content = Stretch("Content", viewport.transform);
        TextMeshProUGUI text = Text("Terminal", content.transform);
        // With anchors across the top, a top pivot and zero size delta, the text spans Content's
        // width and hangs from its top edge.
        text.rectTransform.anchorMin = new Vector2(0f, 1f);
        text.rectTransform.anchorMax = new Vector2(1f, 1f);
        text.rectTransform.pivot = new Vector2(0.5f, 1f);
        text.rectTransform.sizeDelta = Vector2Zero;

        var boot = Make("BootScreen", canvas).AddComponent<LinuxBootScreen>();
        // Assigned directly, which needs these fields to be accessible, where the other builders
        // go through Set.
        boot.terminalText = text;
        boot.content = (RectTransform)content.transform;
        boot.viewport = (RectTransform)viewport.transform;
    }

    private static void Desktop()
    {
        Transform canvas = Canvas();
        Transform prefabs = Prefabs(canvas);
        // Made first, so it is drawn under everything; its Image goes to WallpaperManager with
        // three blank sprites named Midnight, Aurora and Circuit.
        GameObject background = Stretch("Background", canvas);
        WallpaperOption[] wallpapers = new[] { "Midnight", "Aurora", "Circuit" }
            .Select(name => new WallpaperOption(name, new Sprite { name = name })).ToArray();
        var wallpaperManager = Set(background.AddComponent<WallpaperManager>(),
            ("backgroundImage", background.AddComponent<Image>()), ("wallpapers", wallpapers));

        // A 100 by 560 column centred at x -340 from the canvas centre: its left edge is at -390,
        // 10 in from the -400 edge, with 20 spare above and below.
        GameObject icons = Make("IconGrid", canvas, 100f, 560f, -340f);
        // Created after the icons, so windows cover them; Program finds this layer by its name to
        // list the open windows.
        GameObject windowLayer = Stretch("WindowLayer", canvas);
        GameObject desktop = Make("Desktop", canvas);
        var windowManager = Set(desktop.AddComponent<WindowManager>(), ("windowLayer", windowLayer.transform),
            ("terminalWindowPrefab", TerminalWindow(prefabs)), ("placeholderWindowPrefab", PlaceholderWindow(prefabs)));
        Set(desktop.AddComponent<DesktopManager>(), ("iconGrid", icons.transform), ("iconPrefab", Icon(prefabs)), ("windowManager", windowManager));

        // Built after the window layer, and the pause menu after it, so each covers what came
        // before.
        GameObject menuRoot = Stretch("ContextMenu", canvas);
        var blocker = Stretch("Blocker", menuRoot.transform).AddComponent<Button>();
        // 160 by 90 holds three 30-high menu items; the top-left pivot makes its anchoredPosition
        // place its top-left corner.
        GameObject panel = Make("MenuPanel", menuRoot.transform, 160f, 90f);
        ((RectTransform)panel.transform).pivot = new Vector2(0f, 1f);
        GameObject item = Make("MenuItem", prefabs, 160f, 30f);
        item.AddComponent<Button>();
        Text("Label", item.transform);
        var contextMenu = Set(desktop.AddComponent<DesktopContextMenu>(), ("root", menuRoot), ("menuPanel", panel.transform),
            ("wallpaperListContainer", Stretch("Items", panel.transform).transform), ("menuItemPrefab", item),
            ("blockerButton", blocker), ("wallpaperManager", wallpaperManager));
        Set(background.AddComponent<DesktopBackground>(), ("contextMenu", contextMenu));

        Pause(canvas);
    }

    private static void Pause(Transform canvas)
    {
        // Spans the whole 800 by 600 canvas and is made last, so it lies over every other desktop
        // object.
        GameObject pause = Make("PauseMenu", canvas, Width, Height);
        GameObject panel = Stretch("PausePanel", pause.transform);
        GameObject main = Stretch("PauseOptions", panel.transform);
        GameObject settings = Stretch("PauseSettings", panel.transform);
        var entries = new[]
        {
            ("Save", PauseMenu.MenuAction.Save, main),
            ("Back to game", PauseMenu.MenuAction.BackToGame, main),
            ("Settings", PauseMenu.MenuAction.Settings, main),
            ("Quit to menu", PauseMenu.MenuAction.QuitToMenu, main),
            ("Quit to desktop", PauseMenu.MenuAction.QuitToDesktop, main),
            ("Back", PauseMenu.MenuAction.CloseSettings, settings),
        };
        // Entries get y = 100 - 40i, from Save at 100 down to Quit to desktop at -60; Back, the
        // only one flagged as a settings option, is at -100.
        var options = entries.Select((entry, i) => new PauseMenu.MenuOption
        {
            label = entry.Item1,
            action = entry.Item2,
            text = Text(entry.Item1, entry.Item3.transform, "", 100f - 40f * i),
            isSettingsOption = entry.Item3 == settings,
        }).ToArray();
        Set(pause.AddComponent<PauseMenu>(), ("options", options), ("pausePanel", panel),
            ("mainOptionsPanel", main), ("settingsPanel", settings));
    }

    private static GameObject Icon(Transform prefabs)
    {
        GameObject icon = Make("Icon", prefabs, 80f, 90f);
        // The 56-high tile sits 12 above centre with the monogram inside it, and the label 35
        // below centre.
        Image tile = Make("Tile", icon.transform, 56f, 56f, 0f, 12f).AddComponent<Image>();
        Set(icon.AddComponent<DesktopIcon>(), ("background", tile), ("monogramText", Text("Monogram", tile.transform)),
            ("labelText", Text("Label", icon.transform, "", -35f)));
        return icon;
    }

    // Both window prefabs share one title bar: a title, a close button and the drag handle.
    private static GameObject Window(string name, Transform prefabs)
    {
        GameObject window = Make(name, prefabs, 480f, 320f);
        window.AddComponent<Image>();
        // Centred at y 146 with height 28, the bar's top edge is at 160, the top of the 320-high
        // window.
        GameObject bar = Make("TitleBar", window.transform, 480f, 28f, 0f, 146f);
        TextMeshProUGUI title = Text("Title", bar.transform);
        Button close = Text("Close", bar.transform, "x").gameObject.AddComponent<Button>();
        Set(bar.AddComponent<WindowChrome>(), ("titleText", title), ("closeButton", close));
        Set(bar.AddComponent<DraggableWindow>(), ("windowRect", window.transform));
        return window;
    }

    private static GameObject TerminalWindow(Transform prefabs)
    {
        GameObject window = Window("TerminalWindow", prefabs);
        GameObject scroll = Make("Scroll", window.transform, 460f, 250f);
        TMP_InputField input = Make("Input", window.transform, 300f, 24f, 60f, -140f).AddComponent<TMP_InputField>();
        Set(window.AddComponent<TerminalController>(), ("outputText", Text("Output", scroll.transform)),
            ("promptLabel", Text("Prompt", window.transform, "", -140f)), ("inputField", input),
            ("scrollRect", scroll.AddComponent<ScrollRect>()), ("windowRoot", window));
        return window;
    }

    private static GameObject PlaceholderWindow(Transform prefabs)
    {
        GameObject window = Window("PlaceholderWindow", prefabs);
        // Height 6 at y 129 spans 126 to 132, just under the title bar, whose bottom edge is 146 -
        // 14 = 132.
        Image accent = Make("Accent", window.transform, 480f, 6f, 0f, 129f).AddComponent<Image>();
        Set(window.AddComponent<PlaceholderWindowContent>(), ("bodyText", Text("Body", window.transform)), ("accentImage", accent));
        return window;
    }

    private static readonly Vector2 Vector2Zero = new Vector2(0f, 0f);

    // A full-screen canvas, its centre at the middle of the screen.
    private static Transform Canvas()
    {
        var rect = (RectTransform)new GameObject("Canvas").transform;
        rect.sizeDelta = new Vector2(Width, Height);
        rect.anchoredPosition = new Vector2(Width / 2f, Height / 2f);
        return rect;
    }

    private static Transform Prefabs(Transform canvas)
    {
        GameObject holder = Make("Prefabs", canvas);
        // Inactive, so Host never sends Awake, Start or Update to anything under it, and
        // Player.Shown stops here.
        holder.SetActive(false);
        return holder.transform;
    }

    private static GameObject Make(string name, Transform parent, float width = 100f, float height = 100f, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        return go;
    }

    private static GameObject Stretch(string name, Transform parent)
    {
        // Zero size with anchors 0 to 1 makes it fill its parent exactly: on the canvas it is 800
        // by 600.
        GameObject go = Make(name, parent, 0f, 0f);
        var rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2Zero;
        rect.anchorMax = new Vector2(1f, 1f);
        return go;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string content = "", float y = 0f)
    {
        // 300 by 30 at height y; font size 18 gives a preferredHeight of 21.6 per line, against
        // TMP_Text's default of 36.
        var text = Make(name, parent, 300f, 30f, 0f, y).AddComponent<TextMeshProUGUI>();
        text.text = content;
        text.fontSize = 18f;
        return text;
    }

    // Sets serialized fields by name, private ones too, as the Inspector does.
    private static T Set<T>(T component, params (string field, object value)[] fields) where T : Component
    {
        // Private fields declared on a base class are not found. An unknown name makes GetField
        // return null, so SetValue throws NullReferenceException; a value of the wrong type throws
        // ArgumentException.
        foreach ((string field, object value) in fields)
        {
            component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);
        }
        // Returned so a builder can keep the component and hand it to others, as with the
        // wallpaper and window managers.
        return component;
    }
}
