using System.Collections.Generic;
using System.Linq;

// The in-game "machine" the player navigates with terminal commands. Pure data
// + logic - no GameObjects - because each running terminal window needs its
// own shared view of this same tree (see TerminalSession).
public class VfsNode
{
    public string Name;
    public bool IsDirectory;
    public string Content;                             // file contents; unused for directories
    public VfsNode Parent;
    public Dictionary<string, VfsNode> Children;       // null for files

    /// <summary>
    /// Only directories get a Children map, so AddDirectory and AddFile must be called on
    /// directories only.
    /// </summary>
    public VfsNode(string name, bool isDirectory, VfsNode parent, string content = "")
    {
        Name = name;
        IsDirectory = isDirectory;
        Parent = parent;
        Content = content;
        Children = isDirectory ? new Dictionary<string, VfsNode>() : null;
    }

    public VfsNode AddDirectory(string name)
    {
        var node = new VfsNode(name, true, this);
        // Assigning by key replaces any existing child of the same name, along with its subtree.
        Children[name] = node;
        return node;
    }

    public VfsNode AddFile(string name, string content = "")
    {
        var node = new VfsNode(name, false, this, content);
        Children[name] = node;
        return node;
    }

    /// <summary>
    /// Walks up to the root, whose empty name is left out: the seeded home gives "/home/player".
    /// </summary>
    public string GetPath()
    {
        if (Parent == null)
            return "/";

        var parts = new List<string>();
        VfsNode cur = this;
        while (cur.Parent != null)
        {
            parts.Add(cur.Name);
            cur = cur.Parent;
        }
        parts.Reverse();
        return "/" + string.Join("/", parts);
    }
}

public class VirtualFileSystem
{
    public VfsNode Root { get; private set; }
    public VfsNode Home { get; private set; }

    public VirtualFileSystem()
    {
        // The root has an empty name and no parent. A null Parent is what marks the root
        // elsewhere.
        Root = new VfsNode("", true, null);

        // A small, plausibly "hacked into" home directory to start a session in.
        var home = Root.AddDirectory("home").AddDirectory("player");
        home.AddFile("readme.txt", "Welcome to GameOS.\nType 'help' to see available commands.\n");
        home.AddFile("notes.txt", "");
        home.AddFile("targets.txt", "192.168.1.12 - corp-mail-01\n192.168.1.14 - corp-db-01\n10.0.0.5    - unknown\n");

        Root.AddDirectory("etc").AddFile("hostname", "gameos\n");
        Root.AddDirectory("var").AddDirectory("log").AddFile("auth.log", "[auth] session opened for user player\n[auth] simulated environment initialized\n");
        Root.AddDirectory("bin");

        Home = home;
    }

    // Resolves `path` against `cwd`, supporting absolute paths, `~`, `.`, and
    // `..`. Returns null if any segment doesn't exist or isn't a directory.
    public VfsNode Resolve(VfsNode cwd, string path)
    {
        // An empty path means the working directory itself.
        if (string.IsNullOrEmpty(path))
            return cwd;

        VfsNode current;
        if (path.StartsWith("/"))
        {
            current = Root;
        }
        else if (path.StartsWith("~"))
        {
            current = Home;
            // "~/docs" becomes "/docs", whose leading slash the split drops, so it resolves under
            // Home.
            path = path.Length > 1 ? path.Substring(1) : "";
        }
        else
        {
            current = cwd;
        }

        // Empty segments are removed, so "a//b" and a trailing slash act like "a/b".
        foreach (string segment in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            if (current == null)
                return null;

            if (segment == ".")
                continue;
            if (segment == "..")
            {
                // ".." at the root stays at the root.
                current = current.Parent ?? Root;
                continue;
            }

            // A file in the middle of a path, as in "readme.txt/x", fails here.
            if (!current.IsDirectory || current.Children == null)
                return null;
            if (!current.Children.TryGetValue(segment, out VfsNode next))
                return null;

            current = next;
        }

        return current;
    }

    // Splits "dir/sub/file.txt" into its parent path and leaf name. If there's
    // no "/" at all, the parent path is empty and `leaf` is the whole string.
    public static string GetParentPath(string path, out string leaf)
    {
        // Trailing slashes are dropped first so "docs/" names docs. "a/b.txt" gives "a" and
        // "b.txt"; "/x" gives "/" and "x".
        path = path.TrimEnd('/');
        int lastSlash = path.LastIndexOf('/');
        if (lastSlash < 0)
        {
            leaf = path;
            return "";
        }
        leaf = path.Substring(lastSlash + 1);
        string parent = path.Substring(0, lastSlash);
        return string.IsNullOrEmpty(parent) ? "/" : parent;
    }
}
