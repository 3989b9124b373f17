// Tests of the studio's shared scripts (config, saves, news, promo, transitions, dialogs, UI helpers) and the rules they rest on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Tests share static state (news cooldown, cached config root, saves path), so it is reset in the
/// constructor and in Dispose, and network-dependent tests run a local news server process and poll
/// with Until.
/// </summary>
public class SharedServicesTests : GameTest
{
    /// <summary>
    /// Rating is the target type for mapping a config subtree onto an object.
    /// </summary>
    [Serializable] public class Rating { public string url; }
    /// <summary>
    /// s defaults to "keep", so a round trip that does not restore strings can be told apart from
    /// one that does.
    /// </summary>
    public class Saved { public int i; public float f; public bool b; public string s = "keep"; }
    public class Inner { public string s; }
    /// <summary>
    /// Xd covers an int, an enum, a Vector3, an array, a list and a nested object, the shapes whose
    /// XML load behaviour differs below.
    /// </summary>
    public class Xd { public int n; public DayOfWeek e; public Vector3 spawn; public int[] stars = new int[0]; public List<string> items = new List<string>(); public Inner inner = new Inner(); }

    /// <summary>
    /// News statics persist across tests, so each test starts from no fetch in flight, no cooldown
    /// and showing enabled.
    /// </summary>
    public SharedServicesTests() => ResetNews();

    public override void Dispose()
    {
        ResetNews();
        Set(typeof(Paths), "m_CachedSavesPath", null);
        base.Dispose();
    }

    [Fact]
    public void ConfigLoadsAtBootAndLooksUpPaths()
    {
        // Clearing the cached root forces the boot step to load the configuration afresh.
        Set(typeof(Config), "rootNode", null);
        UnityHost.Boot();
        Frames(1);
        Assert.NotNull(Get<SimpleJSON.JSONNode>(typeof(Config), "rootNode"));
        Assert.Equal("https://play.example/store/apps/details?id=com.studio.mirotra", Config.LookString("rating.url"));
        // LookAny maps the whole "rating" object onto Rating instead of reading one value.
        Assert.EndsWith("mirotra", Config.LookAny<Rating>("rating").url);
    }

    [Fact]
    public void ConfigAcceptsAnySeparatorAndDefaultsWhenPathOrFileIsMissing()
    {
        string dir = TempDir(), old = UnityHost.ResourcesPath;
        // A small config in a temp resources folder gives known int, float and bool values.
        File.WriteAllText(Path.Combine(dir, "Config.json"), "{\"a\": {\"i\": 3, \"f\": 2.5, \"b\": true}}");
        try
        {
            UnityHost.ResourcesPath = dir;
            Set(typeof(Config), "rootNode", null);
            // The three lookups use ".", "/" and a space as path separators, and all of them
            // resolve.
            Assert.Equal(3, Config.LookInt("a.i"));
            Assert.Equal(2.5f, Config.LookFloat("a/f"));
            Assert.True(Config.LookBool("a b"));
            // A missing key returns the given default and logs that the property was not found.
            Assert.Equal(7f, Config.LookFloat("a.x", 7f));
            Assert.True(Logged("Could not find prop \"a.x\""));
            // A path that passes through a number, or whose top key is missing, also falls back to
            // the default.
            Assert.True(Config.LookBool("a.i.q", true));
            Assert.True(Config.LookBool("z.y.x", true));
            File.Delete(Path.Combine(dir, "Config.json"));
            // With the file deleted and the cache cleared, lookups return defaults and log the
            // missing Config.json.
            Set(typeof(Config), "rootNode", null);
            Assert.Equal(4f, Config.LookFloat("a.f", 4f));
            Assert.True(Logged("Could not find Config.json"));
        }
        finally
        {
            UnityHost.ResourcesPath = old;
            // Clearing the root again keeps this temp config from staying cached for later tests.
            Set(typeof(Config), "rootNode", null);
        }
    }

    [Fact]
    public void JsonHelperRoundTripsNumbersAndBoolsAndIgnoresMissingFile()
    {
        Saves();
        JSONHelper.SaveToPathOnlyPropertiesDeclaredInThisType(new Saved { i = 5, f = 1.5f, b = true, s = "x" }, "s.json");
        var back = JSONHelper.LoadFromPathIntoThisObjectOnlyPropertiesDeclaredInThisType(new Saved(), "s.json");
        // Numbers and bools come back, but s returns as "keep", so the string field is not
        // restored by this helper.
        Assert.Equal((5, 1.5f, true, "keep"), (back.i, back.f, back.b, back.s));
        // A missing file leaves the passed object as it was, so its i of 9 survives.
        Assert.Equal(9, JSONHelper.LoadFromPathIntoThisObjectOnlyPropertiesDeclaredInThisType(new Saved { i = 9 }, "none.json").i);
    }

    [Fact]
    public void JsonLoadKeepsFieldsForMissingOrEmptyKeys()
    {
        // Key f is absent and b holds an empty string; both fields keep their preset values while
        // i is loaded as 7.
        File.WriteAllText(Path.Combine(Saves(), "p.json"), "{\"i\": 7, \"b\": \"\"}");
        var o = JSONHelper.LoadFromPathIntoThisObjectOnlyPropertiesDeclaredInThisType(new Saved { f = 2, b = true }, "p.json");
        Assert.Equal((7, 2f, true), (o.i, o.f, o.b));
    }

