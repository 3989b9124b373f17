/*
 * Fetches a localized promotion and shows it in a panel once the caller asks for it. PromoDisplay
 * starts the request on Start and parses the reply with PromoResponse.FromString. It resolves
 * language and platform with GetLocalized and loads the thumbnail. It then waits for
 * DisplayPromoOrDefault before filling and showing the panel. Any failure, and any Checkout or
 * Dismiss, ends in defaultEvent, so the caller can go on with its default flow.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

#pragma warning disable IDE1006
/// <summary>
/// Strings resolved for one language, plus the link for the current platform.
/// </summary>
[System.Serializable]
public class PromoResponseLocalized
{
    public string headline;
    public string body;
    public string image;
    public string link;
}
#pragma warning restore IDE1006

[System.Serializable]
public class PromoResponse
{
    /// <summary>
    /// Fallbacks: for each text field the first entry of its JSON object, and for link the entry
    /// for the current platform.
    /// </summary>
    private PromoResponseLocalized defaultLocalized = new PromoResponseLocalized();
    /// <summary>
    /// Headline, body and image use the same keys GetLocalized compares with PreferredLanguage;
    /// links is keyed by platform name.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> headline = new System.Collections.Generic.Dictionary<string, string>();
    public System.Collections.Generic.Dictionary<string, string> body = new System.Collections.Generic.Dictionary<string, string>();
    public System.Collections.Generic.Dictionary<string, string> image = new System.Collections.Generic.Dictionary<string, string>();
    public System.Collections.Generic.Dictionary<string, string> links = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>
    /// Each field takes the preferred language's entry or falls back to the first JSON entry. With
    /// headline {"en":"A","pt":"B"}, preference "pt" yields "B" and "de" yields "A". The link does
    /// not depend on language.
    /// </summary>
    public PromoResponseLocalized GetLocalized()
    {
        var localized = new PromoResponseLocalized();
        string lang = Locate.Localized.PreferredLanguage;

        if (!this.headline.TryGetValue(lang, out localized.headline)) localized.headline = defaultLocalized.headline;
        if (!this.body.TryGetValue(lang, out localized.body)) localized.body = defaultLocalized.body;
        if (!this.image.TryGetValue(lang, out localized.image)) localized.image = defaultLocalized.image;

        localized.link = defaultLocalized.link;

        return localized;
    }

    public static PromoResponse FromString(string text)
    {
        var response = new PromoResponse();
        var node = SimpleJSON.JSON.Parse(text);

        // Only the body read is wrapped, so a failure there is ignored and leaves the body empty
        // or null, and PromoDisplay then hides its body text.
        LoadDictionary(node["headline"].AsObject, response.headline, out response.defaultLocalized.headline);
        try { LoadDictionary(node["body"].AsObject, response.body, out response.defaultLocalized.body); } catch (System.Exception) { }
        LoadDictionary(node["image"].AsObject, response.image, out response.defaultLocalized.image);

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

        // The first link is not used as a fallback; a missing platform key or an unknown platform
        // leaves the link null, which callers treat as not available.
        LoadDictionary(node["links"].AsObject, response.links, out _);
        if (!string.IsNullOrEmpty(plataform))
        {
            if (!response.links.TryGetValue(plataform, out response.defaultLocalized.link))
                response.defaultLocalized.link = null;
        }
        else
        {
            response.defaultLocalized.link = null;
        }


        return response;
    }

    /// <summary>
    /// Copies every key and value into target, later duplicates overwriting earlier ones, and
    /// returns the first value as default. A null object returns false with an empty default. An
    /// empty object throws on its null first value, which is caught with the same result. Entries
    /// copied before an exception stay in target.
    /// </summary>
    static bool LoadDictionary(SimpleJSON.JSONClass jobject, System.Collections.Generic.Dictionary<string, string> target, out string defaultValue)
    {
        defaultValue = string.Empty;

        if (jobject == null)
            return false;

        try
        {
            defaultValue = jobject.FirstOrDefault().Value.Value;

            foreach (var item in jobject)
                target[item.Key] = item.Value.Value;
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }
}

public class PromoDisplay : MonoBehaviour
{
    public string baseURL = "https://www.studio.example/promo/";

    [Header("Appearance")]
    [SerializeField]
    private GameObject m_Panel;

    [SerializeField] private RawImage m_RawImage;
    [SerializeField] private Text m_Title;
    [SerializeField] private Text m_Body;

    /// <summary>
    /// Invoked on any failure and after Checkout or Dismiss.
    /// </summary>
    public UnityEvent defaultEvent = new UnityEvent();

    PromoResponse promo;
    PromoResponseLocalized promoloc;
    Texture2D image;

    /// <summary>
    /// Set by DisplayPromoOrDefault; QueryPromo waits on it before showing anything.
    /// </summary>
    bool display;

    private void Start()
    {
        // Fetching starts at once so the data can be ready by the time display is requested.
        StartCoroutine(QueryPromo());
    }
    /// <summary>
    /// Frees the downloaded thumbnail texture along with this component.
    /// </summary>
    private void OnDestroy()
    {
        if (image)
            Destroy(image);
    }

    IEnumerator QueryPromo()
    {
        bool error = false;
        
        var form = new WWWForm();
        form.AddField("game", Application.productName.Replace(" ", "_"));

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

        using (var infoRequest = UnityWebRequest.Post(baseURL, form))
        {
            // Single pass; the loop only gives the failure checks a break target.
            while (true)
            {
                yield return infoRequest.Send();

                if (infoRequest.isNetworkError || infoRequest.isHttpError)
                {
                    error = true;
                    Debug.LogError(infoRequest.error);
                    break;
                }

                var responseCode = infoRequest.responseCode;
                if (responseCode == 404 || responseCode == 500)
                {
                    error = true;
                    Debug.LogErrorFormat("HTTP response code {0}", responseCode);
                    break;
                }

                try
                {
                    promo = PromoResponse.FromString(infoRequest.downloadHandler.text);
                    promoloc = promo.GetLocalized();
                }
                catch (System.Exception e)
                {
                    error = true;
                    Debug.LogException(e);
                    break;
                }

                if (string.IsNullOrEmpty(promoloc.link))
                {
                    error = true;
                    Debug.LogWarning("Promotion not avaliable for this plataform");
                    break;
                }

                string imageURL = baseURL + "imgs/" + promoloc.image;

                using (var imageRequest = UnityWebRequestTexture.GetTexture(imageURL))
                {
                    yield return imageRequest.Send();

                    // Unlike NewsDisplay, a thumbnail failure here cancels the promo.
                    if (imageRequest.isNetworkError || imageRequest.isHttpError)
                    {
                        error = true;
                        Debug.LogError(imageRequest.error);
                    }
                    else
                    {
                        image = DownloadHandlerTexture.GetContent(imageRequest);
                        m_RawImage.texture = image;
                    }
                }

                break;
            }
        }

        // Waits even after an error, so defaultEvent fires only once the caller has asked for
        // display.
        yield return new WaitUntil(() => display);

        if (error)
        {
            defaultEvent.Invoke();
            yield break;
        }
            

        // {0} in the headline becomes the product name.
        m_Title.text = string.Format(promoloc.headline, Application.productName);
        if (string.IsNullOrEmpty(promoloc.body))
            m_Body.gameObject.SetActive(false);
        else
            m_Body.text = promoloc.body;

        m_Panel.SetActive(true);
    }

    public void Checkout()
    {
        try
        {
            // An exception here is logged and defaultEvent still fires.
            Application.OpenURL(promoloc.link);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        defaultEvent.Invoke();
    }

    public void Dismiss()
    {
        defaultEvent.Invoke();
    }

    public void DisplayPromoOrDefault()
    {
        display = true;
    }
}
