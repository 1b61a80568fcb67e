/*
 * Shows one of an Inspector-set list of wallpaper sprites on a background image and remembers the
 * choice in PlayerPrefs. Start restores the saved index, and Apply switches the sprite, updates
 * CurrentIndex and saves the index immediately. The context menu reads Wallpapers and CurrentIndex
 * to build its list and calls Apply when an item is picked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the list of selectable wallpapers and applies/persists the chosen one.
/// </summary>
public class WallpaperManager : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private WallpaperOption[] wallpapers;

    private const string PrefsKey = "SelectedWallpaperIndex";

    public WallpaperOption[] Wallpapers => wallpapers;
    public int CurrentIndex { get; private set; }

    private void Start()
    {
        int savedIndex = PlayerPrefs.GetInt(PrefsKey, 0);
        // Clamping keeps a saved index usable after the list shrinks: saved 5 with three
        // wallpapers applies index 2. With an empty list the clamp yields -1, which Apply ignores.
        Apply(Mathf.Clamp(savedIndex, 0, wallpapers.Length - 1));
    }

    public void Apply(int index)
    {
        if (index < 0 || index >= wallpapers.Length)
        {
            return;
        }

        CurrentIndex = index;
        backgroundImage.sprite = wallpapers[index].sprite;
        // Saving on every call means the choice persists even if the app exits without a normal
        // shutdown.
        PlayerPrefs.SetInt(PrefsKey, index);
        PlayerPrefs.Save();
    }
}

[Serializable]
public struct WallpaperOption
{
    public string name;
    public Sprite sprite;

    public WallpaperOption(string name, Sprite sprite)
    {
        this.name = name;
        this.sprite = sprite;
    }
}
