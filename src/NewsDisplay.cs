/*
 * Shows one news popup fetched from a web service. Show posts the game name and platform, then
 * downloads the promo text and thumbnail. It then instantiates the "News" prefab under the given
 * parent and keeps it across scenes. Static fields tie the flow together: getter blocks concurrent
 * or too-early fetches, instance is reused by Show and Hide, show remembers the last requested
 * visibility, and cooldown stops new fetches once a popup has been destroyed. A persistent watcher
 * created at load clears cooldown after a long absence from the app. The popup closes itself after
 * a timeout, on Close, or on Checkout.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NewsDisplay : MonoBehaviour
{
    /// <summary>
    /// Resets the shared cooldown when the app regains focus after a long time away.
    /// </summary>
    public class NewsDisplayMananger : MonoBehaviour
    {
        private DateTime m_Now;

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // Whole minutes must exceed five, so 5.9 minutes floors to 5 and keeps the
                // cooldown, while 6.0 clears it. Before any focus loss m_Now is DateTime.MinValue,
                // so a first gain of focus also clears it.
                if (Math.Floor((DateTime.UtcNow - m_Now).TotalMinutes) > 5)
                {
                    cooldown = 0;
                }
            }
            else
            {
                m_Now = DateTime.UtcNow;
            }
        }
    }

    /// <summary>
    /// Runs automatically when the game loads and puts the focus watcher on an object that survives
    /// scene changes.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        var holder = new GameObject("NewsDisplayMananger");
        holder.AddComponent<NewsDisplayMananger>();
        DontDestroyOnLoad(holder);
    }

    /// <summary>
    /// Checked only before a new fetch; an existing popup is still reactivated when this is false.
    /// </summary>
    public static bool IsEnabled = true;
    public static readonly string baseURL = "https://www.studio.example/news/";

    #pragma warning disable CS0414
    [Header("Appearance")]
    [SerializeField]
    private RawImage m_RawImage;

    [SerializeField]
    private Text m_Title;
    #pragma warning restore CS0414

    /// <summary>
    /// Seconds of unscaled time before the popup closes itself.
    /// </summary>
    [SerializeField]
    private float m_TimeToClose = 30;

    [Header("Animation")]
    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private string m_CloseTrigger = "Close";

    /// <summary>
    /// Real-time seconds the close animation gets before the object is deactivated or destroyed.
    /// </summary>
    [SerializeField]
    private float m_CloseDelay;


    [Header("Debug")]
    [SerializeField, NotEditable(NotEditableIn.All)]
    private string m_Link;

    [SerializeField, NotEditable(NotEditableIn.All)]
    private float m_LapsedTime;

    /// <summary>
    /// Non-null while a fetch runs or while the 30-second retry delay is pending; Show starts no
    /// fetch until it is cleared.
    /// </summary>
    static Coroutine getter;

    /// <summary>
    /// Counts destroyed popups; any non-zero value stops Show from fetching until the focus watcher
    /// resets it.
    /// </summary>
    static uint cooldown;
    static NewsDisplay instance;

    /// <summary>
    /// Last visibility asked for through Show or Hide, applied to a popup that finishes loading
    /// later.
    /// </summary>
    static bool show = true;
    /// <summary>
    /// Set while a close or hide is underway; it pauses the auto-close timer and makes Close and
    /// Checkout ignore repeats.
    /// </summary>
    bool closing = false;

    public static void Show(RectTransform parent)
    {
        show = true;

        // A popup already exists (a destroyed one tests false), so it is shown again instead of
        // fetching; its elapsed time is not reset.
        if (instance)
        {
            try
            {
                if (instance)
                {
                    instance.closing = false;
                    instance.gameObject.SetActive(true);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error while showing previous news display");
                Debug.LogException(e);
            }
            return;
        }

        if (!IsEnabled) return;
        if (cooldown > 0) return;

        try
        {
            // Only one fetch at a time; a pending retry delay also blocks here.
            if (getter == null)
            {
                getter = CoroutinesMananger.Start(Show_Function(parent));
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void Hide()
    {
        // Recorded even with no popup, so one still loading is created inactive.
        show = false;

        try
        {
            if (instance)
            {
                instance.closing = true;
                // Hide_Function deactivates rather than destroys, so instance survives for the
                // next Show and cooldown is not increased.
                CoroutinesMananger.Start(instance.Hide_Function());
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error while hiding current news display");
            Debug.LogException(e);
        }
    }

    public IEnumerator Hide_Function()
    {
        m_Animator.SetTrigger(m_CloseTrigger);
        yield return new WaitForSecondsRealtime(m_CloseDelay);

        if (gameObject)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps getter non-null for 30 real-time seconds, then clears it so a later Show may fetch
    /// again.
    /// </summary>
    static IEnumerator DelayToTryAgain()
    {
        yield return new WaitForSecondsRealtime(30);

        getter = null;
    }

    private static IEnumerator Show_Function(RectTransform parent)
    {
        bool fatalError = false;

        var form = new WWWForm();
        // Spaces become underscores, so "My Game" is sent as "My_Game".
        form.AddField("game", Application.productName.Replace(" ", "_"));

        // Other platforms, the editor included, send no platform field.
        string plataform = null;
        switch (Application.platform)
        {
            case RuntimePlatform.OSXPlayer:
                plataform = "mac";
                break;
            case RuntimePlatform.WindowsPlayer:
                plataform = "windows";
                break;
            case RuntimePlatform.IPhonePlayer:
                plataform = "ios";
                break;
            case RuntimePlatform.Android:
                plataform = "android";
                break;
            case RuntimePlatform.LinuxPlayer:
                plataform = "linux";
                break;
            case RuntimePlatform.WebGLPlayer:
                plataform = "web";
                break;
        }
        if (!string.IsNullOrEmpty(plataform))
            form.AddField("plataform", plataform);

        PromoResponse promo = null;
        PromoResponseLocalized promoloc = null;
        Texture2D image = null;

        using (var infoRequest = UnityWebRequest.Post(baseURL, form))
        {
            // Runs once: the loop gives each failure check a break target, and the final break
            // ends it after the thumbnail request.
            while (true)
            {
                yield return infoRequest.Send();

                if (infoRequest.isNetworkError || infoRequest.isHttpError)
                {
                    fatalError = true;
                    // Each failure stores the retry delay in getter, which keeps Show from
                    // refetching for 30 seconds.
                    getter = CoroutinesMananger.Start(DelayToTryAgain());
                    Debug.LogError(infoRequest.error);
                    break;
                }

                var responseCode = infoRequest.responseCode;
                if (responseCode == 404 || responseCode == 500)
                {
                    fatalError = true;
                    getter = CoroutinesMananger.Start(DelayToTryAgain());
                    Debug.LogErrorFormat("HTTP response code {0}", responseCode);
                    break;
                }

                try
                {
                    string infoRespondeValue = infoRequest.downloadHandler.text;

                    if (string.IsNullOrEmpty(infoRespondeValue))
                    {
                        fatalError = true;
                        getter = CoroutinesMananger.Start(DelayToTryAgain());
                        Debug.LogError("Info text is null");
                        break;
                    }

                    promo = PromoResponse.FromString(infoRespondeValue);
                    promoloc = promo.GetLocalized();
                }
                catch (System.Exception e)
                {
                    fatalError = true;
                    getter = CoroutinesMananger.Start(DelayToTryAgain());
                    Debug.LogException(e);
                    break;
                }

                // No link means no entry for this platform, which is handled like a failure.
                if (string.IsNullOrEmpty(promoloc.link))
                {
                    fatalError = true;
                    getter = CoroutinesMananger.Start(DelayToTryAgain());
                    Debug.LogWarning("News not avaliable for this plataform");
                    break;
                }

                string imageURL = baseURL + "imgs/" + promoloc.image;

                using (var imageRequest = UnityWebRequestTexture.GetTexture(imageURL))
                {
                    // A failed or unreadable thumbnail is not fatal; the popup is shown without
                    // the image.
                    yield return imageRequest.Send();

                    if (imageRequest.isNetworkError || imageRequest.isHttpError)
                    {
                        Debug.LogErrorFormat("Error in geting the news thumbnail \n{0}", imageRequest.error);
                    }
                    else
                    {
                        try
                        {
                            image = DownloadHandlerTexture.GetContent(imageRequest);
                        }
                        catch (Exception e)
                        {
                            image = null;
                            Debug.LogError("Unknow news thumbnail image format");
                            Debug.LogException(e);
                        }
                    }
                }

                break;
            }
        }

        // On failure getter still holds the retry delay, so it is left set.
        if (fatalError) yield break;
        getter = null;

        // Starts inactive when Hide was called during the download.
        var display = Resources.Load<NewsDisplay>("News");
        instance = Instantiate(display, parent);
        instance.gameObject.SetActive(show);

        DontDestroyOnLoad(instance.gameObject);

        instance.m_Link = promoloc.link;
        // The headline is a format string whose {0} becomes the product name.
        instance.m_Title.text = string.Format(promoloc.headline, Application.productName);

        if (image)
        {
            instance.m_RawImage.texture = image;
        }
        else
        {
            // Hides the image and rebuilds its parent's layout at once so the rest of the content
            // reflows.
            instance.m_RawImage.gameObject.SetActive(false);

            LayoutRebuilder.ForceRebuildLayoutImmediate(instance.m_RawImage.transform.parent as RectTransform);
        }
    }

    void Update()
    {
        if (closing) return;

        // Unscaled time ignores Time.timeScale, so the countdown continues while the game runs at
        // a time scale of 0.
        m_LapsedTime += Time.unscaledDeltaTime;

        if (m_LapsedTime > m_TimeToClose)
        {
            Close();
        }
    }

    void OnDestroy()
    {
        // Frees the downloaded thumbnail texture together with the popup.
        if (m_RawImage.texture)
            Destroy(m_RawImage.texture);

        // Each destroyed popup blocks further fetches until the focus watcher clears cooldown.
        cooldown++;
    }

    public void Checkout()
    {
        if (closing) return;

        // Closing first sets the guard, so a second Checkout does nothing.
        Close();

        try
        {
            Application.OpenURL(m_Link);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Close()
    {
        if (closing) return;

        closing = true;
        // Unlike Hide, this destroys the popup after the animation, which raises cooldown through
        // OnDestroy.
        StartCoroutine(Close_Function());
    }

    private IEnumerator Close_Function()
    {
        m_Animator.SetTrigger(m_CloseTrigger);
        yield return new WaitForSecondsRealtime(m_CloseDelay);

        Destroy(gameObject);
    }
}
