/*
 * Wipe-style Transition that persists across scenes. On begin it shows a loading object, starts
 * the load, puts a screenshot of the current view on a RawImage and triggers the animator's Hold.
 * When the new scene loads it hides the loading object, plays a sound and triggers Wipe.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class TransitionWipe : Transition
{
    public GameObject loading;
    public RawImage image;
    public Shader shader;
    public AudioClip wipe;

    public float m_Angle = 20f;
    public float m_Radius = -0.3f;
    public float m_Softness = 0.27f;

    private int angleId;
    private int radiusId;
    private int softnessId;

    private Material material;
    private Animator animator;

    void Awake()
    {
        // Property IDs are cached once so Update can set shader values without string lookups each
        // frame.
        angleId = Shader.PropertyToID("_Angle");
        radiusId = Shader.PropertyToID("_Radius");
        softnessId = Shader.PropertyToID("_Softness");

        // A dedicated material built from the shader means the values set in Update affect only
        // this image.
        material = new Material(shader);
        image.material = material;
        animator = GetComponent<Animator>();

        DontDestroyOnLoad(gameObject);

        loading.SetActive(false);
    }

    void Update()
    {
        // Values are pushed every frame, so changes to the public fields, including animated ones,
        // show up immediately.
        material.SetFloat(angleId, m_Angle);
        material.SetFloat(radiusId, m_Radius);
        material.SetFloat(softnessId, m_Softness);
    }

    protected override void BeginTransitionTo(string sceneName)
    {
        loading.SetActive(true);

        if (reload)
        {
            reload = false;
            ReloadScene(sceneName);
        }
        else
        {
            SceneManager.LoadSceneAsync(sceneName);
        }

        // At scale 1 the capture matches the screen size and becomes the texture drawn with the
        // wipe material.
        image.texture = SimpleScreenshot.TakeSimpleShot(1f);
        animator.SetTrigger("Hold");
    }

    protected override void EndTransition()
    {
        loading.SetActive(false);
        GetComponent<AudioSource>().PlayOneShot(wipe);
        animator.SetTrigger("Wipe");
    }
}