    [Fact]
    public void XmlHelperSavesEncryptedAndLoadsShallowOrDeep()
    {
        string saves = Saves();
        XMLHelper.SaveToPath(new Xd { n = 4, e = DayOfWeek.Friday, spawn = new Vector3(1.5f, -2, 8), stars = new[] { 3, 0, 2 }, items = { "a" }, inner = new Inner { s = "z" } }, "x.xml");
        // Saving writes an encrypted x.enc under SAFE in place of the plain x.xml, and the
        // encrypted text does not contain the serialized field.
        Assert.DoesNotContain("<n>4", File.ReadAllText(Path.Combine(saves, "SAFE", "x.enc")));
        Assert.False(File.Exists(Path.Combine(saves, "x.xml")));
        // LoadFromPath builds a new object from the saved data alone.
        var back = XMLHelper.LoadFromPath<Xd>("x.xml");
        Assert.Equal((4, "a", "z"), (back.n, back.items.Single(), back.inner.s));
        // Loading into an existing object merges deeply: the list gains the saved item after
        // "old", while the array, enum, Vector3 and nested object take the saved values.
        var deep = XMLHelper.LoadFromPathIntoThisObject(new Xd { items = { "old" } }, "x.xml");
        Assert.Equal(new[] { "old", "a" }, deep.items);
        Assert.Equal((4, DayOfWeek.Friday, "z", new Vector3(1.5f, -2, 8)), (deep.n, deep.e, deep.inner.s, deep.spawn));
        Assert.Equal(new[] { 3, 0, 2 }, deep.stars);
        // A null nested object on the target is created and filled.
        Assert.Equal("z", XMLHelper.LoadFromPathIntoThisObject(new Xd { inner = null }, "x.xml").inner.s);
        // With the last argument false the load is shallow, so the list is replaced by the saved
        // one instead of appended.
        Assert.Equal(new[] { "a" }, XMLHelper.LoadFromPathIntoThisObject(new Xd { items = { "old" } }, "x.xml", false).items);
        // A missing file gives null from LoadFromPath and leaves the passed object unchanged when
        // loading into it.
        Assert.Null(XMLHelper.LoadFromPath<Xd>("none.xml"));
        Assert.Equal(3, XMLHelper.LoadFromPathIntoThisObject(new Xd { n = 3 }, "none.xml").n);
    }

