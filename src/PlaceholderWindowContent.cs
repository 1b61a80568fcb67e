using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder body shown for apps that haven't been built yet.
/// </summary>
public class PlaceholderWindowContent : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text bodyText;
    [SerializeField] private Image accentImage;

    public void Setup(DesktopIconData data)
    {
        bodyText.text = data.label + "\n\nComing soon.";
        accentImage.color = data.color;
    }
}
