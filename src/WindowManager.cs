/*
 * Creates windows for desktop icons and owns their file system, ordering and closing. OpenWindow
 * picks the terminal or placeholder prefab, places it in a cascade, configures its title bar and
 * drag handler, and then either hands a terminal the shared file system or sets up placeholder
 * content. Dragging and close buttons call back into BringToFront and CloseWindow.
 */
using UnityEngine;

/// <summary>
/// Spawns and owns windows opened from the desktop. All terminal windows are initialized
/// with one shared <see cref="VirtualFileSystem"/> created once per desktop session.
/// </summary>
public class WindowManager : MonoBehaviour
{
    [SerializeField] private RectTransform windowLayer;
    [SerializeField] private GameObject terminalWindowPrefab;
    [SerializeField] private GameObject placeholderWindowPrefab;

    private static readonly Vector2 BaseSpawnPosition = new Vector2(-260f, -60f);
    private static readonly Vector2 SpawnCascadeOffset = new Vector2(28f, -28f);
    private const int MaxCascadeSteps = 8;

    /// <summary>
    /// Created once in Awake and passed to every terminal, so all terminal windows in this scene
    /// work on the same file system.
    /// </summary>
    private VirtualFileSystem vfs;
    /// <summary>
    /// This only grows; closing windows doesn't rewind the cascade.
    /// </summary>
    private int spawnCount;

    private void Awake()
    {
        vfs = new VirtualFileSystem();
    }

    public void OpenWindow(DesktopIconData data)
    {
        GameObject prefab = data.windowType == DesktopWindowType.Terminal
            ? terminalWindowPrefab
            : placeholderWindowPrefab;

        GameObject windowObject = Instantiate(prefab, windowLayer);
        var rectTransform = (RectTransform)windowObject.transform;

        // Cascade successive windows slightly so they don't stack exactly on top of each other.
        rectTransform.anchoredPosition = BaseSpawnPosition + SpawnCascadeOffset * (spawnCount % MaxCascadeSteps);
        // The fifth window, with spawnCount 4, lands at (-148, -172). The ninth wraps back to the
        // base position, since 8 % 8 is 0.
        spawnCount++;

        // Chrome and drag components are used without null checks, so both window prefabs must
        // contain them.
        var chrome = windowObject.GetComponentInChildren<WindowChrome>();
        chrome.Configure(this, windowObject);
        chrome.SetTitle(data.label);

        var draggable = windowObject.GetComponentInChildren<DraggableWindow>();
        draggable.Configure(this);

        var terminal = windowObject.GetComponentInChildren<TerminalController>();
        if (terminal != null)
        {
            terminal.Initialize(vfs);
        }

        var placeholder = windowObject.GetComponentInChildren<PlaceholderWindowContent>();
        if (placeholder != null)
        {
            placeholder.Setup(data);
        }

        // Sibling order decides draw order, so the new window is drawn above the existing ones.
        rectTransform.SetAsLastSibling();
    }

    public void BringToFront(RectTransform window) => window.SetAsLastSibling();

    /// <summary>
    /// Destroying the root removes the whole window, and its components and listeners go with it.
    /// </summary>
    public void CloseWindow(GameObject window) => Destroy(window);
}