    [Fact]
    public void XmlLoadFallsBackToPlainFileAndReturnsNullForCorruptEncryptedFile()
    {
        string saves = Saves();
        // A plain XML file written directly by XmlSerializer can be read when no encrypted copy
        // exists.
        using (var f = File.Create(Path.Combine(saves, "p.xml")))
            new XmlSerializer(typeof(Xd)).Serialize(f, new Xd { n = 1 });
        Assert.Equal(1, XMLHelper.LoadFromPath<Xd>("p.xml").n);
        // After a save, load returns 2, the value in the encrypted copy.
        XMLHelper.SaveToPath(new Xd { n = 2 }, "p.xml");
        Assert.Equal(2, XMLHelper.LoadFromPath<Xd>("p.xml").n);
        // Once the encrypted file holds bytes that do not decrypt, load returns null and logs the
        // error instead of reading the plain file.
        File.WriteAllBytes(Path.Combine(saves, "SAFE", "p.enc"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
        Assert.Null(XMLHelper.LoadFromPath<Xd>("p.xml"));
        Assert.True(Logged("Error decrypting"));
    }

    [Fact]
    public void FileHelperSavesEncryptedOrPlainAndAlwaysPlainInEditor()
    {
        string saves = Saves();
        // The encrypted save replaces the .txt extension with .enc and does not hold the
        // plaintext.
        FileHelper.Save("t.txt", "hello", true);
        Assert.DoesNotContain("hello", File.ReadAllText(Path.Combine(saves, "t.enc")));
        Assert.Equal("hello", FileHelper.Load("t.txt", true));
        FileHelper.Save("p.txt", "plain", false);
        Assert.Equal("plain", File.ReadAllText(Path.Combine(saves, "p.txt")));
        Assert.Equal("plain", FileHelper.Load("p.txt", false));
        // A missing plain file loads as null.
        Assert.Null(FileHelper.Load("none.txt", false));
        Application.isEditor = true;
        // Saves is called again after setting isEditor, so the path is recomputed for the editor
        // folder.
        saves = Saves();
        // In the editor an encrypted save is written as plain text under the original name and
        // still loads.
        FileHelper.Save("e.txt", "ed", true);
        Assert.Equal("ed", File.ReadAllText(Path.Combine(saves, "e.txt")));
        Assert.Equal("ed", FileHelper.Load("e.txt", true));
    }

    [Fact]
    public void NewsPanelShowsHidesChecksOutAndClosesAfterThirtySeconds()
    {
        // The local news server process is disposed at the end, and the fetch below waits on it
        // through Until.
        using var server = new NewsServerProcess();
        UnityHost.Boot();
        var parent = Canvas();
        NewsDisplay.Show(parent);
        var news = Until(() => Object.FindObjectOfType<NewsDisplay>());
        Assert.Same(parent, news.transform.parent);
        Assert.Equal("What's new in Mirotra", news.GetComponentInChildren<Text>().text);
        Assert.Equal(8, news.GetComponentInChildren<RawImage>().texture.width);
        // Hide only deactivates the panel, and Show reactivates the same instance at once without
        // a new fetch.
        NewsDisplay.Hide();
        Frames(1);
        Assert.False(news.gameObject.activeSelf);
        NewsDisplay.Show(parent);
        Assert.True(news.gameObject.activeSelf);
        // Checkout destroys the panel and opens the store link.
        news.Checkout();
        Frames(1);
        Assert.False(news);
        Assert.Equal("https://www.studio.example/mirotra/linux", UnityHost.OpenedUrls.Single());
        NewsDisplay.Show(parent);
        // Right after checkout no fetch coroutine starts, because the cooldown blocks it.
        Assert.Null(Get<Coroutine>(typeof(NewsDisplay), "getter"));
        // Six minutes away is enough to clear the cooldown.
        Away(6);
        NewsDisplay.Show(parent);
        news = Until(() => Object.FindObjectOfType<NewsDisplay>());
        // Steps time so the panel's lapsed time reaches 29.9 seconds, and it still exists; two
        // more seconds pass 30 and it closes after a frame.
        UnityHost.Step(29.9f - Get<float>(news, "m_LapsedTime"));
        Assert.True(news);
        UnityHost.Step(2);
        Frames(1);
        Assert.False(news);
    }

    [Fact]
    public void NewsCooldownClearsOnlyAfterMoreThanFiveWholeMinutesAway()
    {
        UnityHost.Boot();
        Set(typeof(NewsDisplay), "cooldown", 1u);
        // 5.98 minutes away is five whole minutes, not more than five, so the cooldown stays; 6.02
        // minutes counts as six and clears it.
        Away(5.98);
        Assert.Equal(1u, Get<uint>(typeof(NewsDisplay), "cooldown"));
        Away(6.02);
        Assert.Equal(0u, Get<uint>(typeof(NewsDisplay), "cooldown"));
    }

    /// <summary>
    /// Each row fails in a different way (an unknown product gets 404, an editor platform reports
    /// news as unavailable), and the logged text is the sign the fetch has finished.
    /// </summary>
    [Theory, InlineData("Nope", RuntimePlatform.LinuxPlayer, "404"), InlineData("Mirotra", RuntimePlatform.LinuxEditor, "News not avaliable")]
    public void NewsFetchRetriesOnlyThirtySecondsAfterAFailure(string game, RuntimePlatform platform, string log)
    {
        using var server = new NewsServerProcess();
        (Application.productName, Application.platform) = (game, platform);
        var parent = Canvas();
        NewsDisplay.Show(parent);
        // Until needs a Unity object to stop, so parent is returned only as a marker once the log
        // appears.
        Until(() => Logged(log) ? parent : null);
        (Application.productName, Application.platform) = ("Mirotra", RuntimePlatform.LinuxPlayer);
        // 28 seconds after the failure a new Show produces no panel within 50 polls; three more
        // seconds, 31 in all, lets the fetch run again.
        UnityHost.Step(28);
        NewsDisplay.Show(parent);
        Assert.Null(Until(() => Object.FindObjectOfType<NewsDisplay>(), 50));
        UnityHost.Step(3);
        NewsDisplay.Show(parent);
        Assert.NotNull(Until(() => Object.FindObjectOfType<NewsDisplay>()));
    }

    [Fact]
    public void PromoPanelShowsPromoOpensLinkAndRaisesDefaultEvent()
    {
        using var server = new NewsServerProcess(PromoData());
        var raised = new List<int>();
        var promo = Promo(raised, out var panel);
        Assert.True(panel.activeSelf);
        var texts = panel.GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "What's new in Mirotra", "New puzzle packs are out." }, texts.Select(t => t.text));
        Assert.NotNull(Get<RawImage>(promo, "m_RawImage").texture);
        // Checkout opens the link and also raises the default event once; Dismiss raises it a
        // second time.
        promo.Checkout();
        Assert.Equal(("https://www.studio.example/mirotra/linux", 1), (UnityHost.OpenedUrls.Single(), raised.Count));
        promo.Dismiss();
        Assert.Equal(2, raised.Count);
        // The entry without a body still shows the panel, hides the body text object and raises no
        // event.
        Application.productName = "NoBody";
        Promo(raised, out panel);
        Assert.True(panel.activeSelf);
        Assert.False(panel.transform.Find("B").gameObject.activeSelf);
        Assert.Equal(2, raised.Count);
    }

