/*
 * Drives the game from standard input: it registers the scenes, loads the main menu, then hands
 * each line to Player.Run and prints what differs from the last print. Player calls AfterFrame
 * after every frame, so scene changes and loading progress print during a line, while PrintScreen
 * runs once per line. The shown dictionary keeps the last label and content printed for each
 * component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scenes, starts at the main menu, runs each typed line (see Player)
/// and then prints what changed on the screen, until the input ends or the game quits.
/// </summary>
public static class Program
{
    /// <summary>
    /// Keyed by the TMP_Text, TMP_InputField or Image itself, so objects with the same name are
    /// tracked apart.
    /// </summary>
    private static readonly Dictionary<object, (string label, string content)> shown = new Dictionary<object, (string, string)>();
    /// <summary>
    /// Both start null, so the first scene name and the first window list found are printed.
    /// </summary>
    private static string scene, windows;
    private static SceneLoader loader;

    public static void Main()
    {
        Scenes.Register();
        Player.AfterFrame = AfterFrame;
        SceneManager.LoadScene("MainMenu");
        // LoadScene only queues the load for the end of a frame: the first frame builds MainMenu
        // and runs Awake, the second runs Start and Update, so the first print shows the menu as
        // set up.
        Player.Frame();
        Player.Frame();
        PrintScreen();
        string line;
        // Stops when the input ends or the game has quit; a quit during a line still lets that
        // line's screen print first.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string problem = Player.Run(line);
            if (problem != null)
            {
                Console.WriteLine(problem);
            }
            PrintScreen();
        }
        if (Host.QuitRequested)
        {
            Console.WriteLine("-- the game quit --");
        }
    }

    // Scene loads and loading progress are told as they happen.
    private static void AfterFrame()
    {
        if (Host.SceneName != scene)
        {
            scene = Host.SceneName;
            Console.WriteLine($"-- scene {scene} --");
        }
        // Comparing with loader subscribes each new SceneLoader once; the handler prints progress
        // as a whole percent, so 0.6 prints as loading 60%.
        if (SceneLoader.Instance != null && SceneLoader.Instance != loader)
        {
            loader = SceneLoader.Instance;
            loader.OnProgressChanged += progress => Console.WriteLine($"loading {progress * 100f:0}%");
        }
    }

    // Each shown text, field or image whose content changed, and the windows on the desktop.
    private static void PrintScreen()
    {
        List<GameObject> screen = Player.Shown().ToList();
        foreach (GameObject go in screen)
        {
            var rect = (RectTransform)go.transform;
            if (go.GetComponent<TMP_Text>() is TMP_Text text)
            {
                string content = Player.Plain(text.text);
                string label = go.name + Colour(text.color);
                // Rain columns lose their line breaks and carry their position in the label, so a
                // column that moves is printed again.
                if (text.GetComponentInParent<MatrixRainEffect>() != null)
                {
                    content = content.Replace("\n", "");
                    label += $" at ({rect.anchoredPosition.x:0}, {rect.anchoredPosition.y:0})";
                }
                Print(text, label, content);
            }
            if (go.GetComponent<TMP_InputField>() is TMP_InputField field)
            {
                Print(field, go.name, field.text);
            }
            if (go.GetComponent<Image>() is Image image)
            {
                Print(image, go.name, (image.sprite?.name + Colour(image.color)).Trim());
            }
        }
        GameObject layer = screen.FirstOrDefault(go => go.name == "WindowLayer");
        string now = layer == null ? null : string.Join(", ", Enumerable.Range(0, layer.transform.childCount)
            .Select(i => (RectTransform)layer.transform.GetChild(i))
            .Select(w => $"{w.GetComponentInChildren<TMP_Text>().text} at ({w.anchoredPosition.x:0}, {w.anchoredPosition.y:0})"));
        // A null list means no WindowLayer is shown: nothing prints, and the reset to null makes
        // the list print again once one is.
        if (now != windows && now != null)
        {
            Console.WriteLine($"windows, back to front: {(now == "" ? "none" : now)}");
        }
        windows = now;
    }

    private static string Colour(Color color)
    {
        string hex = ColorUtility.ToHtmlStringRGB(color);
        // White is left unmarked; ToHtmlStringRGB drops alpha, so red prints as #FF0000 at any
        // opacity.
        return hex == "FFFFFF" ? "" : $" #{hex}";
    }

    // Where the content grew at its end, only the added part is printed, after +=.
    private static void Print(object what, string label, string content)
    {
        shown.TryGetValue(what, out (string label, string content) before);
        // An object first seen with empty content is skipped and not recorded, since its missing
        // entry reads as label null and content empty.
        if (content == (before.content ?? "") && (label == before.label || before.label == null))
        {
            return;
        }
        shown[what] = (label, content);
        // For example, Terminal = ab followed by ab12 prints Terminal += 12; a changed label or
        // shorter text prints the whole content again.
        Console.WriteLine(label == before.label && !string.IsNullOrEmpty(before.content) && content.StartsWith(before.content)
            ? $"{label} += {content.Substring(before.content.Length)}"
            : $"{label} = {content}");
    }
}
