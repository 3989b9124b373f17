// Tests of the studio's small shared components and extensions, and PanelExplicitNavigation's direction scoring.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Locate;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using DS = DisableByTheRestOfTheSession;

/// <summary>
/// Each test builds its own objects through Add and Make, sets private fields by reflection before
/// activation, and drives the simulated player with Frames, Input and UnityHost, so setup order
/// matters: fields first, then On.
/// </summary>
public class SharedComponentsTests : GameTest
{
    /// <summary>
    /// Restores the static state these tests change (localization table, preferred language, cached
    /// saves path, current input context) so the next test starts from the same defaults; the
    /// English-text assertions below depend on PreferredLanguage going back to "en".
    /// </summary>
    public override void Dispose()
    {
        Set(typeof(Localized), "table", null);
        Localized.PreferredLanguage = "en";
        Set(typeof(Paths), "m_CachedSavesPath", null);
        Set(typeof(InputContext), "current", null);
        base.Dispose();
    }

    [Fact]
    public void LevelCompletedTextAppliesLocalizedStringToTextAndTmp()
    {
        // Covers both a legacy Text and a TextMeshPro label, and expects the English value of each
        // key.
        var t = Add<Text>("a", true); var m = Add<TMPro.TextMeshProUGUI>("b", true);
        On(t.gameObject.AddComponent<ChangeTextIfLevelIsCompleted>()).Apply(new LocalizedString("YES"));
        On(m.gameObject.AddComponent<ChangeTextIfLevelIsCompleted>()).Apply(new LocalizedString("CANCEL"));
        Assert.Equal("Yes", t.text); Assert.Equal("Cancel", m.text);
    }

    [Fact]
    public void CoroutinesManagerRunsAcrossScenesUntilStopped()
    {
        // R increments n each time it resumes, so n counts how many times the coroutine has run.
        int n = 0;
        IEnumerator R() { while (true) { n++; yield return null; } }
        // A Unity coroutine runs up to its first yield when started, so n is 1 here; the three
        // frames after the scene load resume it three more times, giving 4.
        var c = CoroutinesMananger.Start(R());
        var go = CoroutinesMananger.Instance.gameObject;
        Assert.Equal(HideFlags.HideAndDontSave, go.hideFlags);
        // Loading another scene must not stop the coroutine, which shows that its host object
        // outlives scene changes.
        SceneManager.LoadScene("Main"); Frames(3);
        Assert.Equal(4, n);
        // After Stop, two further frames leave n at 4, and the host object still exists.
        CoroutinesMananger.Stop(c); Frames(2);
        Assert.Equal(4, n); Assert.True(go);
    }

    [Fact]
    public void PointerExitDeselectsOnlyTheSelectedObject()
    {
        var es = On(Add<EventSystem>("es")); var a = On(Add<DeselectOnExit>("a")).gameObject; var b = new GameObject("b");
        // With b selected, exiting a leaves b selected; only when a itself is selected does the
        // exit clear the selection.
        es.SetSelectedGameObject(b); UnityHost.PointerExit(a); Assert.Equal(b, es.currentSelectedGameObject);
        es.SetSelectedGameObject(a); UnityHost.PointerExit(a); Assert.Null(es.currentSelectedGameObject);
    }

    [Fact]
    public void DestroyEventDestroysTheTarget()
    {
        var t = new GameObject("t"); var d = Add<DestroyTargetEvent>("d");
        // Destroy takes effect at the end of a frame, so a frame is stepped before checking;
        // Assert.False uses Unity's bool conversion, which is false for destroyed objects.
        Set(d, "m_Target", t); On(d).DestroyEvent(); Frames();
        Assert.False(t);
    }

