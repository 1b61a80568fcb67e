/*
 * Drives TerminalCommands.Execute through one TerminalSession over a fresh VirtualFileSystem and
 * compares the exact Output text, plus the ClearScreen and CloseWindow flags. xUnit builds a new
 * class instance for each Fact, so every test starts in /home/player beside notes.txt, readme.txt
 * and targets.txt. Within a test the calls share the session, so effects of cd and mkdir carry
 * forward and the order of assertions matters.
 */
using Xunit;

public class TerminalCommandsTests
{
    private readonly TerminalSession session = new TerminalSession(new VirtualFileSystem());

    /// <summary>
    /// Keeps only Output; tests that check the flags call Execute directly.
    /// </summary>
    private string Run(string line) => TerminalCommands.Execute(session, line).Output;

    [Fact]
    public void FileCommandsWorkOnTheFilesystem()
    {
        Assert.Equal("/home/player", Run("pwd"));
        Assert.Equal("notes.txt  readme.txt  targets.txt", Run("ls"));
        Assert.Equal("", Run("mkdir \"my docs\""));
        Assert.Equal("", Run("touch \"my docs/a.txt\""));
        // Copying into an existing directory keeps the source name, as the listing of "my docs"
        // below shows.
        Assert.Equal("", Run("cp readme.txt \"my docs\""));
        Assert.Equal("", Run("mv \"my docs/a.txt\" \"my docs/b.txt\""));
        Assert.Equal("", Run("cd \"my docs\""));
        Assert.Equal("/home/player/my docs", Run("pwd"));
        Assert.Equal("b.txt  readme.txt", Run("ls"));
        Assert.Equal("Welcome to GameOS.\nType 'help' to see available commands.", Run("cat readme.txt"));
        // A missing file is reported and later arguments are still printed, in order and joined by
        // a newline.
        Assert.Equal("cat: gone.txt: No such file or directory\nWelcome to GameOS.\nType 'help' to see available commands.", Run("cat gone.txt readme.txt"));
        Assert.Equal("", Run("cd .."));
        // Without -r, rm refuses directories; the next line removes the tree.
        Assert.Equal("rm: cannot remove 'my docs': Is a directory (use -r)", Run("rm \"my docs\""));
        Assert.Equal("", Run("rm -r \"my docs\""));
        Assert.Equal("ls: cannot access 'my docs': No such file or directory", Run("ls \"my docs\""));
    }

    [Fact]
    public void OtherCommandsAnswer()
    {
        Assert.StartsWith("Available commands:\n  cat       print file contents", Run("help"));
        Assert.Equal("hello world", Run("echo hello \"world\""));
        Assert.Equal("player", Run("whoami"));
        Assert.Equal("gameos", Run("hostname"));
        Assert.Matches(@"^\w{3} \w{3} \d{1,2} \d\d:\d\d:\d\d \d{4}$", Run("date"));
        Assert.Contains("22/tcp   open   ssh", Run("nmap 10.1.1.1"));
        Assert.StartsWith("ssh: connecting to root@box...", Run("ssh root@box"));
        Assert.Contains("192.168.1.14  corp-db-01", Run("scan"));
        Assert.EndsWith("64 bytes from box: icmp_seq=3 time=21ms (simulated)", Run("ping box"));
        Assert.StartsWith("Simulated registry lookup for example.org", Run("whois example.org"));
        // Command names are case-sensitive.
        Assert.Equal("LS: command not found", Run("LS"));
        // Execute does not record lines itself, so History is filled by hand; the listing numbers
        // entries from 1.
        session.History.AddRange(new[] { "whoami", "history" });
        Assert.Equal("  1  whoami\n  2  history", Run("history"));
        Assert.True(TerminalCommands.Execute(session, "clear").ClearScreen);
        Assert.True(TerminalCommands.Execute(session, "exit").CloseWindow);
    }

    [Fact]
    public void QuotesJoinWordsAndAreDropped()
    {
        // A quote inside a word joins it to the quoted text: a"b c" becomes the single argument
        // "ab c".
        Assert.Equal("ab c", Run("echo a\"b c\""));
        // An unclosed quote runs to the end of the line and keeps its inner spacing.
        Assert.Equal("open  to the end", Run("echo \"open  to the end"));
        Assert.Equal("", Run("echo \"\""));
    }

    [Fact]
    public void PathsResolveHomeDotAndDotDot()
    {
        // Trace: ~ gives /home/player, the two .. steps give /home and then /, etc gives /etc, and
        // ./ changes nothing.
        Assert.Equal("", Run("cd ~/../../etc/./"));
        Assert.Equal("/etc", Run("pwd"));
        // At the root, .. stays at /.
        Assert.Equal("", Run("cd /.."));
        Assert.Equal("/", Run("pwd"));
        // A path that continues through a file reads as missing; only a file as the last component
        // gives "Not a directory". Both errors echo the path as typed.
        Assert.Equal("cd: ~/readme.txt/x: No such file or directory", Run("cd ~/readme.txt/x"));
        Assert.Equal("cd: ~/readme.txt: Not a directory", Run("cd ~/readme.txt"));
        // With no argument, cd returns home.
        Run("cd");
        Assert.Equal("/home/player", Run("pwd"));
    }

    [Fact]
    public void PromptShowsHomeAsTilde()
    {
        Assert.Equal("player@gameos:~$ ", session.GetPrompt());
        Run("mkdir docs");
        Run("cd docs");
        Assert.Equal("player@gameos:~/docs$ ", session.GetPrompt());
        // /home/player2 starts with the home path's text, yet the prompt shows it in full, so ~
        // replaces only whole path components.
        Run("mkdir /home/player2");
        Run("cd /home/player2");
        Assert.Equal("player@gameos:/home/player2$ ", session.GetPrompt());
    }

    [Fact]
    public void CreatingCommandsRefuseMissingParentsAndClashes()
    {
        Assert.Equal("mkdir: missing operand", Run("mkdir"));
        Assert.Equal("mkdir: cannot create directory 'no/new': No such file or directory", Run("mkdir no/new"));
        Assert.Equal("mkdir: cannot create directory 'notes.txt': File exists", Run("mkdir notes.txt"));
        Assert.Equal("touch: cannot touch 'no/a': No such file or directory", Run("touch no/a"));
        // Touching an existing file keeps its contents.
        Run("touch readme.txt");
        Assert.StartsWith("Welcome", Run("cat readme.txt"));
        Assert.Equal("cp: missing file operand", Run("cp readme.txt"));
        Assert.Equal("cp: cannot copy '/etc': No such file", Run("cp /etc x"));
        Assert.Equal("cp: cannot create 'no/x': No such file or directory", Run("cp readme.txt no/x"));
        Assert.Equal("mv: cannot stat 'gone': No such file or directory", Run("mv gone x"));
        Assert.Equal("mv: cannot move to 'no/x': No such file or directory", Run("mv readme.txt no/x"));
    }

    [Fact]
    public void MoveIntoItselfAndRemovingTheRootAreRefused()
    {
        Run("mkdir a");
        Run("mkdir a/b");
        // Moving a directory into its own descendant is refused, and the listing below shows a
        // unchanged.
        Assert.Equal("mv: cannot move 'a' into itself", Run("mv a a/b"));
        Assert.Equal("b/", Run("ls a"));
        Assert.Equal("rm: cannot remove root directory", Run("rm -r /"));
        Assert.Equal("rm: missing operand", Run("rm -r"));
        Assert.Equal("rm: cannot remove 'gone': No such file or directory", Run("rm gone"));
    }
}
