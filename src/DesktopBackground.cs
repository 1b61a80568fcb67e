/*
 * Opens the desktop context menu at the pointer when the empty desktop is right-clicked, passing
 * the press camera so the menu can convert screen to canvas coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles right-clicks on the empty desktop canvas.
/// </summary>
public class DesktopBackground : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private DesktopContextMenu contextMenu;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Left and middle clicks end here, so only a right-click opens the menu.
        if (eventData.button != PointerEventData.InputButton.Right)
        {
            return;
        }

        contextMenu.Show(eventData.position, eventData.pressEventCamera);
    }
}
