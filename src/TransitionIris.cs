/*
 * Plays an iris transition by driving a float property on a shader material shown on a full-screen
 * image. BeginTransitionTo closes the iris from the open value to zero and records the scene.
 * EndTransition opens it again after a short real-time delay. Interpolate steps the value every
 * frame and calls OnFinished, which loads or reloads the scene after closing and hides the image
 * after opening. PreserveAspect runs every frame and stretches the image along the shorter screen
 * axis.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class TransitionIris : Transition
{
    public UnityEngine.UI.RawImage image;
    public Shader shader;
    public string property;
    public float duration;
    public bool preserveAspect;
    public AudioClip open, close;
    private Material material;
    private int propertyId;

    public Color irisColor = Color.black;

    private float value;
    private float target;
    private bool closing;
    private string sceneName;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Starts at the same value EndTransition opens to, so the material begins in the open
        // state.
        value = 0.7072f;
        target = 0.7072f;
        propertyId = Shader.PropertyToID(property);
        // A material created per instance, so the SetFloat and SetColor calls below change only
        // this transition's image.
        material = new Material(shader);
        material.SetFloat(propertyId, value);
        image.material = material;
        image.enabled = true;
        image.gameObject.SetActive(false);
        // Runs here whatever preserveAspect is set to, and Update also calls it every frame.
        PreserveAspect();
    }

    IEnumerator Interpolate(float startDelay = 0.0f)
    {
        if (preserveAspect)
        {
            PreserveAspect();
        }

        if (startDelay > 0.0f)
        {
            // Real-time waits here and in OnEnabled_Delayed make the delays independent of
            // Time.timeScale, matching the unscaled steps below.
            yield return new WaitForSecondsRealtime(startDelay);
        }
        else
        {
            yield return null;
        }

        for (;;)
        {
            // Example: duration 0.5 at 60 fps gives steps of about 0.0333, so moving across 0.7072
            // takes about 22 frames.
            value = Mathf.MoveTowards(value, target, Time.unscaledDeltaTime / duration);
            material.SetFloat(propertyId, value);

            if (value == target)
            {
                OnFinished();
                break;
            }
            yield return null;
        }
    }

    private void Update()
    {
        PreserveAspect();
    }

    private void OnFinished()
    {
        if (closing)
        {
            if (reload)
            {
                reload = false;
                // Cleared before reloading, so later closings load normally unless reload is set
                // again.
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

    private void PreserveAspect()
    {
        if (Screen.height > Screen.width)
        {
            // In portrait at 1080×1920, x is scaled by 1920 / 1080 ≈ 1.78. A 1920×1080 landscape
            // screen scales y by the same ratio.
            image.transform.localScale = new Vector3((float)Screen.height / Screen.width, 1.0f, 1.0f);
        }
        else
        {
            image.transform.localScale = new Vector3(1.0f, (float)Screen.width / Screen.height, 1.0f);
        }
    }

    protected override void OnEnable()
    {
        StartCoroutine(OnEnabled_Delayed());
    }

    private IEnumerator OnEnabled_Delayed()
    {
        // Delays the base enable logic by half a second of real time.
        yield return new WaitForSecondsRealtime(0.5f);
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (current != this)
        {
            return;
        }

        base.OnDisable();
    }

    protected override void BeginTransitionTo(string sceneName)
    {
        value = 0.7072f;
        target = 0.0f;
        closing = true;
        image.gameObject.SetActive(true);
        this.sceneName = sceneName;
        StartCoroutine(Interpolate(0.0f));
        GetComponent<AudioSource>().PlayOneShot(close);
        // Interpolate yields before its first step, so this color is already set when the iris
        // starts closing.
        material.SetColor("_Color", irisColor);
    }

    protected override void EndTransition()
    {
        value = 0.0f;
        target = 0.7072f;
        closing = false;
        // Opening starts after a 0.2-second real-time delay, while the open sound plays at once.
        StartCoroutine(Interpolate(0.2f));
        GetComponent<AudioSource>().PlayOneShot(open);
    }
}
