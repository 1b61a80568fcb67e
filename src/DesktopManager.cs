/*
 * Fills the icon grid when the desktop scene starts, one icon per entry of a fixed list built in
 * code, and hands each icon WindowManager.OpenWindow as its double-click callback. Each entry
 * pairs a label, a short monogram and a tile colour with a window type. Only the first entry opens
 * a terminal, and every other entry opens a placeholder window that shows its label and colour.
 */
using UnityEngine;

/// <summary>
/// Builds the icon grid on the desktop and spawns windows on double-click.
/// The icon list is built in code rather than serialized as assets.
/// </summary>
public class DesktopManager : MonoBehaviour
{
    [SerializeField] private RectTransform iconGrid;
    [SerializeField] private GameObject iconPrefab;
    [SerializeField] private WindowManager windowManager;

    /// <summary>
    /// These are written as 0–255 Color32 values and converted implicitly to float Color when
    /// stored.
    /// </summary>
    private static readonly Color TerminalColor   = new Color32(30, 30, 30, 255);
    private static readonly Color ChatColor       = new Color32(124, 92, 252, 255);
    private static readonly Color OrbitChatColor  = new Color32(139, 92, 246, 255);
    private static readonly Color NeonTalkColor   = new Color32(34, 197, 94, 255);
    private static readonly Color QuickMsgColor   = new Color32(59, 130, 246, 255);
    private static readonly Color VibeChatColor   = new Color32(99, 102, 241, 255);
    private static readonly Color FaceboxColor    = new Color32(59, 95, 224, 255);
    private static readonly Color GoogleColor     = new Color32(74, 120, 208, 255);
    private static readonly Color DiscordColor    = new Color32(88, 101, 242, 255);
    private static readonly Color RedditorColor   = new Color32(255, 69, 0, 255);

    /// <summary>
    /// A fresh array is built on each call. Its order is the order the icons are instantiated, and
    /// so their sibling order under iconGrid.
    /// </summary>
    private DesktopIconData[] BuildIcons() => new[]
    {
        new DesktopIconData("Terminal",   ">_", TerminalColor,  DesktopWindowType.Terminal),
        new DesktopIconData("Chat",       "C",  ChatColor,      DesktopWindowType.Placeholder),
        new DesktopIconData("Orbit Chat", "OC", OrbitChatColor, DesktopWindowType.Placeholder),
        new DesktopIconData("NeonTalk",   "NT", NeonTalkColor,  DesktopWindowType.Placeholder),
        new DesktopIconData("QuickMsg",   "QM", QuickMsgColor,  DesktopWindowType.Placeholder),
        new DesktopIconData("Vibe Chat",  "VC", VibeChatColor,  DesktopWindowType.Placeholder),
        new DesktopIconData("Facebox",    "F",  FaceboxColor,   DesktopWindowType.Placeholder),
        new DesktopIconData("Google",     "G",  GoogleColor,    DesktopWindowType.Placeholder),
        new DesktopIconData("Discord",    "D",  DiscordColor,   DesktopWindowType.Placeholder),
        new DesktopIconData("Redditor",   "R",  RedditorColor,  DesktopWindowType.Placeholder),
    };

    private void Start()
    {
        // This runs in Start rather than Awake, so windowManager has already run its Awake and
        // created its shared file system before any icon can open a window.
        foreach (DesktopIconData iconData in BuildIcons())
        {
            GameObject iconObject = Instantiate(iconPrefab, iconGrid);
            var icon = iconObject.GetComponent<DesktopIcon>();
            // The callback is a method-group delegate bound to this WindowManager instance, so a
            // double-click goes straight to OpenWindow with the icon's data.
            icon.Setup(iconData, windowManager.OpenWindow);
        }
    }
}