    [Fact]
    public void TargetFollowsOrOpposesOtherBehaviourOrObject()
    {
        // The target t is an AudioSource and the watched behaviour o is an Animator, both on the
        // same object; x is a separate GameObject used as the alternative watched object.
        var c = Add<DisableBehaviourIfOther>("d"); var t = c.gameObject.AddComponent<AudioSource>(); var o = c.gameObject.AddComponent<Animator>(); var x = new GameObject("x");
        Set(c, "m_Target", t); Set(c, "m_OtherBehaviour", o); On(c);
        // With the default setting, the target copies the watched behaviour: o disabled makes t
        // disabled.
        o.enabled = false; Frames(); Assert.False(t.enabled);
        // Clearing m_IsDisabled reverses the link: o is still disabled, so t becomes enabled.
        Set(c, "m_IsDisabled", false); Frames(); Assert.True(t.enabled);
        // With no behaviour but a watched GameObject, the same reversed rule applies to activity:
        // active x gives disabled t, inactive x gives enabled t.
        Set(c, "m_OtherBehaviour", null); Set(c, "m_OtherGameObject", x); Frames(); Assert.False(t.enabled);
        x.SetActive(false); Frames(); Assert.True(t.enabled);
        // With nothing to watch, the component leaves the target alone, so a manual disable stays
        // in place.
        Set(c, "m_OtherGameObject", null); t.enabled = false; Frames(); Assert.False(t.enabled);
    }

    [Fact]
    public void SessionTagKeepsLaterObjectsDisabledUntilEnabled()
    {
        // Two components share the tag "t"; the first to activate keeps its object active and
        // marks the tag, and the second one's object goes inactive.
        var a = Add<DS>("a"); var b = Add<DS>("b"); Set(a, "disableTag", "t"); Set(b, "disableTag", "t");
        On(a); On(b);
        Assert.True(a.gameObject.activeSelf); Assert.False(b.gameObject.activeSelf); Assert.True(DS.IsDisabled("t"));
        DS.Enable("t"); Assert.False(DS.IsDisabled("t"));
        // A second Enable of an already enabled tag changes nothing and only logs.
        DS.Enable("t"); Assert.True(Logged("Tag \"t\" already enabled."));
    }

    [Fact]
    public void OcclusionCullingTurnedOffOnOwnOrMainCamera()
    {
        var main = Add<Camera>("m"); main.gameObject.tag = "MainCamera"; var own = Add<Camera>("o");
        // b is given its own camera, while a has none and falls back to the camera tagged
        // MainCamera; both cameras end with occlusion culling off.
        var b = Add<DisableCulling>("b"); Set(b, "_camera", own);
        On(main); On(own); On(b); On(Add<DisableCulling>("a")); Frames();
        Assert.False(main.useOcclusionCulling); Assert.False(own.useOcclusionCulling);
    }

    /// <summary>
    /// Rows: list 0 is the mobile list, 1 the standalone list, 2 the standalone list then cleared;
    /// the object goes inactive only when the current platform is in the list, and a cleared list
    /// keeps it active everywhere.
    /// </summary>
    [Theory]
    [InlineData(0, RuntimePlatform.Android, false)]
    [InlineData(0, RuntimePlatform.LinuxPlayer, true)]
    [InlineData(1, RuntimePlatform.LinuxPlayer, false)]
    [InlineData(2, RuntimePlatform.LinuxPlayer, true)]
    public void PlatformListDisablesObjectOnListedRuntimePlatforms(int list, RuntimePlatform p, bool active)
    {
        var d = Add<DisableForRuntimePlataform>("d");
        if (list == 0) d.MobileOnly(); else d.StandaloneOnly();
        if (list == 2) d.Clear();
        Application.platform = p; On(d);
        Assert.Equal(active, d.gameObject.activeSelf);
    }