    [Theory, InlineData("Nope", RuntimePlatform.LinuxPlayer), InlineData("Mirotra", RuntimePlatform.LinuxEditor), InlineData("Bad", RuntimePlatform.LinuxPlayer)]
    public void PromoFailureRaisesDefaultEventAndKeepsPanelHidden(string game, RuntimePlatform platform)
    {
        using var server = new NewsServerProcess(PromoData());
        (Application.productName, Application.platform) = (game, platform);
        var raised = new List<int>();
        // Each failure (unknown product, editor platform, malformed entry) raises the default
        // event exactly once and leaves the panel hidden.
        Promo(raised, out var panel);
        Assert.Equal(1, raised.Count);
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void ChangeToLoadsSceneAndReloadLoadsItAgain()
    {
        int a = 0;
        UnityHost.AddScene("A", s => a++);
        Transition.ChangeTo("A");
        Frames(1);
        // ChangeTo switches scene within one frame and runs the scene's setup callback once.
        Assert.Equal(("A", 1), (SceneManager.GetActiveScene().name, a));
        Transition.Reload();
        // Reload needs two frames to load the same scene again, running its callback a second
        // time.
        Frames(2);
        Assert.Equal(("A", 2), (SceneManager.GetActiveScene().name, a));
    }

    [Fact]
    public void ReloadWithAdditiveScenesReloadsOnlyTheActiveScene()
    {
        int a = 0, b = 0;
        UnityHost.AddScene("A", s => { a++; new GameObject("a"); });
        UnityHost.AddScene("B", s => { b++; new GameObject("b"); });
        SceneManager.LoadScene("A");
        SceneManager.LoadScene("B", LoadSceneMode.Additive);
        Frames(1);
        var bRoot = SceneManager.GetSceneByName("B").GetRootGameObjects().Single();
        Transition.Reload();
        Frames(4);
        // Only the active scene A reloads: A's callback runs twice, B's once, and two scenes stay
        // loaded.
        Assert.Equal((2, 1, 2), (a, b, SceneManager.sceneCount));
        Assert.Equal("A", SceneManager.GetActiveScene().name);
        // B's root object from before the reload still exists, so B was not unloaded.
        Assert.True(bRoot);
    }

    [Theory, InlineData(typeof(TransitionFade)), InlineData(typeof(TransitionIris)), InlineData(typeof(TransitionWipe))]
    public void TransitionEffectsBlockInputAndCoverTheSceneChange(Type type)
    {
        UnityHost.AddScene("A", null);
        // The EventSystem and camera live on an object kept across loads, so input state can be
        // tracked through the scene change.
        var keep = new GameObject("Keep");
        Object.DontDestroyOnLoad(keep);
        var es = keep.AddComponent<EventSystem>();
        keep.AddComponent<Camera>();
        var t = MakeTransition(type, out var cover);
        // Forty frames let the transition finish any start-up before it becomes current.
        Frames(40);
        Assert.Same(t, Transition.current);
        // With timeScale 0 the transition must still advance, and the trace shows the scale back
        // at 1 by the time the scene loads.
        Time.timeScale = 0;
        Transition.ChangeTo("A");
        var trace = new List<(bool input, bool cover, string scene, float scale)>();
        // Each entry records the state before the next frame step, sixty frames in all.
        for (int i = 0; i < 60; i++, Frames(1))
            trace.Add((es.enabled, cover.activeSelf, SceneManager.GetActiveScene().name, Time.timeScale));
        // off, shown and load are the first frames with input disabled, with the cover visible and
        // with scene A active.
        int off = trace.FindIndex(s => !s.input), shown = trace.FindIndex(s => s.cover), load = trace.FindIndex(s => s.scene == "A");
        Assert.True(off >= 0 && shown >= 0 && off <= load && shown <= load, string.Join(" ", trace));
        Assert.Equal(1, trace[load].scale);
        // At the load frame the cover is visible for fade and iris; for the wipe, whose cover is
        // the loading object, it may already be gone.
        Assert.True(trace[load].cover || type == typeof(TransitionWipe));
        // Input comes back only after the load frame, and by the end everything is restored.
        Assert.True(trace.FindIndex(load, s => s.input) > load);
        Assert.Equal((true, false, "A", 1f), trace.Last());
    }

    [Fact]
    public void TransitionConfigAssetPicksTheTransitionMadeAtBoot()
    {
        string dir = TempDir(), old = UnityHost.ResourcesPath;
        // A fade prefab described as JSON, whose image field refers to its child "I", and a config
        // asset that selects this prefab.
        File.WriteAllText(Path.Combine(dir, "Fade.prefab.json"), "{\"components\": [{\"type\": \"AudioSource\"}, {\"type\": \"TransitionFade\", \"image\": {\"ref\": \"I\"}}], \"children\": [{\"name\": \"I\", \"components\": [{\"type\": \"RawImage\"}]}]}");
        File.WriteAllText(Path.Combine(dir, "TansitionConfig.asset.json"), "{\"type\": \"TansitionConfig\", \"m_TransitionType\": {\"asset\": \"Fade\"}}");
        UnityHost.ResourcesPath = dir;
        // Instance is read while the resources folder points at these files; the boots below still
        // make the "Fade" transition after the folder is restored, so the loaded config stays in
        // use.
        try { Assert.NotNull(TansitionConfig.Instance); }
        finally { UnityHost.ResourcesPath = old; }
        UnityHost.AddScene("A", null);
        UnityHost.Boot();
        Frames(40);
        SceneManager.LoadScene("A");
        UnityHost.Boot();
        Frames(2);
        // After two boots and a scene load exactly one fade exists, and it is both the current
        // transition and the config's current one.
        var fade = Object.FindObjectsOfType<TransitionFade>().Single();
        Assert.Equal("Fade", fade.name);
        Assert.Same(fade, Transition.current);
        Assert.Same(fade, TansitionConfig.CurrentTranstion);
    }

    [Fact]
    public void DialogSetsTextsSwapsButtonsAndReportsTheChoice()
    {
        bool? result = null;
        // Setters chain, so the whole dialog is configured in one expression before the first
        // frame.
        var d = Dialog.OpenDialog(r => result = r).SetTitleText("T").SetBodyText("B").SetLeftText("L").SetRightText("R")
            .SwapButtonsOrder().SetTitlebarActive(false).SetRightActive(false);
        Frames(1);
        // The inactive texts are included; after the swap the right label comes before the left,
        // and the right button is first among its siblings.
        Assert.Equal(new[] { "T", "B", "R", "L" }, d.GetComponentsInChildren<TMP_Text>(true).Select(x => x.text));
        Assert.Equal(0, Get<Button>(d, "m_Right").transform.GetSiblingIndex());
        Assert.False(Get<GameObject>(d, "m_Titlebar").activeSelf || Get<Button>(d, "m_Right").gameObject.activeSelf);
        // The left button reports true and the right reports false, and either click destroys the
        // dialog after a frame.
        UnityHost.PointerClick(Get<Button>(d, "m_Left").gameObject);
        Frames(1);
        Assert.Equal(true, result);
        Assert.False(d);
        d = Dialog.OpenDialog(r => result = r);
        Frames(1);
        UnityHost.PointerClick(Get<Button>(d, "m_Right").gameObject);
        Frames(1);
        Assert.Equal(false, result);
        Assert.False(d);
    }

    [Fact]
    public void DialogRefusesASecondOpenUntilTheFirstIsGone()
    {
        var d = Dialog.OpenDialog(null);
        // Opening a second dialog throws while one exists, and still throws right after Close,
        // because destruction waits for the end of the frame.
        Assert.Throws<InvalidOperationException>(() => Dialog.OpenDialog(null));
        d.Close();
        Assert.Throws<InvalidOperationException>(() => Dialog.OpenDialog(null));
        Frames(1);
        Assert.NotNull(Dialog.OpenDialog(null));
    }

    [Fact]
    public void QuitButtonAsksForConfirmationUnlessTurnedOff()
    {
        var es = new GameObject("ES").AddComponent<EventSystem>();
        var go = Make("Quit");
        var q = go.AddComponent<QuitScript>();
        q.m_Button = go.AddComponent<Button>();
        go.SetActive(true);
        UnityHost.PointerClick(go);
        Frames(1);
        var d = Object.FindObjectOfType<Dialog>();
        // The confirmation text lists Cancel before Yes, so Cancel is the right button and Yes the
        // left.
        Assert.Equal(new[] { "Confirm", "Do you really want to quit?", "Cancel", "Yes" }, d.GetComponentsInChildren<TMP_Text>().Select(x => x.text));
        UnityHost.PointerClick(Get<Button>(d, "m_Right").gameObject);
        Frames(1);
        Assert.False(d);
        Assert.False(UnityHost.QuitRequested);
        // Cancelling does not quit and returns selection to the quit button.
        Assert.Same(go, es.currentSelectedGameObject);
        UnityHost.PointerClick(go);
        Frames(1);
        // Confirming with the left button requests quit without waiting a frame.
        UnityHost.PointerClick(Get<Button>(Object.FindObjectOfType<Dialog>(), "m_Left").gameObject);
        Assert.True(UnityHost.QuitRequested);
        UnityHost.QuitRequested = false;
        Frames(1);
        // With confirm off, a click quits at once and no dialog is created.
        Set(q, "confirm", false);
        UnityHost.PointerClick(go);
        Assert.True(UnityHost.QuitRequested);
        Assert.Null(Object.FindObjectOfType<Dialog>());
    }

    [Fact]
    public void OptionsButtonOpensOnlyOneOptionsCanvas()
    {
        var go = Make("Options button");
        Set(go.AddComponent<OptionsScript>(), "m_Button", go.AddComponent<Button>());
        go.SetActive(true);
        Frames(1);
        UnityHost.PointerClick(go);
        // Two clicks in a row still leave a single options canvas.
        UnityHost.PointerClick(go);
        Assert.Equal("Options(Clone)", Object.FindObjectsOfType<Canvas>().Single().name);
    }

    public class TestSelector : Selector
    {
        /// <summary>
        /// These expose the protected scrolling methods so they can be called directly.
        /// </summary>
        public void Here(RectTransform t) => ContinueHere(t);
        public IEnumerator Animate(RectTransform t) => ContinueHereAnimation(t);
    }

    [Fact]
    public void SelectorScrollsItemIntoViewAtOnceOrAnimated()
    {
        var root = Make("Scroll", null, true);
        var content = (RectTransform)Make("Content", root, true).transform;
        var item = (RectTransform)Make("Item", content.gameObject, true).transform;
        ((RectTransform)root.transform).sizeDelta = new Vector2(200, 200);
        // Content is 800 wide in a 200-wide view, so there are 600 units of scroll; 250 of them
        // give the expected x of 250/600.
        content.sizeDelta = new Vector2(800, 200);
        item.sizeDelta = new Vector2(100, 100);
        item.anchoredPosition = new Vector2(300, 0);
        var sr = root.AddComponent<ScrollRect>();
        sr.content = content;
        var sel = root.AddComponent<TestSelector>();
        sel.scrollRect = sr;
        root.SetActive(true);
        sel.Here(item);
        Assert.Equal(new Vector2(250 / 600f, 0), sr.normalizedPosition);
        sr.normalizedPosition = new Vector2(0, 1);
        sel.StartCoroutine(sel.Animate(item));
        Frames(11);
        // Eleven frames into the animation x is partway to the target; after 26 frames it has
        // arrived.
        Assert.InRange(sr.normalizedPosition.x, 0.15f, 0.3f);
        Frames(15);
        Assert.Equal(new Vector2(250 / 600f, 0), sr.normalizedPosition);
        // When the content is no wider than the view there is nothing to scroll, so the position
        // stays at (0,1).
        content.sizeDelta = new Vector2(200, 200);
        sr.normalizedPosition = new Vector2(0, 1);
        sel.Here(item);
        Assert.Equal(new Vector2(0, 1), sr.normalizedPosition);
    }

    [Fact]
    public void PanelNavigationLinksButtonsAfterDelayAndSelectsFirst()
    {
        var es = new GameObject("ES").AddComponent<EventSystem>();
        var panel = Make("Panel", null, true);
        Button B(float x, float y)
        {
            var g = Make("B", panel, true);
            g.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)g.transform).sizeDelta = new Vector2(50, 50);
            g.SetActive(true);
            return g.AddComponent<Button>();
        }
        Button a = B(0, 0), b = B(100, 0), c = B(0, -100);
        var nav = panel.AddComponent<PanelExplicitNavigation>();
        Set(nav, "m_ExecuteOnEnable", true);
        // With a delay of 2 the links are not yet explicit after one frame but are after three.
        Set(nav, "m_ExecuteDelay", 2);
        panel.SetActive(true);
        Frames(1);
        Assert.NotEqual(Navigation.Mode.Explicit, a.navigation.mode);
        Frames(2);
        Assert.Equal(Navigation.Mode.Explicit, a.navigation.mode);
        Navigation n = a.navigation, m = b.navigation;
        // a: right b, down c; b: left a, down c (c lies below-left); c: up a; the other slots stay
        // empty.
        Assert.Equal(new Selectable[] { null, b, null, c, a, null, null, c, a }, new[] { n.selectOnLeft, n.selectOnRight, n.selectOnUp, n.selectOnDown,
            m.selectOnLeft, m.selectOnRight, m.selectOnUp, m.selectOnDown, c.navigation.selectOnUp });
        // Only the first button gets a HighlightOnInput pointing at itself, and it becomes the
        // selection.
        Assert.Same(a.gameObject, a.GetComponent<HighlightOnInput>().highlight);
        Assert.Null(b.GetComponent<HighlightOnInput>());
        Assert.Same(a.gameObject, es.currentSelectedGameObject);
    }

    [Fact]
    public void HighlightSelectsAtStartReselectsOnInputAndDestroysOnDisable()
    {
        var es = new GameObject("ES").AddComponent<EventSystem>();
        var go = Make("H");
        var h = go.AddComponent<HighlightOnInput>();
        (h.highlight, h.startSelected, h.destroyOnDisable) = (go, true, true);
        go.SetActive(true);
        Frames(1);
        Assert.Same(go, es.currentSelectedGameObject);
        es.SetSelectedGameObject(null);
        Frames(2);
        // Without input a cleared selection stays empty across frames.
        Assert.Null(es.currentSelectedGameObject);
        // A Vertical input reselects the highlight object.
        Input.PressButton("Vertical");
        Frames(1);
        Assert.Same(go, es.currentSelectedGameObject);
        go.SetActive(false);
        Frames(1);
        // With destroyOnDisable set, deactivating the object destroys the component after a frame.
        Assert.False(h);
    }

    [Fact]
    public void PoolHandsOutAndTakesBackObjectsAndDestroysOthers()
    {
        var go = Make("Pool");
        var pool = go.AddComponent<PoolObject>();
        (pool.prefab, pool.count) = (new GameObject("P"), 2);
        go.SetActive(true);
        Frames(1);
        var container = go.transform.GetChild(0);
        // The pool fills an inactive container, the first child, with count copies after the first
        // frame.
        Assert.Equal((false, 2), (container.gameObject.activeSelf, container.childCount));
        var a = pool.Request();
        // A requested object leaves the container, unparented and active.
        Assert.Null(a.transform.parent);
        Assert.Equal((1, true), (container.childCount, a.activeInHierarchy));
        // DestroyOrFree on a pooled object returns it to the container instead of destroying it.
        a.DestroyOrFree();
        Assert.Same(container, a.transform.parent);
        pool.Request().DestroyImmediateOrFree();
        Assert.Equal(2, container.childCount);
        GameObject other = new GameObject("x"), now = new GameObject("y");
        other.DestroyOrFree();
        now.DestroyImmediateOrFree();
        // For an object that is not pooled, DestroyOrFree defers destruction to the end of the
        // frame while DestroyImmediateOrFree removes it at once.
        Assert.True(other && !now);
        Frames(1);
        Assert.False(other);
    }

    [Fact]
    public void PoolGrowsByFourWhenEmpty()
    {
        var go = Make("Pool");
        var pool = go.AddComponent<PoolObject>();
        (pool.prefab, pool.count) = (new GameObject("P"), 1);
        go.SetActive(true);
        Frames(1);
        var got = pool.Request(2);
        // Trace: 1 in the pool, the first request empties it, the pool adds 4, the second request
        // takes one, leaving 3.
        Assert.Equal((2, 3), (got.Distinct().Count(), go.transform.GetChild(0).childCount));
    }

    [Fact]
    public void InstantiateEventSpawnsPooledCopyAtOffset()
    {
        var prefab = new GameObject("P");
        prefab.transform.localScale = new Vector3(3, 3, 3);
        prefab.transform.localRotation = Quaternion.Euler(0, 90, 0);
        var go = Make("Spawner");
        go.transform.position = new Vector3(1, 2, 3);
        var ie = go.AddComponent<InstantiateEvent>();
        Set(ie, "m_Prefab", prefab);
        Set(ie, "m_Offset", Vector3.up);
        Set(ie, "m_DefaultCount", 2);
        go.SetActive(true);
        // Two frames let the pool fill with the default count before the event spawns.
        Frames(2);
        ie.CreateEvent();
        var copy = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("P("));
        // The copy sits at the spawner's position plus the offset, (1,3,3), and does not inherit
        // the prefab's scale of 3 or its rotation.
        Assert.Equal((new Vector3(1, 3, 3), Vector3.one, Quaternion.identity), (copy.position, copy.localScale, copy.localRotation));
        Assert.NotNull(copy.GetComponent<PoolInstance>());
    }

    [Fact]
    public void PickOneAndPlayPlaysARandomClipAtPositionOrCamera()
    {
        var cam = new GameObject("Cam") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        var clips = new[] { AudioClip.Create("a", 100, 1, 1000, false), AudioClip.Create("b", 100, 1, 1000, false) };
        var mixer = new AudioMixerGroup();
        UnityHost.PlayedSounds.Clear();
        clips.PickOneAndPlay(new Vector3(1, 2, 3));
        clips.PickOneAndPlay(mixer);
        // An empty array plays nothing, so only two sounds are recorded.
        new AudioClip[0].PickOneAndPlay(Vector3.zero);
        var played = UnityHost.PlayedSounds;
        Assert.Equal(2, played.Count);
        Assert.All(played, p => Assert.Contains(p.clip, clips));
        Assert.Equal(new Vector3(1, 2, 3), played[0].position);
        Assert.Null(played[0].mixer);
        // The mixer overload plays at the main camera's position, routed to the mixer and spatial.
        Assert.Equal((cam.transform.position, mixer, true), (played[1].position, played[1].mixer, played[1].spatial));
    }

    [Fact]
    public void LayoutRebuildWaitsTheDelayAndHonoursImmediate()
    {
        var go = Make("L", null, true);
        var a = go.AddComponent<AutoRebuildLayout>();
        Set(a, "m_Delay", 2);
        go.SetActive(true);
        Frames(1);
        // Nothing rebuilds after one frame with a delay of 2; the second frame rebuilds
        // immediately by default.
        Assert.Empty(UnityHost.LayoutRebuilds);
        Frames(1);
        Assert.Equal(((RectTransform)go.transform, true), UnityHost.LayoutRebuilds.Single());
        // After m_Immediate is cleared and the object is re-enabled, the second rebuild is not
        // immediate.
        Set(a, "m_Immediate", false);
        go.SetActive(false);
        go.SetActive(true);
        Frames(2);
        Assert.False(UnityHost.LayoutRebuilds[1].immediate);
    }

    [Fact]
    public void CameraScalerSizesMainCameraByScreenWidth()
    {
        var main = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
        var other = new GameObject("Other").AddComponent<Camera>();
        var go = Make("S");
        var s = go.AddComponent<CameraScaler>();
        Set(s, "m_Camera", other);
        // m_UseMainCamera overrides the assigned camera, so only the main camera is resized.
        Set(s, "m_UseMainCamera", true);
        s.scaleFactor = 50;
        Screen.width = 1000;
        go.SetActive(true);
        Frames(1);
        // For a screen width of 1000 and a scaleFactor of 50, the expected size is 10.
        Assert.Equal(10f, main.orthographicSize);
        Assert.NotEqual(10f, other.orthographicSize);
    }

    [Fact]
    public void CanvasHotfixScalesWithScreenOnlyBelowReferenceSize()
    {
        var go = Make("C");
        var cs = go.AddComponent<CanvasScaler>();
        Set(go.AddComponent<CanvasScreenSizeHotfix>(), "m_CanvasScaler", cs);
        (Screen.width, Screen.height) = (1280, 600);
        go.SetActive(true);
        Assert.Equal((CanvasScaler.ScaleMode.ScaleWithScreenSize, new Vector2(1280, 720), 0.5f), (cs.uiScaleMode, cs.referenceResolution, cs.matchWidthOrHeight));
        (Screen.width, Screen.height) = (1920, 1080);
        Frames(1);
        Assert.Equal(CanvasScaler.ScaleMode.ConstantPixelSize, cs.uiScaleMode);
    }

    /// <summary>
    /// Each call makes a fresh folder with a hyphen-free GUID name, so tests do not see each
    /// other's files.
    /// </summary>
    static string TempDir() => Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, Guid.NewGuid().ToString("N"))).FullName;

    // A fresh saves folder for this test (player: beside dataPath; editor: persistentDataPath).
    static string Saves()
    {
        Application.dataPath = Path.Combine(Application.persistentDataPath, "Data");
        // Clearing the cache makes savesPath recompute for the current dataPath, platform and
        // editor flag.
        Set(typeof(Paths), "m_CachedSavesPath", null);
        return Paths.savesPath;
    }

    static void ResetNews()
    {
        // Matches the state at process start: no fetch coroutine, no cooldown, showing allowed.
        Set(typeof(NewsDisplay), "getter", null);
        Set(typeof(NewsDisplay), "cooldown", 0u);
        Set(typeof(NewsDisplay), "show", true);
    }

    // Focus lost, then back after the given minutes away.
    static void Away(double minutes)
    {
        UnityHost.SetFocus(false);
        // Callers boot first, so the manager exists; backdating m_Now is what makes the focus
        // return count as time away.
        var m = Object.FindObjectOfType<NewsDisplay.NewsDisplayMananger>();
        Set(m, "m_Now", DateTime.UtcNow.AddMinutes(-minutes));
        UnityHost.SetFocus(true);
    }

    static RectTransform Canvas()
    {
        var c = Make("Canvas", null, true);
        c.SetActive(true);
        return (RectTransform)c.transform;
    }

    // Steps frames (with a short real sleep for the network) until found gives an object, or null after max frames.
    static T Until<T>(Func<T> found, int max = 500) where T : Object
    {
        // Each failed check steps one frame and sleeps 10 ms so the local server can answer; the
        // Unity bool check skips destroyed objects.
        for (int i = 0; i < max; i++, UnityHost.Step(), System.Threading.Thread.Sleep(10))
            if (found() is T o && o)
                return o;
        return null;
    }

    static Transition MakeTransition(Type type, out GameObject cover)
    {
        var go = Make("T");
        go.AddComponent<AudioSource>();
        go.AddComponent<Animator>();
        cover = Make("Img", go);
        cover.SetActive(true);
        var raw = cover.AddComponent<RawImage>();
        var clip = AudioClip.Create("c", 100, 1, 1000, false);
        // Each effect needs different fields; every duration is 0.1 s, so a transition fits well
        // within the 60 traced frames.
        var t = (Transition)go.AddComponent(type);
        if (t is TransitionFade f)
            (f.image, f.duration) = (raw, 0.1f);
        if (t is TransitionIris i)
            (i.image, i.shader, i.property, i.duration, i.open, i.close) = (raw, Shader.Find("Iris"), "_R", 0.1f, clip, clip);
        if (t is TransitionWipe w)
        {
            // The wipe hides its loading object rather than the image, so that object becomes the
            // cover reported to the caller.
            cover = w.loading = Make("Loading", go);
            (w.image, w.shader, w.wipe) = (raw, Shader.Find("Wipe"), clip);
        }
        go.SetActive(true);
        return t;
    }

    // The shipped news data plus a bad entry and one without a body.
    static string PromoData()
    {
        // The stub data folder is found four levels above the test assembly and copied into a temp
        // folder, so extra entries can be added without touching it.
        string src = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(GameTest).Assembly.CodeBase).LocalPath), "..", "..", "..", "..", "stubs", "NewsServer", "data")), dir = TempDir();
        // File.Copy does not create folders, so imgs is made first.
        Directory.CreateDirectory(Path.Combine(dir, "imgs"));
        foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            File.Copy(f, dir + f.Substring(src.Length));
        // Bad.json is cut off mid-object so parsing fails; NoBody.json has a headline, image and
        // link but no body.
        File.WriteAllText(Path.Combine(dir, "Bad.json"), "{\"headline\": ");
        File.WriteAllText(Path.Combine(dir, "NoBody.json"), "{\"headline\": {\"en\": \"Hi\"}, \"image\": {\"en\": \"thumb.png\"}, \"links\": {\"linux\": \"l\"}}");
        return dir;
    }

    static PromoDisplay Promo(List<int> raised, out GameObject panel)
    {
        var go = Make("Promo");
        panel = Make("Panel", go);
        var p = go.AddComponent<PromoDisplay>();
        Set(p, "m_Panel", panel);
        // The image, title T and body B are children of the panel, so the tests can check the
        // panel's visibility and find B by name.
        Set(p, "m_RawImage", Make("I", panel).AddComponent<RawImage>());
        foreach (var n in new[] { "T", "B" })
        {
            var t = Make(n, panel);
            t.SetActive(true);
            Set(p, n == "T" ? "m_Title" : "m_Body", t.AddComponent<Text>());
        }
        p.defaultEvent.AddListener(() => raised.Add(1));
        go.SetActive(true);
        p.DisplayPromoOrDefault();
        var shown = panel;
        int before = raised.Count;
        // Waits until the panel shows or a new default event is raised, whichever comes first,
        // since both outcomes end the display attempt.
        Until(() => shown.activeSelf || raised.Count > before ? shown : null);
        return p;
    }
}
