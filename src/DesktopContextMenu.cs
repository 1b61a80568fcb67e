/*
 * Builds and places a right-click menu listing the wallpapers held by WallpaperManager. Show
 * rebuilds one button per wallpaper, marks the current one, then forces a layout pass so the
 * panel's size is known before it is clamped inside the canvas at the pointer position. Picking an
 * item applies that wallpaper and hides the menu, and a full-area blocker button hides it on any
 * outside click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Right-click menu on the desktop. Lists wallpapers for quick switching.
/// </summary>
public class DesktopContextMenu : MonoBehaviour
{
    [SerializeField] private GameObject root;
    [SerializeField] private RectTransform menuPanel;
    [SerializeField] private RectTransform wallpaperListContainer;
    [SerializeField] private GameObject menuItemPrefab;
    [SerializeField] private Button blockerButton;
    [SerializeField] private WallpaperManager wallpaperManager;

    private readonly List<GameObject> spawnedItems = new List<GameObject>();

    private void Awake()
    {
        // The menu starts hidden, and the blocker is wired once here so repeated Show calls don't
        // stack duplicate listeners.
        root.SetActive(false);
        blockerButton.onClick.AddListener(Hide);
    }

    public void Show(Vector2 screenPosition, Camera eventCamera)
    {
        RebuildItems();
        root.SetActive(true);

        // Force a layout pass so menuPanel.rect.size reflects the rebuilt item list
        // before we clamp against it.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(menuPanel);

        // The root's own rect serves as both the coordinate space for the pointer and the bounds
        // the panel is kept inside.
        var canvasRect = (RectTransform)root.transform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect, screenPosition, eventCamera, out Vector2 localPoint);

        menuPanel.anchoredPosition = ClampToParent(canvasRect, localPoint);
        // Moving the panel last among its siblings draws it above everything else under the same
        // parent.
        menuPanel.SetAsLastSibling();
    }

    public void Hide() => root.SetActive(false);

    private void RebuildItems()
    {
        foreach (GameObject item in spawnedItems)
        {
            // Destroy waits for the frame's end; hidden now, the old item drops out of the layout pass below.
            item.SetActive(false);
            Destroy(item);
        }
        spawnedItems.Clear();

        WallpaperOption[] wallpapers = wallpaperManager.Wallpapers;
        for (int i = 0; i < wallpapers.Length; i++)
        {
            // C# for-loops share one i across iterations, so without this copy every button's
            // callback would see the final value of i.
            int captured = i;
            GameObject item = Instantiate(menuItemPrefab, wallpaperListContainer);
            var label = item.GetComponentInChildren<TMPro.TMP_Text>();
            bool isCurrent = captured == wallpaperManager.CurrentIndex;
            // The current wallpaper gets a bullet and the others get three spaces, so the names
            // still line up in a column.
            label.text = isCurrent ? "• " + wallpapers[captured].name : "   " + wallpapers[captured].name;
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                wallpaperManager.Apply(captured);
                Hide();
            });
            spawnedItems.Add(item);
        }
    }

    /// <summary>
    /// The bounds assume the panel's position marks its top-left corner. With a canvas spanning x
    /// from -960 to 960 and a 300-wide panel, maxX is 660, so a click at x 800 lands at 660. For y
    /// from -540 to 540 and a 400-tall panel, minY is -140.
    /// </summary>
    private Vector2 ClampToParent(RectTransform parent, Vector2 desired)
    {
        Rect bounds = parent.rect;
        Vector2 size = menuPanel.rect.size;

        float minX = bounds.xMin;
        // Max and Min keep each range non-empty when the panel is bigger than the canvas, pinning
        // it to the left and top edges instead.
        float maxX = Mathf.Max(minX, bounds.xMax - size.x);
        float maxY = bounds.yMax;
        float minY = Mathf.Min(maxY, bounds.yMin + size.y);

        return new Vector2(
            Mathf.Clamp(desired.x, minX, maxX),
            Mathf.Clamp(desired.y, minY, maxY)
        );
    }
}
