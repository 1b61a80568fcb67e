/// <summary>
/// Holds what a command wants displayed in the terminal window, plus any
/// flags the window needs to act on afterwards (clearing the screen, closing itself).
/// Lets commands stay pure logic with no UI references.
/// </summary>
public struct TerminalCommandResult
{
    /// <summary>Text to print under the input line you typed.</summary>
    public string Output;

    /// <summary>If true, wipes all previous terminal output before showing this one.</summary>
    public bool ClearScreen;

    /// <summary>If true, the window closes after showing its Output.</summary>
    public bool CloseWindow;

    public static TerminalCommandResult Text(string output)
    {
        return new TerminalCommandResult { Output = output };
    }
}
