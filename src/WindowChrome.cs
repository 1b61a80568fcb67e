using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wires the close button on a window's title bar to destroy the whole window root.
/// </summary>
public class WindowChrome : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text titleText;
    [SerializeField] private Button closeButton;

    private WindowManager windowManager;
    private GameObject windowRoot;

    public void Configure(WindowManager manager, GameObject root)
    {
        windowManager = manager;
        windowRoot = root;
        closeButton.onClick.AddListener(() => windowManager.CloseWindow(windowRoot));
    }

    public void SetTitle(string title) => titleText.text = title;
}
