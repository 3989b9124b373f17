/*
 * Fades a full-screen image to opaque before loading a scene and back to transparent after it.
 * BeginTransitionTo and EndTransition set the start and end alpha and start Interpolate, which
 * moves the alpha every frame and calls OnFinished on arrival. After closing, OnFinished reloads
 * or loads the stored scene; after opening, it hides the image. DontDestroyOnLoad keeps the object
 * alive across the load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class TransitionFade : Transition
{
    public UnityEngine.UI.RawImage image;
    public AudioClip fadeSound;
    private float value;
    private float target;
    private bool closing;
    private string sceneName;

	public float duration = 2.0f;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		image.enabled = true;
		// The image component stays enabled, but its object is hidden until BeginTransitionTo
		// shows it.
		image.gameObject.SetActive(false);
	}

	IEnumerator Interpolate(float startDelay = 0.0f)
	{
        if (startDelay > 0.0f)
        {
            yield return new WaitForSeconds(startDelay);
        } 
        else
        {
            // With no delay it still waits one frame before the first step.
            yield return null;
        }

		Color color = image.color;

		for (;;)
		{
			// The step is unscaled delta divided by duration, so a full fade takes duration
			// seconds at any time scale; at 60 fps with duration 2, each step is about 0.0083.
			// MoveTowards returns the target exactly once within one step, so the equality check
			// below is reached.
			value = color.a = Mathf.MoveTowards(value, target, Time.unscaledDeltaTime / duration);
			image.color = color;

			if (value == target)
			{
				OnFinished();
				break;
			}

			yield return null;
		}
	}

	public void OnFinished()
	{
        if (closing)
        {
            if (reload)
            {
                // Cleared before reloading, so the next closing transition does a normal load
                // unless reload is set again.
                reload = false;
                ReloadScene(sceneName);
            } 
            else
            {
                SceneManager.LoadSceneAsync(sceneName);
            }
        }
        else
        {
            image.gameObject.SetActive(false);
        }
	}

    protected override void OnEnable()
    {
        StartCoroutine(OnEnabled_Delayed());
    }

    private IEnumerator OnEnabled_Delayed()
    {
        // Delays the base enable logic by half a second of scaled time.
        yield return new WaitForSeconds(0.5f);
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // Only the instance that is current runs the base disable logic.
        if (current != this)
        {
            return;
        }

        base.OnDisable();
    }

    protected override void BeginTransitionTo(string sceneName)
    {
        value = 0.0f;
        target = 1.0f;
        closing = true;
        image.gameObject.SetActive(true);
        this.sceneName = sceneName;

        StartCoroutine(Interpolate(0.0f));
        
        if (fadeSound)
        {
            GetComponent<AudioSource>().PlayOneShot(fadeSound);
        }
    }

    protected override void EndTransition()
    {
        closing = false;
        value = 1.0f;
        target = 0.0f;

        StartCoroutine(Interpolate(0.2f));

        if (fadeSound)
        {
            GetComponent<AudioSource>().PlayOneShot(fadeSound);
        }
    }
}
