/*
 * Plays a scripted boot log, then a fake login, then loads the desktop scene. One coroutine types
 * each line character by character with short and slightly random pauses. It then types login and
 * password prompts and echoes keyboard input, with the password masked. After every change to the
 * text, the scroll target is set to how far the text overflows the viewport, and Update eases the
 * text's position toward that target each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LinuxBootScreen : MonoBehaviour
{
    [Header("UI")]
    public TMPro.TMP_Text terminalText;

    public RectTransform content;      // Drag content here
    public RectTransform viewport;     // Drag viewport here

    /// <summary>
    /// This is cached from terminalText in Start, and Update moves it, so Start must run before the
    /// first Update.
    /// </summary>
    private RectTransform textRect;

    [Header("Boot Settings")]
    public float characterDelay = 0.015f;
    public float lineDelay = 0.08f;
    /// <summary>
    /// When on, each line's pause gets an extra 0.02 to 0.15 seconds.
    /// </summary>
    public bool randomizeTiming = true;
    /// <summary>
    /// This is the Lerp factor per second. At 60 fps and speed 4, each frame closes about 6.7% of
    /// the remaining gap, so the scroll eases rather than jumps.
    /// </summary>
    public float scrollSpeed = 4f;

    [Header("Login Settings")]
    public string desktopSceneName = "Desktop";
    public float postLoginDelay = 0.8f;

    private List<string> bootLines = new List<string>
    {
        "BIOS v2.91 - Initializing hardware...",
        "CPU: AMD Ryzen Processor detected",
        "Memory Test: 65536 MB OK",
        "Loading bootloader...",
        "GRUB loading stage 2...",
        "",
        "Loading Linux kernel 6.8.12-gameOS",
        "Kernel command line: root=/dev/sda1 quiet splash",
        "",
        "[    0.000000] Linux version 6.8.12-gameOS",
        "[    0.000001] Command processor initialized",
        "[    0.002341] CPU scheduler enabled",
        "[    0.004912] Memory management initialized",
        "[    0.008421] Virtual filesystem mounted",
        "",
        "Detecting hardware devices...",
        "[ OK ] CPU frequency scaling enabled",
        "[ OK ] PCI device manager started",
        "[ OK ] USB controller initialized",
        "[ OK ] Graphics subsystem loaded",
        "[ OK ] Audio service initialized",
        "",
        "Mounting local filesystems...",
        "[ OK ] / mounted successfully",
        "[ OK ] /home mounted",
        "[ OK ] /var mounted",
        "",
        "Starting system services...",
        "[ OK ] Network Manager started",
        "[ OK ] SSH daemon initialized",
        "[ OK ] Firewall service loaded",
        "[ OK ] Logging daemon started",
        "[ OK ] User session manager started",
        "",
        "Initializing virtual security environment...",
        "[ OK ] Vulnerability database loaded",
        "[ OK ] Exploit framework initialized",
        "[ OK ] Network simulator online",
        "",
        "Loading desktop environment...",
        "[ OK ] Terminal subsystem ready",
        "[ OK ] User interface loaded",
        "",
        "Welcome to GameOS Linux",
        "Kernel: 6.8.12-gameOS",
        "Architecture: x86_64",
        ""
    };

    void Start()
    {
        textRect = terminalText.rectTransform;
        StartCoroutine(BootSequence());
    }

    void Update()
    {
        Vector2 pos = textRect.anchoredPosition;
        pos.y = Mathf.Lerp(pos.y, targetScrollY, Time.deltaTime * scrollSpeed);
        textRect.anchoredPosition = pos;
    }

    /// <summary>
    /// Vertical offset the text should reach. UpdateScrollTarget sets it and Update chases it.
    /// </summary>
    private float targetScrollY;

    IEnumerator BootSequence()
    {
        terminalText.text = "";

        foreach (string line in bootLines)
        {
            yield return StartCoroutine(TypeLine(line));

            UpdateScrollTarget();

            // With the defaults, each line pauses between 0.10 and 0.23 seconds before the next
            // one starts.
            float waitTime = lineDelay;

            if (randomizeTiming)
            {
                waitTime += Random.Range(0.02f, 0.15f);
            }

            yield return new WaitForSeconds(waitTime);
        }

        yield return StartCoroutine(LoginSequence());
    }

    IEnumerator LoginSequence()
    {
        // The prompts are typed without a newline, so the echoed input appears on the same line as
        // the prompt.
        yield return StartCoroutine(TypeLine("login: ", appendNewline: false));
        // The typed text is only echoed, never stored, so any entry, even an empty one, moves on
        // to the next prompt.
        yield return StartCoroutine(CaptureLine(masked: false));
        terminalText.text += "\n";

        yield return StartCoroutine(TypeLine("Password: ", appendNewline: false));
        yield return StartCoroutine(CaptureLine(masked: true));
        terminalText.text += "\n";

        yield return StartCoroutine(TypeLine("Login OK!"));

        yield return new WaitForSeconds(postLoginDelay);
        // The scene name must match a scene in the build, or the load fails and the boot screen
        // stays up.
        SceneManager.LoadScene(desktopSceneName);
    }

    IEnumerator TypeLine(string line, bool appendNewline = true)
    {
        foreach (char c in line)
        {
            // Appending rebuilds the whole string each time, so typing cost grows with the log's
            // length.
            terminalText.text += c;
            yield return new WaitForSeconds(characterDelay);
        }

        if (appendNewline)
        {
            terminalText.text += "\n";
        }

        UpdateScrollTarget();
    }

    IEnumerator CaptureLine(bool masked)
    {
        // Counts only characters echoed by this call, so backspace can never erase the prompt or
        // earlier log text.
        int typedCount = 0;

        while (true)
        {
            // Input.inputString holds only the characters typed since the last frame, so the loop
            // re-reads it after each yield.
            string input = Input.inputString;

            foreach (char c in input)
            {
                if (c == '\b')  // Backspace
                {
                    if (typedCount > 0)
                    {
                        // Trimming one character works for masked input too, since each typed
                        // character shows as exactly one asterisk.
                        terminalText.text = terminalText.text.Substring(
                            0, terminalText.text.Length - 1);

                        typedCount--;
                        UpdateScrollTarget();
                    }
                }
                else if (c == '\n' || c == '\r')  // Enter
                {
                    // Enter ends capture right away, even with nothing typed, and ignores any
                    // characters that follow it in the same frame.
                    yield break;
                }
                else
                {
                    terminalText.text += masked ? '*' : c;

                    typedCount++;
                    UpdateScrollTarget();
                }
            }

            yield return null;
        }
    }

    void UpdateScrollTarget()
    {
        // The layout is forced so the text's height already includes the text just added;
        // otherwise the target would lag one layout pass behind.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(textRect);

        float contentHeight = textRect.rect.height;
        float viewportHeight = viewport.rect.height;

        // A text height of 900 in a 600-tall viewport gives a target of 300. Text shorter than the
        // viewport gives 0, so it stays at the top.
        targetScrollY = Mathf.Max(0f, contentHeight - viewportHeight);
    }
}