    /// <summary>
    /// Outside the editor the platform picks the set (Android gives mobile, LinuxPlayer gives
    /// standalone); in the editor the simulation value decides instead, so sim 1 gives mobile and
    /// sim 2 gives standalone, regardless of the platform.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.Android, false, 0, true)]
    [InlineData(RuntimePlatform.LinuxPlayer, false, 1, false)]
    [InlineData(RuntimePlatform.LinuxEditor, true, 1, true)]
    [InlineData(RuntimePlatform.Android, true, 2, false)]
    public void TargetPlatformOrEditorSimulationPicksMobileOrStandaloneObjects(RuntimePlatform p, bool editor, int sim, bool mobile)
    {
        // The object of the set that should end inactive is switched on beforehand, so the
        // assertions prove the component set both sets rather than leaving their initial state.
        var d = Add<DisableForTargetPlataform>("d"); var m = Make("m"); var s = Make("s"); (mobile ? s : m).SetActive(true);
        Set(d, "m_Mobile", new[] { m }); Set(d, "m_Standalone", new[] { s });
        // Simulate is a non-public nested enum, so the row's integer is turned into that enum by
        // reflection.
        Set(d, "m_EditorSimulation", Enum.ToObject(d.GetType().GetNestedType("Simulate", BindingFlags.NonPublic), sim));
        Application.platform = p; Application.isEditor = editor; On(d);
        Assert.Equal(mobile, m.activeSelf); Assert.Equal(!mobile, s.activeSelf);
    }

    [Fact]
    public void HintShowsOnPointerEnterAndHidesOnExitOrClick()
    {
        // Without an animator the hint shows by toggling the target object.
        var h = Add<DisplayHint>("h"); var g = h.gameObject; var t = Make("t"); Set(h, "m_Target", t); On(h);
        UnityHost.PointerEnter(g); Assert.True(t.activeSelf);
        UnityHost.PointerExit(g); Assert.False(t.activeSelf);
        // A click after entering hides the hint just as an exit does.
        UnityHost.PointerEnter(g); UnityHost.PointerClick(g); Assert.False(t.activeSelf);
        // Once an animator is assigned, pointer events drive its "Hint" bool; the target that the
        // click hid ends active after the exit, so in this mode the exit does not hide it.
        var an = g.AddComponent<Animator>(); Set(h, "m_Animator", an);
        UnityHost.PointerEnter(g); Assert.True(an.GetBool("Hint"));
        UnityHost.PointerExit(g); Assert.False(an.GetBool("Hint")); Assert.True(t.activeSelf);
    }

    [Fact]
    public void LanguageDropdownListsLanguagesAndSetsPreferredOne()
    {
        var p = Add<DropdownPickLanguage>("p", true); var d = p.gameObject.AddComponent<Dropdown>();
        // LanguageItem is a non-public nested type with public text and value fields, so the two
        // items (pt, en) are built by reflection.
        var t = p.GetType().GetNestedType("LanguageItem", BindingFlags.NonPublic); var items = Array.CreateInstance(t, 2);
        for (int i = 0; i < 2; i++)
        {
            var v = i == 0 ? "pt" : "en"; var o = Activator.CreateInstance(t);
            t.GetField("text").SetValue(o, new LocalizedString("LANGUAGE_" + v.ToUpper())); t.GetField("value").SetValue(o, v); items.SetValue(o, i);
        }
        Set(p, "m_SupportedLanguages", items); On(p);
        // Options show each language's localized name, and the initial value is 1 because the
        // preferred language is "en", the second item.
        Assert.Equal(new[] { "Português", "English" }, d.options.Select(o => o.text)); Assert.Equal(1, d.value);
        // Choosing index 0 sets the preferred language to "pt", after which localized lookups
        // return Portuguese text while the dropdown stays on 0.
        d.value = 0;
        Assert.Equal("pt", Localized.PreferredLanguage); Assert.Equal("Sim", new LocalizedString("YES").Value); Assert.Equal(0, d.value);
    }

    [Fact]
    public void SelectionHistoryRecordsSelectionsAndAllowsOneInstance()
    {
        var es = On(Add<EventSystem>("es")); var seen = new List<GameObject>(); var a = new GameObject("a"); var b = new GameObject("b");
        EventSystemTrackHistory.onSelectEvent.AddListener(seen.Add);
        // Each selection change is reported once, in order, and the class keeps the current and
        // the previous selection.
        es.SetSelectedGameObject(a); Frames(); es.SetSelectedGameObject(b); Frames(2);
        Assert.Equal(new[] { a, b }, seen); Assert.Equal(b, EventSystemTrackHistory.currentSelected); Assert.Equal(a, EventSystemTrackHistory.lastSelected);
        // A second history component destroys itself and logs, because only one instance may
        // exist.
        var x = On(Add<EventSystemTrackHistory>("x")); Frames();
        Assert.False(x); Assert.True(Logged("Multiple instances"));
    }

