/*
 * Connects a terminal window's UI to a TerminalSession. Initialize must run first: it creates the
 * session and subscribes OnSubmit to the input field. Each submitted line is recorded, echoed
 * after the current prompt, run through TerminalCommands.Execute, and its result applied to the
 * output, the prompt and the window. Update recalls history with the arrow keys while the input is
 * focused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TerminalController : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TMP_Text outputText;
    [SerializeField] private TMP_Text promptLabel;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject windowRoot; // destroyed when `exit` runs

    private TerminalSession session;

    private const string WelcomeMessage = "GameOS Terminal - type 'help' to see available commands.\n";

    public void Initialize(VirtualFileSystem sharedVfs)
    {
        session = new TerminalSession(sharedVfs);
        outputText.text = WelcomeMessage;
        promptLabel.text = session.GetPrompt();

        inputField.onSubmit.AddListener(OnSubmit);
        inputField.ActivateInputField();
        inputField.Select();
    }

    private void Update()
    {
        // Skips input until Initialize has created the session.
        if (session == null || !inputField.isFocused)
            return;

        if (Input.GetKeyDown(KeyCode.UpArrow))
            RecallHistory(1);
        else if (Input.GetKeyDown(KeyCode.DownArrow))
            RecallHistory(-1);
    }

    private void RecallHistory(int direction)
    {
        // Arrow-key history recall, in the style of a real shell.
        if (session.History.Count == 0)
            return;

        // The index counts back from the newest entry, and -1 is a blank line. For example, with
        // history [ls, pwd], Up gives pwd, then ls, and stays on ls. Down then returns to pwd and
        // finally to blank.
        session.HistoryIndex = Mathf.Clamp(session.HistoryIndex + direction, -1, session.History.Count - 1);
        inputField.text = session.HistoryIndex == -1
            ? ""
            : session.History[session.History.Count - 1 - session.HistoryIndex];
        inputField.caretPosition = inputField.text.Length;
    }

    private void OnSubmit(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            inputField.text = "";
            inputField.ActivateInputField();
            return;
        }

        // Resetting the index makes the next Up start again from this newest line.
        session.History.Add(line);
        session.HistoryIndex = -1;

        // Echo the typed line like a real terminal would.
        outputText.text += promptLabel.text + line + "\n";

        TerminalCommandResult result = TerminalCommands.Execute(session, line);

        if (result.ClearScreen)
        {
            outputText.text = "";
        }
        else if (!string.IsNullOrEmpty(result.Output))
        {
            outputText.text += result.Output + "\n";
        }

        inputField.text = "";
        // The prompt is rebuilt after execution because cd or rm can change the working directory.
        promptLabel.text = session.GetPrompt();

        if (result.CloseWindow)
        {
            // Returns before refocusing and scrolling because the window is being destroyed.
            Destroy(windowRoot);
            return;
        }

        // Refocus the input field so the next command can be typed immediately.
        inputField.ActivateInputField();

        // Let the new output reflow/grow before pinning the view to the bottom.
        Canvas.ForceUpdateCanvases();
        // A normalized position of 0 is the bottom of the scroll view.
        scrollRect.verticalNormalizedPosition = 0f;
    }
}
