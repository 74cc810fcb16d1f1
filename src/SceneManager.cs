/*
 * Loads numbered scenes additively beside the persistent one, unloading the scene loaded before,
 * and reports progress through UnityEvents. BeginLoadScene raises OnBeginSceneLoading and starts
 * the load. The first load to finish raises OnInitialSceneLoaded, and later ones raise
 * OnSceneLoaded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class SceneManager : MonoSingleton<SceneManager>
{
    public enum Scenes
    {
        Main,
        Scene1,
        Scene2,
        Scene3,
        Scene4,
        Noof
    }

    public UnityEvent OnBeginSceneLoading;
    public UnityEvent OnSceneLoaded;
    public UnityEvent OnInitialSceneLoaded;
    public SceneUnlockedEvent OnSceneUnlocked = new SceneUnlockedEvent();

    bool sceneLoaded;
    bool initialSceneLoaded;
    /// <summary>
    /// Build index of the scene added last, or -1 before any load, which means there is nothing to
    /// unload.
    /// </summary>
    int lastSceneLoaded = -1;

    /// <summary>
    /// True until the first load finishes, and again from each unload until its replacement has
    /// finished.
    /// </summary>
    public bool IsSceneLoading
    {
        get { return !sceneLoaded; }
    }

    void Start()
    {
      
    }

    // Global events
    public void BeginLoadScene(int sceneIndex)
    {
        OnBeginSceneLoading.Invoke();

        Debug.Log("Loading Scene Index: " + sceneIndex);

        StartCoroutine(LoadScene(sceneIndex));
    }

    IEnumerator LoadScene(int sceneIndex)
    {
        // The previous scene is unloaded by its build index before the next one is added, so only
        // one numbered scene stays loaded.
        if (lastSceneLoaded != -1)
        {
            UnityEngine.SceneManagement.SceneManager.UnloadScene(lastSceneLoaded);
            sceneLoaded = false;
        }

        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneIndex, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        async.allowSceneActivation = true;

        while (!async.isDone)
        {
            yield return null;
        }

        Debug.Log("Loading Complete");

        lastSceneLoaded = sceneIndex;

        // The very first load raises only the initial event, not OnSceneLoaded.
        if (!initialSceneLoaded)
        {
            initialSceneLoaded = true;
            sceneLoaded = true;
            OnInitialSceneLoaded.Invoke();
        }
        else if (!sceneLoaded)
        {
            sceneLoaded = true;
            OnSceneLoaded.Invoke();
        }

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// An event that carries an int argument.
    /// </summary>
    public class SceneUnlockedEvent : UnityEvent<int> { }
}
