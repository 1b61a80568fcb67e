using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles loading a target scene through a middle "loading screen" scene,
/// reporting progress across the whole load (target scene doesnt activate until it hits 90%).
/// </summary>
public class SceneLoader : MonoBehaviour
{
    // callers subscribe: SceneLoader.Instance.OnProgressChanged += UpdateBar;
    public event Action<float> OnProgressChanged;

    // fires once the target scene has reached 90%, right before it is allowed to activate
    public event Action OnLoadReadyToActivate;

    // fires once the target scene has finished loading
    public event Action OnLoadComplete;

    [Tooltip("Name of the scene that shows the progress bar")]
    [SerializeField]
    private string loadingSceneName = "LoadingScreen";

    public static SceneLoader Instance { get; private set; }

    private string sceneToLoad;
    private AsyncOperation currentOperation;
    private bool waitingForActivation;

    private void Awake()
    {
        // one-instance
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Call this instead of SceneManager.LoadScene
    /// </summary>
    public void LoadScene(string sceneName)
    {
        sceneToLoad = sceneName;
        StartCoroutine(LoadLoadingScreenThenTarget());
    }

    private IEnumerator LoadLoadingScreenThenTarget()
    {
        // snaps to the loading scene
        SceneManager.LoadScene(loadingSceneName);

        // give the loaded scene a chance to start up
        yield return null;

        yield return StartCoroutine(LoadTargetScene());
    }

    private IEnumerator LoadTargetScene()
    {
        // loads the target scene with activation held back; once it reaches 0.9 activation is allowed, and OnLoadComplete fires when done
        currentOperation = SceneManager.LoadSceneAsync(sceneToLoad);
        currentOperation.allowSceneActivation = false;
        waitingForActivation = false;

        while (!currentOperation.isDone)
        {
            // 0 - 0.9 to 0 - 1
            float progress = Mathf.Clamp01(currentOperation.progress / 0.9f);

            OnProgressChanged?.Invoke(progress);

            if (currentOperation.progress >= 0.9f && !waitingForActivation)
            {
                waitingForActivation = true;
                OnProgressChanged?.Invoke(1f);
                OnLoadReadyToActivate?.Invoke();
                currentOperation.allowSceneActivation = true;
            }

            yield return null;
        }

        OnLoadComplete?.Invoke();
    }
}
