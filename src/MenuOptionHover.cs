using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer enter and click events to MainMenuController.
/// Attach to each MenuOption object — no need to set up EventTriggers.
/// </summary>
public class MenuOptionHover : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    [SerializeField]
    private int index;

    [SerializeField]
    private MainMenuController controller;

    private void Reset()
    {
        controller = GetComponentInParent<MainMenuController>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        controller.SetSelectedIndex(index);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        controller.SetSelectedIndex(index);
        controller.ActivateSelected();
    }
}
