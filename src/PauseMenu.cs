using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Pauses the game and shows a keyboard-navigable menu with:
/// Save, Back to game, Settings, Quit to menu, Quit to desktop.
/// Also has a Settings sub-panel with its own back navigation.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public enum MenuAction
    {
        Save,
        BackToGame,
        QuitToMenu,
        QuitToDesktop,
        Settings,
        CloseSettings
    }

    [Serializable]
    public class MenuOption
    {
        public string label;
        public TextMeshProUGUI text;
        public MenuAction action;

        // settings panel options are only selectable while the settings panel is showing, and vice versa
        public bool isSettingsOption;
        public bool interactable = true;
    }

    [Header("Menu Options (in nav order)")]
    [SerializeField]
    private MenuOption[] options;

    [Header("Root object to show/hide (the whole pause panel)")]
    [SerializeField]
    private GameObject pausePanel;

    [Header("Settings Sub-panel (optional)")]
    [SerializeField]
    private GameObject mainOptionsPanel;
    [SerializeField]
    private GameObject settingsPanel;

    [Header("Scene Names (must match Build Settings)")]
    [SerializeField]
    private string mainMenuSceneName = "MainMenu";

    [Header("Colors")]
    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color disabledColor = new Color(0.4f, 0.4f, 0.4f);
    [SerializeField]
    private Color bracketColor = new Color(0.2f, 1f, 0.4f);

    private const string SaveKey = "HasSaveGame";

    private int selectedIndex;
    private bool isPaused;
    private bool showingSettings;

    private void Start()
    {
        // panel starts hidden until the player opens it
        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }

        ShowMainOptions();
    }

    private void Update()
    {
        // toggle pause
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }

        // arrow-key nav only works while the panel is open
        if (!isPaused || options == null || options.Length == 0)
        {
            return;
        }

        // W/S added so the player can nav without a mouse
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

    private void Pause()
    {
        isPaused = true;
        Time.timeScale = 0f; // freeze the game

        if (pausePanel != null)
        {
            pausePanel.SetActive(true);
        }

        ShowMainOptions();
    }

    private void Resume()
    {
        isPaused = false;
        Time.timeScale = 1f;

        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }
    }

    private void ShowMainOptions()
    {
        showingSettings = false;

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }

        if (mainOptionsPanel != null)
        {
            mainOptionsPanel.SetActive(true);
        }

        selectedIndex = FirstSelectableIndex();
        RefreshDisplay();
    }

    private void ShowSettings()
    {
        showingSettings = true;

        if (mainOptionsPanel != null)
        {
            mainOptionsPanel.SetActive(false);
        }

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(true);
        }

        selectedIndex = FirstSelectableIndex();
        RefreshDisplay();
    }

    private int FirstSelectableIndex()
    {
        // only picks from the list thats actually visible right now
        if (options == null)
        {
            return 0;
        }

        for (int i = 0; i < options.Length; i++)
        {
            if (options[i].interactable && (options[i].isSettingsOption == showingSettings))
            {
                return i;
            }
        }

        return 0;
    }

    private void MoveSelection(int direction)
    {
        // never leave the visible list - skip off-panel/disabled options
        int startIndex = selectedIndex;
        int next = selectedIndex;
        for (int i = 0; i < options.Length; i++)
        {
            next = (next + direction + options.Length) % options.Length;
            if ((options[next].interactable && (options[next].isSettingsOption == showingSettings)) || next == startIndex)
            {
                break;
            }
        }

        selectedIndex = next;
        RefreshDisplay();
    }

    /// <summary>
    /// Selects an option from pointer input, e.g. hover or mouse clicks.
    /// </summary>
    public void SetSelectedIndex(int index)
    {
        if (index < 0 || index >= options.Length)
        {
            return;
        }
        if (!options[index].interactable)
        {
            return; // greyed-out options cant be hovered
        }
        if (options[index].isSettingsOption != showingSettings)
        {
            return;
        }

        selectedIndex = index;
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        if (options == null)
        {
            return;
        }

        string hex = ColorUtility.ToHtmlStringRGB(bracketColor);

        for (int i = 0; i < options.Length; i++)
        {
            MenuOption opt = options[i];
            if (opt.text == null)
            {
                continue;
            }

            bool isSelected = i == selectedIndex;

            // Matrix brackets: [ OPTION ] with colored brackets — only on the selected option.
            opt.text.text = isSelected
                ? "<color=#" + hex + ">[</color> " + opt.label.ToUpper() + " <color=#" + hex + ">]</color>"
                : "  " + opt.label.ToUpper() + "  "; // padding stops the text shifting sideways when brackets appear

            opt.text.color = opt.interactable ? normalColor : disabledColor;
        }
    }

    public void ActivateSelected()
    {
        if (options == null || selectedIndex >= options.Length)
        {
            return;
        }

        MenuOption opt = options[selectedIndex];
        if (!opt.interactable)
        {
            return;
        }

        switch (opt.action)
        {
            case MenuAction.Save:
                DoSave();
                break;
            case MenuAction.BackToGame:
                Resume();
                break;
            case MenuAction.QuitToMenu:
                Time.timeScale = 1f;
                SceneManager.LoadScene(mainMenuSceneName);
                break;
            case MenuAction.QuitToDesktop:
                Application.Quit();
                break;
            case MenuAction.Settings:
                ShowSettings();
                break;
            case MenuAction.CloseSettings:
                ShowMainOptions();
                break;
        }
    }

    private void DoSave()
    {
        // flags that a save exists
        PlayerPrefs.SetInt(SaveKey, 1);
        PlayerPrefs.Save();
        Debug.Log("[PauseMenu] Game saved.");
    }
}