    [Fact]
    public void MovieGetsRenderTextureFadesInAndResumesOnEnable()
    {
        var f = Add<FadeInMovieOnLoad>("f", true); var vp = f.gameObject.AddComponent<VideoPlayer>(); var img = f.gameObject.AddComponent<RawImage>();
        // The clip is 64 by 32, and the created RenderTexture takes exactly those dimensions and
        // is shared between the player output and the RawImage.
        vp.clip = new VideoClip { width = 64, height = 32 };
        Set(f, "m_VideoPlayer", vp); Set(f, "m_Image", img); Set(f, "m_FadeDuration", 0.5f); On(f);
        var rt = (RenderTexture)img.texture; Assert.Equal(64, rt.width); Assert.Equal(32, rt.height); Assert.Equal(rt, vp.targetTexture); Assert.Equal(0f, img.color.a);
        // After 10 frames the alpha is partway through the 0.5 second fade, and after 40 frames in
        // total it has reached full white.
        Frames(10); Assert.InRange(img.color.a, 0.1f, 0.9f);
        Frames(30); Assert.Equal(Color.white, img.color);
        // Re-enabling moves the video time from 0 to somewhere in 0.5 to 1 without stepping a
        // frame.
        f.enabled = false; vp.time = 0; f.enabled = true; Assert.InRange(vp.time, 0.5, 1);
    }

    [Fact]
    public void LifeTimeEventsFireOnAwakeEnableAndDisable()
    {
        var e = Add<GameObjectLifeTimeEvents>("e"); var s = "";
        e.awake.AddListener(() => s += "a"); e.onEnable.AddListener(() => s += "e"); e.onDisable.AddListener(() => s += "d");
        On(e); e.gameObject.SetActive(false); e.gameObject.SetActive(true);
        // Expected order: awake, enable, then disable and enable for the deactivate and
        // reactivate.
        Assert.Equal("aede", s);
    }

    [Fact]
    public void TransformPathDrawsGizmoSplineThroughNodes()
    {
        var p = Add<GoTransformPath>("p");
        var n = new[] { Vector3.zero, new Vector3(1, 2, 0), new Vector3(3, 0, 1) }.Select(v => { var t = new GameObject().transform; t.position = v; return t; }).ToList();
        // With only one node there is no segment to draw, so no gizmo is recorded.
        p.nodes = n.Take(1).ToList(); p.pathResolution = 10; p.pathColor = Color.red; On(p);
        UnityHost.DrawGizmos(); Assert.Empty(Gizmos.Drawn);
        p.nodes = n; UnityHost.DrawGizmos();
        // Three nodes at pathResolution 10 give 10 red line segments in total, not 10 per span.
        var l = Gizmos.Drawn; Assert.Equal(10, l.Count); Assert.All(l, d => Assert.Equal(Color.red, d.color));
        // The first segment starts at node 0, segment 4 ends at node 1, and segment 9 ends at node
        // 2; the last check uses Vector3's == operator, which compares within a small tolerance,
        // because that point is computed rather than copied.
        Assert.Equal(n[0].position, l[0].a); Assert.Equal(n[1].position, l[4].b); Assert.True(n[2].position == l[9].b);
        // Every segment starts where the previous one ended, so the drawn path is continuous.
        Assert.All(l.Skip(1), d => Assert.Equal(l[l.IndexOf(d) - 1].b, d.a));
    }

