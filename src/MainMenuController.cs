/*
 * Runs a keyboard menu over an Inspector-ordered list of options. At start, Continue is enabled
 * only if a saved game key exists, and the selection moves to the first enabled option. Arrow or
 * W/S keys move the selection with wrap-around, skipping disabled options. Enter or Space runs the
 * selected option's action: a scene load through SceneLoader, switching between the main and
 * settings panels, or quitting. Every selection change redraws all labels, with brackets around
 * the selected one and grey for disabled ones.
 */
using System;
using UnityEngine;

/// <summary>
/// Controls a mouse-free, keyboard-driven menu.
/// Navigation runs through a flat, ordered list of options so adding/removing/reordering
/// menu entries only needs an Inspector change, not a code change.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    [Serializable]
    public class MenuOption
    {
        /// <summary>
        /// Shown in upper case. The text component is overwritten on every refresh, so text set in
        /// the editor is replaced.
        /// </summary>
        public string label;
        public TMPro.TextMeshProUGUI text;
        public MenuAction action;
        /// <summary>
        /// Continue's value is overwritten in Start from saved data; the other options keep their
        /// Inspector value.
        /// </summary>
        public bool interactable = true;
    }

    public enum MenuAction
    {
        NewGame,
        Continue,
        Settings,
        Quit,
        CloseSettings
    }

    [Header("Menu Options (in nav order)")]
    [SerializeField] private MenuOption[] options;

    [Header("Scene Names (must match Build Settings)")]
    [SerializeField] private string newGameSceneName = "Boot";
    [SerializeField] private string continueSceneName = "Boot";

    [Header("Panels")]
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private GameObject settingsPanel;

    [Header("Colors")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color disabledColor = new Color(0.4f, 0.4f, 0.4f);
    [SerializeField] private Color bracketColor = new Color(0.2f, 1f, 0.4f);

    /// <summary>
    /// Only the key's presence is checked here, not its value.
    /// </summary>
    private const string SaveKey = "HasSaveGame";
    private int selectedIndex;

    private void Start()
    {
        foreach (MenuOption option in options)
        {
            if (option.action == MenuAction.Continue)
            {
                option.interactable = PlayerPrefs.HasKey(SaveKey);
            }
        }

        selectedIndex = 0;
        // This stops at the last option even if that one is disabled too, so with no enabled
        // options the last one ends up selected.
        while (selectedIndex < options.Length - 1 && !options[selectedIndex].interactable)
        {
            selectedIndex++;
        }

        RefreshDisplay();
    }

    private void Update()
    {
        if (options == null || options.Length == 0)
        {
            return;
        }

        // The else-if chain handles at most one action per frame, and moving down takes priority
        // if several keys go down together.
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            MoveSelection(1);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            MoveSelection(-1);
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Space))
        {
            ActivateSelected();
        }
    }

    private void MoveSelection(int direction)
    {
        int startIndex = selectedIndex;
        int index = selectedIndex;

        for (int attempts = 0; attempts < options.Length; attempts++)
        {
            // Adding Length keeps the value non-negative before the modulo: from index 0 moving up
            // with 4 options, (0 - 1 + 4) % 4 gives 3.
            index = (index + direction + options.Length) % options.Length;
            // If no other option is enabled, the loop comes back around to the start index, so the
            // selection stays where it was.
            if (options[index].interactable || index == startIndex)
            {
                break;
            }
        }

        selectedIndex = index;
        RefreshDisplay();
    }

    /// <summary>Mouse-ready hook: call from per-option OnPointerEnter in the Inspector.</summary>
    public void SetSelectedIndex(int index)
    {
        // Out-of-range or disabled indices are ignored, leaving the current selection unchanged.
        if (index < 0 || index >= options.Length)
        {
            return;
        }
        if (!options[index].interactable)
        {
            return;
        }

        selectedIndex = index;
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        // This gives six hex digits without a leading hash, which is why the rich-text tags below
        // add the # themselves.
        string bracketHex = ColorUtility.ToHtmlStringRGB(bracketColor);

        for (int i = 0; i < options.Length; i++)
        {
            MenuOption option = options[i];
            if (option.text == null)
            {
                continue;
            }

            if (i == selectedIndex)
            {
                // The brackets are coloured through TextMeshPro rich-text tags, while the label
                // takes the component colour set below.
                option.text.text = $"<color=#{bracketHex}>[</color> {option.label.ToUpper()} <color=#{bracketHex}>]</color>";
            }
            else
            {
                // Two spaces on each side match the width of the bracket and its space, so labels
                // don't shift as the selection moves.
                option.text.text = "  " + option.label.ToUpper() + "  ";
            }

            option.text.color = option.interactable ? normalColor : disabledColor;
        }
    }

    public void ActivateSelected()
    {
        // This guard is needed because this method is public and can be called from outside
        // Update, which already checks for an empty list.
        if (options == null || selectedIndex >= options.Length)
        {
            return;
        }

        MenuOption option = options[selectedIndex];
        // The flag is checked again here because options can be disabled while already selected,
        // such as the starting index landing on a disabled last option.
        if (!option.interactable)
        {
            return;
        }

        switch (option.action)
        {
            case MenuAction.NewGame:
                TriggerSceneLoad(newGameSceneName);
                break;
            case MenuAction.Continue:
                TriggerSceneLoad(continueSceneName);
                break;
            case MenuAction.Settings:
                if (mainPanel != null) mainPanel.SetActive(false);
                if (settingsPanel != null) settingsPanel.SetActive(true);
                break;
            case MenuAction.CloseSettings:
                if (settingsPanel != null) settingsPanel.SetActive(false);
                if (mainPanel != null) mainPanel.SetActive(true);
                break;
            case MenuAction.Quit:
                Application.Quit();
                break;
        }
    }

    private void TriggerSceneLoad(string sceneName)
    {
        SceneLoader.Instance.LoadScene(sceneName);
    }
}
