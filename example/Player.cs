using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays the person at the keyboard and mouse, one typed line at a time:
/// a key name (UpArrow, DownArrow, W, S, Return, KeypadEnter, Space, Escape) is down for one frame;
/// "type TEXT" types TEXT and Enter in one frame (\b in TEXT is Backspace);
/// "click T", "doubleclick T", "hover T", "rightclick T X Y" and "drag T DX DY" are pointer events on T,
/// an object shown, by its name or its text; "wait S" runs S seconds of frames; any other line is one frame.
/// </summary>
public static class Player
{
    /// <summary>Called after every frame.</summary>
    public static Action AfterFrame;

    /// <summary>Runs one line; returns what went wrong, or null.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault() ?? "";
        string rest = line.Trim().Substring(verb.Length).Trim();
        switch (verb)
        {
            case "type":
                int start = line.IndexOf("type", StringComparison.Ordinal) + 5;
                Frame(null, (line.Length > start ? line.Substring(start) : "").Replace("\\b", "\b") + "\n");
                return null;
            case "wait":
                for (int i = 0; i < Number(rest) * 60 && !Host.QuitRequested; i++)
                {
                    Frame();
                }
                return null;
            case "click":
            case "doubleclick":
            case "hover":
            case "rightclick":
            case "drag":
                return Pointer(verb, rest);
        }
        if (Enum.TryParse(verb, out KeyCode key) && words.Length == 1)
        {
            Frame(new[] { key });
            return null;
        }
        Frame();
        return verb == "" ? null : $"not a key or command: {line}";
    }

    public static void Frame(IEnumerable<KeyCode> keys = null, string typed = "")
    {
        Host.Step(keys, typed);
        AfterFrame?.Invoke();
    }

    /// <summary>Every active object, in draw order: what comes later is drawn on top.</summary>
    public static IEnumerable<GameObject> Shown() => Host.Roots.ToList().SelectMany(root => Shown(root.gameObject));

    private static IEnumerable<GameObject> Shown(GameObject go) => go.activeSelf
        ? Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToList().SelectMany(child => Shown(child.gameObject)).Prepend(go)
        : Enumerable.Empty<GameObject>();

    /// <summary>The text as shown, without rich-text tags.</summary>
    public static string Plain(string text) => Regex.Replace(text, "<[^>]*>", "");

    /// <summary>The topmost object shown whose name or text is target, leaving out the marks menus put around an entry.</summary>
    public static GameObject Find(string target) => Shown().LastOrDefault(go => Same(go.name, target)
        || (go.GetComponent<TMP_Text>() is TMP_Text text && Same(text.text, target)));

    private static bool Same(string shown, string target) =>
        string.Equals(Plain(shown).Trim(' ', '[', ']', '•'), target, StringComparison.OrdinalIgnoreCase);

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // Each event goes to the first handler of its kind on the target or its parents; then a frame runs.
    private static string Pointer(string verb, string rest)
    {
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool hasPoint = verb == "rightclick" || verb == "drag";
        if (hasPoint && words.Length < 3)
        {
            return $"{verb} needs a target and two numbers";
        }
        string name = hasPoint ? string.Join(" ", words.Take(words.Length - 2)) : rest;
        GameObject target = Find(name);
        if (target == null)
        {
            return $"nothing shown is called {name}";
        }
        var rect = (RectTransform)target.transform;
        var data = new PointerEventData { position = rect.position + rect.rect.center };
        Vector2 point = hasPoint ? new Vector2(Number(words[words.Length - 2]), Number(words[words.Length - 1])) : data.position;
        switch (verb)
        {
            case "click":
                ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
                break;
            case "doubleclick":
                data.clickCount = 2;
                ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
                break;
            case "hover":
                ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
                break;
            case "rightclick":
                data.button = PointerEventData.InputButton.Right;
                data.position = point;
                ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
                break;
            case "drag":
                ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
                data.position += point;
                ExecuteEvents.ExecuteHierarchy<IDragHandler>(target, h => h.OnDrag(data));
                break;
        }
        Frame();
        return null;
    }
}
