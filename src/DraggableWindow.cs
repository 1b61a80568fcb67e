/*
 * Drags a window by its title bar and asks WindowManager to raise it on any press. Configure must
 * run before the first press, since OnPointerDown uses the manager it stores.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets the user drag a window by its title bar, and raises it to the top on any press.
/// </summary>
public class DraggableWindow : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler
{
    [SerializeField] private RectTransform windowRect;

    private WindowManager windowManager;
    private Vector2 dragOffset;

    public void Configure(WindowManager manager)
    {
        windowManager = manager;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        windowManager.BringToFront(windowRect);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var parent = windowRect.parent as RectTransform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parent, eventData.position, eventData.pressEventCamera, out Vector2 localPoint);
        // The offset is taken in the parent's local space so the point grabbed stays under the
        // cursor: grabbing 40 units right of the window's position gives an offset of -40 in x.
        dragOffset = windowRect.anchoredPosition - localPoint;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var parent = windowRect.parent as RectTransform;
        // If the conversion fails, the move is skipped for that frame and the window keeps its
        // last position.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parent, eventData.position, eventData.pressEventCamera, out Vector2 localPoint))
        {
            windowRect.anchoredPosition = localPoint + dragOffset;
        }
    }
}
