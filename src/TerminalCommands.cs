/*
 * Parses a typed command line and dispatches it by name to a command function, which returns
 * output text along with flags for clearing the screen or closing the window. Execute splits the
 * line with Tokenize, looks up the first token in Registry and calls the matching function with
 * the remaining tokens; any exception the function throws becomes an error line. The filesystem
 * commands read and change the session's working directory and the shared node tree through
 * Resolve, GetParentPath and each node's Children dictionary. cp and mv share
 * TryResolveDestination to turn a destination argument into a parent directory and a name. The
 * simulated commands only build fixed text around their first argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// The form every command has: the session it runs in and its arguments, giving what the window shows.
public delegate TerminalCommandResult TerminalCommandFunc(TerminalSession session, string[] args);

// Every command is a pure function over the shared virtual filesystem and the
// session's mutable state - no GameObjects, no Unity lifecycle. That keeps each
// command independently testable and means a new command only ever has to
// touch this file plus one registry entry below.
public static class TerminalCommands
{
    /// <summary>
    /// Pairs the one-line text that help prints with the function that Execute calls.
    /// </summary>
    public class CommandEntry
    {
        public string Description;
        public TerminalCommandFunc Func;
    }

    // `help` lists these sorted by name; the real and simulated commands are
    // grouped separately here only for readability.
    public static readonly Dictionary<string, CommandEntry> Registry =
        new Dictionary<string, CommandEntry>
        {
            //Real commands
            { "help",     new CommandEntry { Description = "list available commands", Func = Help } },
            { "ls",       new CommandEntry { Description = "list directory contents (-a for all)", Func = Ls } },
            { "cd",       new CommandEntry { Description = "change the working directory", Func = Cd } },
            { "pwd",      new CommandEntry { Description = "print the working directory", Func = Pwd } },
            { "cat",      new CommandEntry { Description = "print file contents", Func = Cat } },
            { "mkdir",    new CommandEntry { Description = "create a directory", Func = Mkdir } },
            { "touch",    new CommandEntry { Description = "create an empty file", Func = Touch } },
            { "rm",       new CommandEntry { Description = "remove a file or directory (-r)", Func = Rm } },
            { "cp",       new CommandEntry { Description = "copy a file", Func = Cp } },
            { "mv",       new CommandEntry { Description = "move or rename a file/directory", Func = Mv } },
            { "echo",     new CommandEntry { Description = "print text", Func = Echo } },
            { "clear",    new CommandEntry { Description = "clear the terminal screen", Func = Clear } },
            { "history",  new CommandEntry { Description = "show command history", Func = History } },
            { "whoami",   new CommandEntry { Description = "print the current user", Func = Whoami } },
            { "hostname", new CommandEntry { Description = "print the machine hostname", Func = Hostname } },
            { "date",     new CommandEntry { Description = "print the current system time", Func = Date } },
            { "exit",     new CommandEntry { Description = "close this terminal window", Func = Exit } },
            // Simulated commands
            { "nmap",     new CommandEntry { Description = "[sim] scan a target for open ports", Func = Nmap } },
            { "ssh",      new CommandEntry { Description = "[sim] open a remote shell", Func = Ssh } },
            { "scan",     new CommandEntry { Description = "[sim] scan the local subnet", Func = Scan } },
            { "ping",     new CommandEntry { Description = "[sim] ping a host", Func = Ping } },
            { "whois",    new CommandEntry { Description = "[sim] look up domain/IP registration info", Func = Whois } },
        };

    /// <summary>
    /// Returns empty output for a blank or whitespace-only line, a not-found message for an unknown
    /// name, and otherwise the command's own result. Names match exactly and case-sensitively
    /// because the dictionary uses the default string comparer, so "LS" is not found.
    /// </summary>
    public static TerminalCommandResult Execute(TerminalSession session, string commandLine)
    {
        List<string> tokens = Tokenize(commandLine);
        if (tokens.Count == 0)
            return TerminalCommandResult.Text("");

        string name = tokens[0];
        // Everything after the command name, including flag-like tokens, is passed through for
        // each command to interpret.
        string[] args = tokens.Skip(1).ToArray();

        if (!Registry.TryGetValue(name, out CommandEntry entry))
            return TerminalCommandResult.Text($"{name}: command not found");

        try
        {
            return entry.Func(session, args);
        }
        catch (Exception ex)
        {
            // A buggy command should never be able to take down the whole
            // desktop - surface it in the terminal instead.
            return TerminalCommandResult.Text($"{name}: error: {ex.Message}");
        }
    }

    /// <summary>
    /// Quote characters toggle a mode and are dropped rather than kept. Whitespace inside quotes
    /// stays in the token. For example, echo "a  b"c gives the tokens echo and "a  bc". An
    /// unmatched quote keeps the rest of the line in one token, and an empty pair of quotes adds no
    /// token.
    /// </summary>
    private static List<string> Tokenize(string line)
    {
        // Honors double quotes so paths/strings can contain spaces.
        var tokens = new List<string>();
        var sb = new StringBuilder();
        bool inQuotes = false;

        foreach (char c in line)
        {
            if (c == '"')
            {
                inQuotes = !inQuotes;
                continue;
            }

            if (char.IsWhiteSpace(c) && !inQuotes)
            {
                // Only non-empty buffers are flushed, so runs of spaces never produce empty
                // tokens.
                if (sb.Length > 0)
                {
                    tokens.Add(sb.ToString());
                    sb.Clear();
                }
                continue;
            }

            sb.Append(c);
        }

        // Flushes the last token, which has no trailing whitespace to end it.
        if (sb.Length > 0)
            tokens.Add(sb.ToString());

        return tokens;
    }

    private static TerminalCommandResult Help(TerminalSession s, string[] args)
    {
        var sb = new StringBuilder();
        sb.AppendLine("Available commands:");
        // Each name is left-aligned and padded to 10 characters, so "hostname" (8 letters) gets
        // two spaces before its description. Arguments are ignored.
        foreach (var kv in Registry.OrderBy(k => k.Key))
            sb.AppendLine($"  {kv.Key,-10}{kv.Value.Description}");
        // Strips the newline left by the last AppendLine so the window does not show a blank line.
        return TerminalCommandResult.Text(sb.ToString().TrimEnd('\n', '\r'));
    }

    private static TerminalCommandResult Ls(TerminalSession s, string[] args)
    {
        string target = args.FirstOrDefault(a => !a.StartsWith("-")); // -a etc. are accepted but don't filter (no hidden files yet)
        // With no path argument, the working directory is listed.
        VfsNode node = string.IsNullOrEmpty(target) ? s.Cwd : s.Vfs.Resolve(s.Cwd, target);
        if (node == null)
            return TerminalCommandResult.Text($"ls: cannot access '{target}': No such file or directory");

        // A file target prints just its own name, like ls on a single file.
        if (!node.IsDirectory)
            return TerminalCommandResult.Text(node.Name);

        // Sorting on !IsDirectory puts directories (false) before files. Each group is then
        // ordered by name without regard to case, and directory names get a trailing slash. An
        // empty directory yields an empty string.
        var entries = node.Children.Values
            .OrderBy(n => !n.IsDirectory)
            .ThenBy(n => n.Name, StringComparer.OrdinalIgnoreCase)
            .Select(n => n.IsDirectory ? n.Name + "/" : n.Name);
        return TerminalCommandResult.Text(string.Join("  ", entries));
    }

    private static TerminalCommandResult Cd(TerminalSession s, string[] args)
    {
        // Without an argument, "~" resolves to the home directory.
        string target = args.Length > 0 ? args[0] : "~";
        VfsNode node = s.Vfs.Resolve(s.Cwd, target);
        if (node == null)
            return TerminalCommandResult.Text($"cd: {target}: No such file or directory");
        if (!node.IsDirectory)
            return TerminalCommandResult.Text($"cd: {target}: Not a directory");

        // The working directory changes only after both checks pass, so a failed cd leaves the
        // session where it was.
        s.Cwd = node;
        return TerminalCommandResult.Text("");
    }

    private static TerminalCommandResult Pwd(TerminalSession s, string[] args)
    {
        return TerminalCommandResult.Text(s.Cwd.GetPath());
    }

    /// <summary>
    /// Each argument is handled independently, so error lines and file contents interleave in
    /// argument order and one missing file does not stop the rest.
    /// </summary>
    private static TerminalCommandResult Cat(TerminalSession s, string[] args)
    {
        if (args.Length == 0)
            return TerminalCommandResult.Text("cat: missing file operand");

        var sb = new StringBuilder();
        foreach (string arg in args)
        {
            VfsNode node = s.Vfs.Resolve(s.Cwd, arg);
            if (node == null)
                sb.AppendLine($"cat: {arg}: No such file or directory");
            else if (node.IsDirectory)
                sb.AppendLine($"cat: {arg}: Is a directory");
            else
            {
                sb.Append(node.Content);
                // An empty file adds nothing, so it produces no blank line.
                if (node.Content.Length > 0 && !node.Content.EndsWith("\n"))
                    sb.AppendLine(); // keep the next prompt off the file's last line
            }
        }
        // TrimEnd removes every trailing newline, including several that end the last file.
        return TerminalCommandResult.Text(sb.ToString().TrimEnd('\n', '\r'));
    }

    /// <summary>
    /// Only the first argument is used, and the parent must already exist because intermediate
    /// directories are not created.
    /// </summary>
    private static TerminalCommandResult Mkdir(TerminalSession s, string[] args)
    {
        if (args.Length == 0)
            return TerminalCommandResult.Text("mkdir: missing operand");

        string path = args[0];
        // For example, "a/b" gives parent "a" and name "b", "x" gives an empty parent and "x", and
        // "/x" gives parent "/".
        string parentPath = VirtualFileSystem.GetParentPath(path, out string name);
        // An empty parent path means the name is relative to the working directory.
        VfsNode parent = string.IsNullOrEmpty(parentPath) ? s.Cwd : s.Vfs.Resolve(s.Cwd, parentPath);

        if (parent == null || !parent.IsDirectory)
            return TerminalCommandResult.Text($"mkdir: cannot create directory '{path}': No such file or directory");
        // Any existing child with that name blocks creation, whether it is a file or a directory.
        if (parent.Children.ContainsKey(name))
            return TerminalCommandResult.Text($"mkdir: cannot create directory '{name}': File exists");

        parent.AddDirectory(name);
        return TerminalCommandResult.Text("");
    }

    private static TerminalCommandResult Touch(TerminalSession s, string[] args)
    {
        if (args.Length == 0)
            return TerminalCommandResult.Text("touch: missing file operand");

        string path = args[0];
        string parentPath = VirtualFileSystem.GetParentPath(path, out string name);
        VfsNode parent = string.IsNullOrEmpty(parentPath) ? s.Cwd : s.Vfs.Resolve(s.Cwd, parentPath);

        if (parent == null || !parent.IsDirectory)
            return TerminalCommandResult.Text($"touch: cannot touch '{path}': No such file or directory");

        // An existing file or directory is left untouched, so its content is kept.
        if (!parent.Children.ContainsKey(name))
            parent.AddFile(name);

        return TerminalCommandResult.Text("");
    }

    private static TerminalCommandResult Rm(TerminalSession s, string[] args)
    {
        // Only the exact tokens "-r" and "-rf" enable recursion. Other dash tokens are still
        // skipped as targets but do not turn it on.
        bool recursive = args.Contains("-r") || args.Contains("-rf");
        // Only the first non-flag argument is removed.
        string target = args.FirstOrDefault(a => !a.StartsWith("-"));
        if (target == null)
            return TerminalCommandResult.Text("rm: missing operand");

        VfsNode node = s.Vfs.Resolve(s.Cwd, target);
        if (node == null)
            return TerminalCommandResult.Text($"rm: cannot remove '{target}': No such file or directory");
        // The root is the only node without a parent.
        if (node.Parent == null)
            return TerminalCommandResult.Text("rm: cannot remove root directory");
        if (node.IsDirectory && !recursive)
            return TerminalCommandResult.Text($"rm: cannot remove '{target}': Is a directory (use -r)");

        // Detaching from the parent drops the whole subtree at once. A working directory inside it
        // moves up to the parent, which is still in the tree.
        node.Parent.Children.Remove(node.Name);
        // Removal does not clear the detached node's Parent links, so this walk up from the
        // working directory still finds the removed node if it is an ancestor.
        for (VfsNode p = s.Cwd; p != null; p = p.Parent)
            if (p == node)
                s.Cwd = node.Parent;
        return TerminalCommandResult.Text("");
    }

    /// <summary>
    /// Only files can be copied; a directory source gets the same message as a missing one.
    /// </summary>
    private static TerminalCommandResult Cp(TerminalSession s, string[] args)
    {
        if (args.Length < 2)
            return TerminalCommandResult.Text("cp: missing file operand");

        VfsNode src = s.Vfs.Resolve(s.Cwd, args[0]);
        if (src == null || src.IsDirectory)
            return TerminalCommandResult.Text($"cp: cannot copy '{args[0]}': No such file");

        if (!TryResolveDestination(s, args[1], src.Name, out VfsNode destParent, out string destName))
            return TerminalCommandResult.Text($"cp: cannot create '{args[1]}': No such file or directory");

        // AddFile assigns by name, so an existing entry with the destination name is replaced by a
        // new node carrying the copied text.
        destParent.AddFile(destName, src.Content);
        return TerminalCommandResult.Text("");
    }

    /// <summary>
    /// Unlike cp, this moves directories as well as files, carrying their whole subtree.
    /// </summary>
    private static TerminalCommandResult Mv(TerminalSession s, string[] args)
    {
        if (args.Length < 2)
            return TerminalCommandResult.Text("mv: missing file operand");

        VfsNode src = s.Vfs.Resolve(s.Cwd, args[0]);
        if (src == null)
            return TerminalCommandResult.Text($"mv: cannot stat '{args[0]}': No such file or directory");

        if (!TryResolveDestination(s, args[1], src.Name, out VfsNode destParent, out string destName))
            return TerminalCommandResult.Text($"mv: cannot move to '{args[1]}': No such file or directory");

        // Refuses when the destination parent is the source or lies inside it. For example, mv a
        // a/b resolves to destParent a, which equals src. Without this check, the directory would
        // become its own descendant and drop out of the tree.
        for (VfsNode p = destParent; p != null; p = p.Parent)
            if (p == src)
                return TerminalCommandResult.Text($"mv: cannot move '{args[0]}' into itself");

        // The node is detached under its old name before renaming it, then re-attached under the
        // new one. The indexer assignment replaces any existing entry with the destination name.
        src.Parent.Children.Remove(src.Name);
        src.Name = destName;
        src.Parent = destParent;
        destParent.Children[destName] = src;
        return TerminalCommandResult.Text("");
    }

    // Shared by cp/mv: a destination can mean "put it inside this directory,
    // keeping name X" or "put it at exactly path X with a new name" - both
    // resolve to the same (destParent, destName) pair here.
    private static bool TryResolveDestination(TerminalSession s, string dstArg, string fallbackName,
        out VfsNode destParent, out string destName)
    {
        // An existing directory wins, so cp x.txt docs puts the file at docs/x.txt under its own
        // name.
        VfsNode asDir = s.Vfs.Resolve(s.Cwd, dstArg);
        if (asDir != null && asDir.IsDirectory)
        {
            destParent = asDir;
            destName = fallbackName;
            return true;
        }

        // Otherwise the last segment becomes the new name. For example, docs/new.txt gives parent
        // docs and name new.txt, provided docs resolves to a directory.
        string parentPath = VirtualFileSystem.GetParentPath(dstArg, out destName);
        destParent = string.IsNullOrEmpty(parentPath) ? s.Cwd : s.Vfs.Resolve(s.Cwd, parentPath);
        return destParent != null && destParent.IsDirectory;
    }

    private static TerminalCommandResult Echo(TerminalSession s, string[] args)
    {
        // Tokens are joined by single spaces, so echo a   b prints "a b", while spacing inside
        // quotes is kept.
        return TerminalCommandResult.Text(string.Join(" ", args));
    }

    private static TerminalCommandResult Clear(TerminalSession s, string[] args)
    {
        // Clearing is carried out by the caller; this only sets the flag.
        return new TerminalCommandResult { ClearScreen = true, Output = "" };
    }

    private static TerminalCommandResult History(TerminalSession s, string[] args)
    {
        var sb = new StringBuilder();
        // Numbering starts at 1. Because the controller records a line before running it, the
        // history command lists itself as the last entry.
        for (int i = 0; i < s.History.Count; i++)
            sb.AppendLine($"  {i + 1}  {s.History[i]}");
        return TerminalCommandResult.Text(sb.ToString().TrimEnd('\n', '\r'));
    }

    private static TerminalCommandResult Whoami(TerminalSession s, string[] args)
    {
        return TerminalCommandResult.Text(s.Username);
    }

    private static TerminalCommandResult Hostname(TerminalSession s, string[] args)
    {
        return TerminalCommandResult.Text(s.Hostname);
    }

    private static TerminalCommandResult Date(TerminalSession s, string[] args)
    {
        // Prints local time as abbreviated weekday and month, an unpadded day, 24-hour time and a
        // four-digit year, with names taken from the current culture.
        return TerminalCommandResult.Text(DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy"));
    }

    private static TerminalCommandResult Exit(TerminalSession s, string[] args)
    {
        // The caller destroys the window when it sees this flag.
        return new TerminalCommandResult { CloseWindow = true, Output = "" };
    }

    // --- Simulated (sim) commands: placeholder output, no real mechanics.

    private static TerminalCommandResult Nmap(TerminalSession s, string[] args)
    {
        // Without an argument, the target defaults to the loopback address; the port table is the
        // same for every target.
        string target = args.Length > 0 ? args[0] : "127.0.0.1";
        var sb = new StringBuilder();
        sb.AppendLine($"Starting simulated scan on {target}");
        sb.AppendLine("PORT     STATE  SERVICE");
        sb.AppendLine("22/tcp   open   ssh");
        sb.AppendLine("80/tcp   open   http");
        sb.AppendLine("443/tcp  open   https");
        sb.AppendLine("3306/tcp closed mysql");
        // Append instead of AppendLine leaves no trailing newline to trim.
        sb.Append("(simulated output - full scanning mechanics coming soon)");
        return TerminalCommandResult.Text(sb.ToString());
    }

    private static TerminalCommandResult Ssh(TerminalSession s, string[] args)
    {
        // Only the first argument is echoed; no connection is made.
        string target = args.Length > 0 ? args[0] : "user@host";
        return TerminalCommandResult.Text($"ssh: connecting to {target}...\nssh: connection simulated - remote shells aren't implemented yet");
    }

    private static TerminalCommandResult Scan(TerminalSession s, string[] args)
    {
        // Ignores its arguments and always returns the same host list.
        return TerminalCommandResult.Text(
            "Scanning local subnet...\n" +
            "192.168.1.1   router\n" +
            "192.168.1.12  corp-mail-01\n" +
            "192.168.1.14  corp-db-01\n" +
            "(simulated output)");
    }

    private static TerminalCommandResult Ping(TerminalSession s, string[] args)
    {
        string target = args.Length > 0 ? args[0] : "127.0.0.1";
        var sb = new StringBuilder();
        sb.AppendLine($"PING {target}: 56 data bytes");
        // Prints four replies with times 12, 15, 18 and 21 ms, from 12 + i * 3.
        for (int i = 0; i < 4; i++)
            sb.AppendLine($"64 bytes from {target}: icmp_seq={i} time={12 + i * 3}ms (simulated)");
        return TerminalCommandResult.Text(sb.ToString().TrimEnd('\n', '\r'));
    }

    private static TerminalCommandResult Whois(TerminalSession s, string[] args)
    {
        // Without an argument, the report names "unknown".
        string target = args.Length > 0 ? args[0] : "unknown";
        return TerminalCommandResult.Text(
            $"Simulated registry lookup for {target}\n" +
            "Organization: REDACTED CORP\n" +
            "Status: active\n" +
            "(simulated output)");
    }
}
