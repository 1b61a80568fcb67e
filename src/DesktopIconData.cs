using UnityEngine;

/// <summary>
/// [Serializable] so built-in icon descriptors don't need to be stored as Inspector assets.
/// </summary>
[System.Serializable]
public class DesktopIconData
{
    public string label;
    public string monogram;
    public Color color;
    public DesktopWindowType windowType;

    public DesktopIconData(string label, string monogram, Color color, DesktopWindowType windowType)
    {
        this.label = label;
        this.monogram = monogram;
        this.color = color;
        this.windowType = windowType;
    }
}
