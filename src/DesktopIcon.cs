using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A single desktop icon. Displays a monogram on a colored rounded square over a label,
/// and fires its callback on double-click to open the window it represents.
/// </summary>
public class DesktopIcon : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Image background;
    [SerializeField] private TMPro.TMP_Text monogramText;
    [SerializeField] private TMPro.TMP_Text labelText;

    private DesktopIconData data;
    private Action<DesktopIconData> onOpen;

    public void Setup(DesktopIconData iconData, Action<DesktopIconData> openCallback)
    {
        data = iconData;
        onOpen = openCallback;

        background.color = data.color;
        monogramText.text = data.monogram;
        labelText.text = data.label;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount >= 2)
        {
            onOpen?.Invoke(data);
        }
    }
}