    [Fact]
    public void GradientOverridesBuildTexturesAndRebuildReplacesThem()
    {
        var g = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 1) } };
        var a = Add<RawImage>("a", true); var b = Add<MeshRenderer>("b"); var c = Add<SpriteRenderer>("c", true);
        var ci = c.gameObject.AddComponent<Image>(); var cr = c.gameObject.AddComponent<RawImage>();
        var all = new MonoBehaviour[] { a.gameObject.AddComponent<GradientImageOverride>(), b.gameObject.AddComponent<GradientMaterialOverride>(), c.gameObject.AddComponent<GradientSprite>() };
        foreach (var o in all) { Set(o, "m_Gradient", g); Set(o, "m_Steps", 4); On(o); }
        Frames();
        // A 4-step texture is one pixel high and samples the gradient at 0, 0.25, 0.5 and 0.75, so
        // the last pixel is not the gradient's end colour.
        void Px(Texture t) { Assert.Equal(1, t.height); Assert.Equal(Enumerable.Range(0, 4).Select(i => (Color32)g.Evaluate(i / 4f)), ((Texture2D)t).GetPixels32()); }
        Px(a.texture); Px(b.material.mainTexture); Px(c.sprite.texture);
        // GradientSprite also hands its sprite to an Image and its texture to a RawImage on the
        // same object.
        Assert.Equal(c.sprite, ci.sprite); Assert.Equal(c.sprite.texture, cr.texture); Assert.NotNull(a.material);
        var old = new UnityEngine.Object[] { a.texture, a.material, b.material, b.material.mainTexture, c.sprite, c.sprite.texture };
        // Rebuild must destroy every texture, material and sprite it created before and make new
        // ones; the old references all read as destroyed.
        foreach (var o in all) Call(o, "Rebuild");
        Assert.All(old, o => Assert.False(o)); Px(a.texture);
    }

    [Fact]
    public void InputContextSwapsSpriteAndObjectsByLastInput()
    {
        Call(typeof(InputContext), "Init");
        var img = Add<InputContextImage>("i", true); var ui = img.targetGraphic = img.gameObject.AddComponent<Image>();
        var s = new[] { new Sprite(), new Sprite(), new Sprite() }; img.touch = s[0]; img.keyboard = s[1]; img.joystick = s[2];
        var o = Add<InputContextObjects>("o"); var x = new GameObject("x");
        // Objects are active only under touch or joystick input, while the image shows the sprite
        // for the current input kind.
        o.activeWhen = InputContextObjects.InputType.Touch | InputContextObjects.InputType.Joystick; o.tartgeObjects = new[] { x };
        On(img); On(o);
        var seen = "";
        void Look() => seen += Array.IndexOf(s, ui.sprite) + (x.activeSelf ? "+" : "-");
        Look();
        Input.touches.Add(new Touch()); Frames(); Look();
        Input.touches.Clear(); Input.PressKey(KeyCode.Escape); Input.PressButton("Cancel"); Frames(); Look();
        Input.PressKey(KeyCode.JoystickButton0); Input.PressButton("Submit"); Frames(); Look();
        Input.SetMouseButton(0, true); Frames(); Look();
        // Trace: start keyboard sprite, x off (1-); touch gives 0+; Escape with Cancel gives 1-;
        // joystick button with Submit gives 2+; a mouse button goes back to the keyboard sprite
        // with x off (1-).
        Assert.Equal("1-0+1-2+1-", seen);
    }

    [Fact]
    public void KeysAndButtonsInvokeButtonAndCustomEvents()
    {
        var c = Add<InvokeEventsOnInput>("c"); var b = c.gameObject.AddComponent<Button>(); int n = 0, m = 0;
        b.onClick.AddListener(() => n++); Get<UnityEvent>(c, "m_CustomEvents").AddListener(() => m++);
        // The key list is the older input path, and using it logs the "obsolete Keys" warning
        // checked below.
        Set(c, "m_Button", b); Set(c, "m_Keys", new List<KeyCode> { KeyCode.Escape }); Set(c, "m_Buttons", new List<string> { "Submit" }); On(c);
        Input.PressKey(KeyCode.Escape); Input.PressButton("Submit"); Frames();
        Input.PressButton("Submit"); Frames(); Frames();
        // Across these frames the button's onClick and the custom event each run twice.
        Assert.Equal(2, n); Assert.Equal(2, m); Assert.True(Logged("obsolete Keys"));
        // With m_AnyKey set, an unlisted key such as Space also raises the custom event.
        Set(c, "m_AnyKey", true); Input.PressKey(KeyCode.Space); Frames();
        Assert.Equal(3, m);
    }

    [Fact]
    public void MaxAndMinIndexGiveFirstExtremeOrMinusOne()
    {
        // Ties resolve to the first index, and an all-negative array still gives a real index, so
        // the search does not start from a value of 0.
        Assert.Equal(1, new[] { 3, 7, 7, 1 }.MaxIndex()); Assert.Equal(0, new[] { -5, -9 }.MaxIndex());
        Assert.Equal(1, new[] { 3, 1, 1, 7 }.MinIndex()); Assert.Equal(0, new[] { 5, 9 }.MinIndex());
        // An empty array gives -1 from both methods.
        Assert.Equal(-1, new int[0].MaxIndex()); Assert.Equal(-1, new int[0].MinIndex());
    }

    [Fact]
    public void BackKeyPressesHighestOrderButtonUnlessDropdownIsOpen()
    {
        var s = "";
        GameObject P(int o)
        {
            // The Button is read from the object rather than added here, so the component brings
            // its own Button.
            var p = Add<PressButtonWhenAndroidBackIsPressed>("p"); p.order = o; On(p);
            p.GetComponent<Button>().onClick.AddListener(() => s += o);
            return p.gameObject;
        }
        void Esc() { Input.PressKey(KeyCode.Escape); Frames(); }
        var top = P(2); P(1);
        // Escape presses only the highest order active button, "2"; with it inactive the next one,
        // "1", is pressed.
        Esc(); top.SetActive(false); Esc();
        var panel = new GameObject("panel"); var d = On(Add<MyDropdown>("d", true)); d.transform.SetParent(panel.transform);
        // While the dropdown is shown Escape presses nothing; once its panel is inactive, Escape
        // presses the order 1 button again, giving "211" in all.
        d.Show(); Esc(); panel.SetActive(false); Esc();
        Assert.Equal("211", s);
    }

    [Fact]
    public void ProxyInvokesItsEvents()
    {
        var p = Add<ProxyInvoke>("p"); int n = 0; p.events.AddListener(() => n++);
        On(p).Inoke();
        Assert.Equal(1, n);
    }

    [Fact]
    public void RectEdgeCentresAndRadius()
    {
        // The rect spans x 1 to 5 and y 2 to 12; the top centre uses yMin (3,2) and the bottom
        // uses yMax (3,12), while the side centres sit at mid-height 7.
        var r = new Rect(1, 2, 4, 10);
        Assert.Equal(new Vector2(3, 2), r.GetTopCenter()); Assert.Equal(new Vector2(3, 12), r.GetBottomCenter());
        Assert.Equal(new Vector2(1, 7), r.GetLeftCenter()); Assert.Equal(new Vector2(5, 7), r.GetRightCenter());
        // For this rect Radius returns 10, the same as its height.
        Assert.Equal(10, r.Radius());
    }

    [Fact]
    public void ScreenshotCapturesScaledShotIntoImage()
    {
        var cam = Add<Camera>("c"); cam.gameObject.tag = "MainCamera"; var img = On(Add<Image>("i", true));
        var s = Add<SimpleScreenshot>("s"); s.m_UseScreenSize = true; s.m_ResolutionScale = 0.5f; s.m_SetImage = img;
        On(cam); On(s); Frames();
        // Before any shot the image is disabled, and the empty camera field has been filled with
        // the main camera.
        Assert.False(img.enabled); Assert.Equal(cam, s.m_Camera);
        s.TakeShot(); Frames();
        // At scale 0.5 the screen-sized shot is 640 by 360, and at 0.1 the static shot is 128 by
        // 72; both pairs come from the same screen size.
        Assert.Equal(640, s.Shot.width); Assert.Equal(360, s.Shot.height); Assert.Equal(s.Shot, img.sprite.texture);
        // After the capture the camera's target texture is cleared, so the camera renders normally
        // again.
        Assert.True(img.enabled); Assert.Null(cam.targetTexture);
        var t = SimpleScreenshot.TakeSimpleShot(0.1f); Assert.Equal(128, t.width); Assert.Equal(72, t.height);
    }

    [Fact]
    public void TouchscreenCallsOnlyLogOutsideWindowsPlayer()
    {
        Application.isEditor = true; StandaloneTouchscreen.Enable();
        Assert.True(Logged("only supported on player"));
        Application.isEditor = false; StandaloneTouchscreen.SetHoldActionEnabled(false); StandaloneTouchscreen.Disable();
        Assert.Null(StandaloneTouchscreen.FindInstance());
        // Three messages in total say the feature is supported only on Windows.
        Assert.Equal(3, UnityHost.Logs.Count(l => l.message.Contains("only supported on windows")));
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, true)]
    [InlineData(RuntimePlatform.LinuxPlayer, false)]
    public void SpriteSwapsToMobileSpriteOnMobile(RuntimePlatform p, bool mobile)
    {
        var s = Add<SwapSpriteForRuntimePlataform>("s"); Sprite a = new Sprite(), m = new Sprite();
        Set(s, "m_Sprite", a); Set(s, "m_SpriteMobile", m); Application.platform = p; On(s);
        // The SpriteRenderer is read rather than added, so the component supplies it.
        Assert.Equal(mobile ? m : a, s.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void TransformExtensionsReparentReorderFindResizeCloneAndClear()
    {
        // p is a RectTransform at x 5 with children a, b and c, and g is a grandchild under a.
        var p = Make("p", rect: true).transform; p.position = new Vector3(5, 0, 0);
        var k = "abc".Select(ch => Make(ch.ToString(), p.gameObject).transform).ToArray(); var g = Make("g", k[0].gameObject);
        var x = new GameObject("x").transform; x.position = Vector3.one; x.localScale = 2 * Vector3.one;
        // SetParentAndReset puts x at b's world position and resets its scale of 2 back to 1.
        x.SetParentAndReset(k[1]); Assert.Equal(k[1].position, x.position); Assert.Equal(Vector3.one, x.localScale);
        // c starts at sibling index 2; MoveBack moves it to 1 and MoveFront moves it back to 2.
        k[2].MoveBack(); Assert.Equal(1, k[2].GetSiblingIndex()); k[2].MoveFront(); Assert.Equal(2, k[2].GetSiblingIndex());
        // IsChild accepts the grandchild g, so it checks all descendants, yet it is false for the
        // parent itself and for the reverse relation.
        Assert.True(p.IsChild(g)); Assert.False(k[0].IsChild(p)); Assert.False(p.IsChild(p));
        // FindChildEvenyDisabled finds the direct child b but not the grandchild g.
        Assert.Equal(k[1], p.FindChildEvenyDisabled("b")); Assert.Null(p.FindChildEvenyDisabled("g"));
        // Growing to 5 adds two children, and the fifth already has a child, so the added children
        // are copies of existing ones rather than empty objects.
        p.ResizeChildCount(5); Assert.Equal(5, p.childCount); Assert.Equal(1, p.GetChild(4).childCount);
        // Shrinking to 2 removes the first original child a without a frame step.
        p.ResizeChildCount(2); Assert.Equal(2, p.childCount); Assert.False(k[0]);
        // The last resize requested an immediate layout rebuild of p.
        Assert.Equal((p as RectTransform, true), UnityHost.LayoutRebuilds.Last());
        var q = Make("q", rect: true).transform; q.position = new Vector3(0, 9, 0);
        var r = (RectTransform)Make("r", p.gameObject, true).transform; r.anchoredPosition = new Vector2(3, 4); r.sizeDelta = new Vector2(7, 8);
        // The clone is parented under q but keeps r's world position and sizeDelta.
        var c = r.CloneInPlace(q); Assert.Equal(q, c.parent); Assert.Equal(r.position, c.position); Assert.Equal(r.sizeDelta, c.sizeDelta);
        p.RemoveAllChildren(); Assert.Equal(0, p.childCount);
    }

    [Fact]
    public void SavesPathPerPlatformAndEncryptionRoundTrip()
    {
        // dataPath is placed under root/a/b/Data so that each platform's saves folder can be
        // checked against a known layout.
        var root = Application.persistentDataPath; Application.dataPath = Path.Combine(root, "a", "b", "Data");
        // Android saves into persistentDataPath itself; LinuxPlayer beside Data in a/b; OSXPlayer
        // one level higher in a.
        foreach (var (p, rel) in new[] { (RuntimePlatform.Android, ""), (RuntimePlatform.LinuxPlayer, "a/b/Saves"), (RuntimePlatform.OSXPlayer, "a/Saves") })
        {
            // The cached path is cleared on every pass, or the first platform's path would be
            // returned for all three.
            Set(typeof(Paths), "m_CachedSavesPath", null); Application.platform = p;
            Assert.Equal(Path.GetFullPath(Path.Combine(root, rel)), Paths.savesPath); Assert.True(Directory.Exists(Paths.savesPath));
        }
        var ms = new MemoryStream();
        // The using block disposes the writer, which flushes and closes the encrypting stream, so
        // the final bytes are in ms before ToArray is called.
        using (var w = new StreamWriter(CrytoHelper.Encrypt(ms))) w.Write("secret text");
        var enc = ms.ToArray(); Assert.DoesNotContain("secret", Encoding.ASCII.GetString(enc));
        Assert.Equal("secret text", new StreamReader(CrytoHelper.Decrypt(new MemoryStream(enc))).ReadToEnd());
    }

    [Fact]
    public void PanelNavigationScoresDirectionsAndKeepsPresetLinksUnlessOverridden()
    {
        var panel = Add<PanelExplicitNavigation>("panel", true);
        // Layout: A(0,0), B(200,0), C(0,-200), D(200,-200), E(120,-400) and F(400,0); F is made
        // non-interactable, and A gets a preset up link to F.
        var pos = new[] { (0, 0), (200, 0), (0, -200), (200, -200), (120, -400), (400, 0) };
        var s = pos.Select((v, i) =>
        {
            var b = Make(((char)('A' + i)).ToString(), panel.gameObject, true).AddComponent<Button>();
            b.transform.localPosition = new Vector3(v.Item1, v.Item2, 0); return b;
        }).ToList();
        s[5].interactable = false; s[0].navigation = new Navigation { selectOnUp = s[5] };
        On(panel).ReassignNavigation();
        string N(Selectable x) => x ? x.name : "-";
        string Nav() => string.Join(" ", s.Select(x => N(x.navigation.selectOnLeft) + N(x.navigation.selectOnRight) + N(x.navigation.selectOnUp) + N(x.navigation.selectOnDown)));
        // Each group is left, right, up, down. B gets no right link because F cannot be chosen; E
        // picks D for up because D is 80 to the side versus 120 for C; F itself still receives
        // links; A keeps its preset F.
        Assert.Equal("-BFC A--D -DAE C-BE CDD- B--D", Nav());
        Assert.All(s, x => Assert.Equal(Navigation.Mode.Explicit, x.navigation.mode));
        // With m_OverrideAnyway the preset is replaced, and A has nothing above it, so its up link
        // becomes empty while every other link stays the same.
        Set(panel, "m_OverrideAnyway", true); panel.ReassignNavigation();
        Assert.Equal("-B-C A--D -DAE C-BE CDD- B--D", Nav());
    }

    /// <summary>
    /// rect asks Make for a RectTransform object, which UI components such as Text or Button need.
    /// </summary>
    static T Add<T>(string name, bool rect = false) where T : Component => Make(name, null, rect).AddComponent<T>();

    /// <summary>
    /// Activating only after the fields are set means the component's Awake and OnEnable see the
    /// configured values; returning the component lets setup and activation chain in one
    /// expression.
    /// </summary>
    static T On<T>(T c) where T : Component
    {
        c.gameObject.SetActive(true);
        return c;
    }
}
