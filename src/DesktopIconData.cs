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

/// <summary>
/// Which window a desktop icon opens: a terminal, or a "Coming soon" placeholder.
/// </summary>
public enum DesktopWindowType
{
    Terminal,
    Placeholder
}
