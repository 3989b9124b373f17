/*
 * Base class for scene-change effects. The enabled instance registers itself as current. Static
 * ChangeTo and Reload disable input and ask it to begin its effect, or load directly when none is
 * enabled. The subclass starts the load in BeginTransitionTo. When a scene finishes loading,
 * OnSceneLoaded resets the time scale, re-enables input and calls EndTransition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class Transition : MonoBehaviour
{
    public static Transition current { get; private set; }

    /// <summary>
    /// Set by Reload before BeginTransitionTo so the subclass can call ReloadScene instead of a
    /// normal load; the subclass clears it.
    /// </summary>
    protected bool reload;

    protected virtual void OnEnable()
    {
        current = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected virtual void OnDisable()
    {
        // Only clear current if it still points here, so disabling an older instance does not
        // unset a newer one.
        if (current == this) current = null;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    protected virtual void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Time scale is reset to 1 so the new scene runs at normal speed whatever the previous one
        // set.
        Time.timeScale = 1;
        Go.clearTweens();

        EnableInput();
        EndTransition();
    }

    protected abstract void BeginTransitionTo(string sceneName);
    protected abstract void EndTransition();

    protected void ReloadScene(string sceneName)
    {
        StartCoroutine(ReloadScene_Function(sceneName));
    }

    private static IEnumerator ReloadScene_Function(string sceneName)
    {
        int sceneCount = SceneManager.sceneCount;

        // With one loaded scene it is loaded again in single mode. With several, only the named
        // scene is unloaded and added back, then made active so new objects go into it.
        if (sceneCount == 1)
        {
            yield return SceneManager.LoadSceneAsync(sceneName);
        }
        else
        {
            yield return SceneManager.UnloadSceneAsync(sceneName);
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        }
    }

    public static void ChangeTo(Scene scene)
    {
        ChangeTo(scene.name);
    }

    public static void ChangeTo(string sceneName)
    {
        // Without an active transition the scene loads synchronously with no effect, and input is
        // never disabled.
        if (!current)
        {
            SceneManager.LoadScene(sceneName);
            return;
        }

        DisableInput();
        current.BeginTransitionTo(sceneName);
    }

    public static void Reload()
    {
        Go.clearTweens();

        string sceneName = SceneManager.GetActiveScene().name;
        
        if (!current)
        {
            // Reload is static, so the coroutine runs on the shared manager rather than on a
            // Transition instance.
            CoroutinesMananger.Start(ReloadScene_Function(sceneName));
            return;
        }

        DisableInput();
        current.reload = true;
        current.BeginTransitionTo(sceneName);
    }

    private static void DisableInput()
    {
        CoroutinesMananger.Start(SetInputEnabled(false));
    }
   
    private static void EnableInput()
    {
        CoroutinesMananger.Start(SetInputEnabled(true));
    }

    private static IEnumerator SetInputEnabled(bool enable)
    {
        // The change waits one frame, so it takes effect on the next frame rather than during the
        // call that requested it.
        yield return null;

        foreach(var eventSystem in FindObjectsOfType<UnityEngine.EventSystems.EventSystem>())
        {
            eventSystem.enabled = enable;
        }

        Debug.LogWarning("Transition should be able to disable and enable input");
    }
}
