/*
 * Holds one terminal window's working directory, user and host names, and command history, and
 * builds the prompt text from them.
 */
using System.Collections.Generic;

// Per-window terminal state over the shared filesystem.
public class TerminalSession
{
    public VirtualFileSystem Vfs;
    public VfsNode Cwd;
    public string Username = "player";
    public string Hostname = "gameos";
    public List<string> History = new List<string>();
    /// <summary>
    /// -1 means no entry is recalled; 0 is the newest entry.
    /// </summary>
    public int HistoryIndex = -1;

    public TerminalSession(VirtualFileSystem vfs)
    {
        Vfs = vfs;
        Cwd = vfs.Home;
    }

    // Shows the home directory (and anything under it) as `~`.
    private string GetPromptPath()
    {
        string path = Cwd.GetPath();
        string homePath = Vfs.Home.GetPath();
        if (path == homePath)
            return "~";
        // With home at /home/player, /home/player/docs shows as ~/docs. The added slash keeps
        // /home/player2 from matching.
        if (path.StartsWith(homePath + "/"))
            return "~" + path.Substring(homePath.Length);
        return path;
    }

    public string GetPrompt()
    {
        return $"{Username}@{Hostname}:{GetPromptPath()}$ ";
    }
}
