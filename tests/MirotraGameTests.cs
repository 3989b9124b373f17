// Tests of the Mirotra puzzle game's scripts and the rules they rest on, run through the game's code on the stand-in host.
using System.IO;
using System.Linq;
using System.Net;
using Cinemachine;
using Mirotra;
using Mirotra.UI;
using Shell;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game's behaviours through a scripted Unity host. Each test builds objects with Make
/// and Kid, which stay inactive until SetActive, and sets private serialized fields by name through
/// Set and Wire. It then advances time with Frames, Step or Run and checks the outcome. Mouse,
/// touch and pointer input are fed through the host, and played sounds, opened URLs, gizmos,
/// animator triggers and layout rebuilds are read back from the host's records. The cheat switch's
/// static flag and the cached level save are cleared before and after every test, so no test sees
/// another's leftovers.
/// </summary>
public class MirotraGameTests : GameTest
{
    /// <summary>
    /// Counts raises of the shared camera nop-noise event; Control registers the listener, and the
    /// control tests read it to see when a click was refused.
    /// </summary>
    int nop;

    public MirotraGameTests() => Statics();
    public override void Dispose() { Statics(); base.Dispose(); }
    /// <summary>
    /// Both statics outlive a single test: once set, "activated" changes how every later
    /// ActionEnableCheatServer behaves, and "_save" holds the parsed levels file. That is why they
    /// are reset in the constructor and again in Dispose.
    /// </summary>
    static void Statics() { Set(typeof(ActionEnableCheatServer), "activated", false); Set(typeof(LevelDataHelper), "_save", null); }

    GameObject Clicker()
    {
        // The server template sits under an inactive "Prefabs" object, so its own startup never
        // runs; it gets a free port so parallel or repeated runs do not collide on a socket.
        var p = Kid("Server", Make("Prefabs"));
        Set(p.AddComponent<CUDLR.Server>(), "Port", FreePort());
        var go = Make("Cheat");
        go.AddComponent<ActionEnableCheatServer>().serverPrefab = p;
        go.SetActive(true);
        // One frame lets the cheat switch run its startup before any click arrives.
        Frames();
        return go;
    }

    /// <summary>
    /// Sends a first click, then one more after each gap of frames. For example, { 2, 2 } is three
    /// clicks two frames apart. The trailing 30 frames give any server start or scene reload time
    /// to finish.
    /// </summary>
    static void Clicks(GameObject go, int[] gaps)
    {
        UnityHost.PointerClick(go);
        foreach (int g in gaps) { Frames(g); UnityHost.PointerClick(go); }
        Frames(30);
    }

    /// <summary>
    /// Three clicks two frames apart must create exactly one server and reload the scene, which
    /// destroys the switch; Unity's overloaded bool then reads false for it.
    /// </summary>
    [Fact]
    public void CheatSwitchStartsServerOnceAndReloadsScene()
    {
        var go = Clicker();
        Clicks(go, new[] { 2, 2 });
        Assert.Single(Object.FindObjectsOfType<CUDLR.Server>());
        Assert.False(go); // the scene was reloaded
        // After activation, a newly enabled switch is gone within a frame, so a reloaded scene
        // cannot start a second server.
        var later = Make("Later").AddComponent<ActionEnableCheatServer>();
        later.gameObject.SetActive(true);
        Frames();
        Assert.False(later);
    }

    /// <summary>
    /// Neither a fourth quick click nor a 25-frame pause inside the sequence may activate the
    /// cheat: the switch survives and no server exists.
    /// </summary>
    [Theory]
    [InlineData(new[] { 2, 2, 2 })]
    [InlineData(new[] { 2, 25 })]
    public void CheatSwitchIgnoresExtraOrSlowClicks(int[] gaps)
    {
        var go = Clicker();
        Clicks(go, gaps);
        Assert.True(go);
        Assert.Empty(Object.FindObjectsOfType<CUDLR.Server>());
    }

    [Fact]
    public void ConsoleCommandsLoadScenesSetResolutionUnlockAndReload()
    {
        UnityHost.Boot();
        // built counts how many times scene A is constructed, which the final reload check uses;
        // the port is fresh so the HTTP server binds cleanly.
        int built = 0, port = FreePort();
        UnityHost.AddScene("A", s => built++);
        UnityHost.AddScene("B", s => { });
        var go = Make("Cudlr");
        Set(go.AddComponent<CUDLR.Server>(), "Port", port);
        go.SetActive(true);
        void Type(string c)
        {
            // Each command goes through the server's real HTTP endpoint, escaped as a query value;
            // Proxy is null so the loopback request is not routed through a system proxy.
            using (var w = new WebClient { Proxy = null }) w.DownloadString($"http://127.0.0.1:{port}/console/run?command={System.Uri.EscapeDataString(c)}");
            // Five frames give the server time to pick up the request and apply the command before
            // the next assertion.
            Frames(5);
        }
        Type("levels load B");
        // "frombegin" must leave B and return to the Main scene.
        Type("gameplay frombegin");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // Loading two names replaces the current scene with A and adds B beside it, giving two
        // open scenes in that order.
        Type("levels load A B");
        Assert.Equal(new[] { "A", "B" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        // The third argument 1 is read as fullscreen true.
        Type("screen setResolution 800 600 1");
        Assert.Equal((800, 600, true), (Screen.width, Screen.height, Screen.fullScreen));
        Type("gameplay unlockall");
        // Every level of every pack must report unlocked in the level data after "unlockall".
        Assert.All(UnityScenePackHelper.ListPackages().SelectMany(p => p.Levels), l => Assert.True(LevelDataHelper.GetLevelDataByName(l.Name).unlocked));
        Type("gameplay reload");
        // Reload rebuilds A a second time (built goes from 1 to 2) while keeping both scenes open
        // and A active.
        Assert.Equal((2, "A", 2), (built, SceneManager.GetActiveScene().name, SceneManager.sceneCount));
    }

    [Theory]
    [InlineData("screen setResolution 800 600", "expected : screen setResolution <Width> <Height> <isFullscreen>")]
    [InlineData("screen setResolution a b 1", "FormatException")]
    [InlineData("levels load", "you must pass")]
    [InlineData("levels unload A", "Command not found")]
    public void ConsoleReportsBadArgumentsAndUnknownCommandsWithoutEffect(string line, string said)
    {
        // Only text written after this point is searched, so output from earlier commands cannot
        // satisfy the assertion.
        int n = CUDLR.Console.Output.Length;
        CUDLR.Console.Run(line);
        // Run queues the line and Update processes it, then two frames let any scene or screen
        // change surface.
        CUDLR.Console.Update();
        Frames(2);
        Assert.Contains(said, CUDLR.Console.Output.Substring(n));
        // Nothing may change: the screen keeps its 1280 default width and Main stays the active
        // scene.
        Assert.Equal((1280, "Main"), (Screen.width, SceneManager.GetActiveScene().name));
    }

    /// <summary>
    /// Appends one letter per runtime hook, so the call order can be read back as a single string.
    /// </summary>
    class Complex : ComplexBehaviour
    {
        public string log = "";
        protected override void AwakeRuntime() => log += "A";
        protected override void OnEnableRuntime() => log += "E";
        protected override void StartRuntime() => log += "S";
        protected override void UpdateRuntime() => log += "U";
        protected override void LateUpdateRuntime() => log += "L";
        protected override void OnDisableRuntime() => log += "D";
    }

    [Fact]
    public void ComplexBehaviourCallsRuntimeHooksInOrder()
    {
        var go = Make("C");
        var c = go.AddComponent<Complex>();
        go.SetActive(true);
        Frames();
        go.SetActive(false);
        // Activation plus one frame gives Awake, OnEnable, Start, one Update and one LateUpdate,
        // and deactivation adds OnDisable, in exactly that order.
        Assert.Equal("AESULD", c.log);
    }

    [Fact]
    public void AnimatorStateEndDisablesObjectForListedStatesOnly()
    {
        var d = ScriptableObject.CreateInstance<DisableAtEnd>();
        d.states = new[] { "Open" };
        var an = new GameObject().AddComponent<Animator>();
        // Enters state s and then updates it at normalized time t; the return value tells whether
        // the animator's object is still active afterwards.
        bool Play(string s, float t)
        {
            d.OnStateEnter(an, new AnimatorStateInfo(s, 0), 0);
            d.OnStateUpdate(an, new AnimatorStateInfo(s, t), 0);
            return an.gameObject.activeSelf;
        }
        // Open at half time and Idle at its end leave the object active; only Open, the listed
        // state, at its end deactivates it.
        Assert.Equal(new[] { true, true, false }, new[] { Play("Open", 0.5f), Play("Idle", 1), Play("Open", 1) });
    }

    [Fact]
    public void MeshColliderFixWigglesThenRestoresPosition()
    {
        var go = Make("W");
        go.transform.localPosition = new Vector3(1, 2, 3);
        go.AddComponent<Fixes.FixForTheBugWithMeshCollidersThatDoesNotExistsSoItDoesNotNeedAFix>();
        // Seeding with 7 makes the behaviour's random draws repeatable so they can be counted
        // below.
        Random.InitState(7);
        go.SetActive(true);
        Frames(2);
        float after = Random.value;
        Random.InitState(7);
        // Replaying the seed with three Range draws lands on the same next value, which proves the
        // behaviour consumed exactly three draws while it moved the object.
        for (int i = 0; i < 3; i++) Random.Range(-100, 100);
        Assert.Equal(Random.value, after); // it was moved to a random place
        // After the move the original local position must be back.
        Assert.Equal(new Vector3(1, 2, 3), go.transform.localPosition);
    }

    /// <summary>
    /// Exposes the protected GetOrAddComponent helper so the test can call it on another object.
    /// </summary>
    class Ident : IdentifiableBehaviour { public T GetOrAdd<T>(GameObject g) where T : Component => GetOrAddComponent<T>(g); }

    [Fact]
    public void IdentifiableKeepsGuidOnCloneAndFindsComponents()
    {
        var go = Make("I");
        var id = go.AddComponent<Ident>();
        go.SetActive(true);
        // The identifier is 32 lowercase hex characters, and a clone made with Instantiate keeps
        // the same value.
        Assert.Matches("^[0-9a-f]{32}$", id.Guid);
        Assert.Equal(id.Guid, Object.Instantiate(id).Guid);
        var cam = new GameObject().AddComponent<Camera>();
        Assert.Same(cam, id.camera);
        // Destroying the cached camera and creating a new one must make the camera property return
        // the new one rather than a dead reference; the animator property is checked the same way
        // below.
        Object.DestroyImmediate(cam.gameObject);
        cam = new GameObject().AddComponent<Camera>();
        Assert.Same(cam, id.camera);
        var an = go.AddComponent<Animator>();
        Assert.Same(an, id.animator);
        Object.DestroyImmediate(an);
        Assert.Same(go.AddComponent<Animator>(), id.animator);
        var other = new GameObject();
        // With no Animator on other, GetOrAdd adds one there; the second call must return that
        // same component instead of adding another.
        Assert.Same(other, id.GetOrAdd<Animator>(other).gameObject);
        Assert.Same(other.GetComponent<Animator>(), id.GetOrAdd<Animator>(other));
    }

    /// <summary>
    /// Builds a DER element as tag, a one-byte length and the concatenated parts. The single-byte
    /// length only works for content under 128 bytes, which the 512-bit key below keeps to.
    /// </summary>
    static byte[] Der(byte tag, params byte[][] parts) => new[] { tag, (byte)parts.Sum(p => p.Length) }.Concat(parts.SelectMany(p => p)).ToArray();

    [Fact]
    public void RsaParsesModulusAndExponentFromPublicKeyDer()
    {
        // A 512-bit key gives a 64-byte modulus; only the public parts are exported.
        var key = new System.Security.Cryptography.RSACryptoServiceProvider(512).ExportParameters(false);
        // The modulus's top bit is set, so DER needs a leading zero byte to keep the INTEGER
        // positive, giving 65 bytes.
        var mod = new byte[] { 0 }.Concat(key.Modulus).ToArray();
        // Sequence { sequence of the fixed algorithm bytes, BIT STRING (tag 3) holding a zero
        // unused-bits byte then sequence { INTEGER modulus, INTEGER exponent } }. For example,
        // with a 3-byte exponent the outer content totals 92 bytes, still under 128.
        var der = Der(0x30, Der(0x30, new byte[] { 6, 9, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 1, 1, 1, 5, 0 }),
            Der(3, new byte[] { 0 }, Der(0x30, Der(2, mod), Der(2, key.Exponent))));
        byte[] m = null, e = null;
        // The parser takes the key as Base64 text and fills both arrays through ref.
        RSA.SimpleParseASN1(System.Convert.ToBase64String(der), ref m, ref e);
        // The returned modulus keeps the leading zero byte exactly as encoded.
        Assert.Equal(mod, m);
        Assert.Equal(key.Exponent, e);
    }

    /// <summary>
    /// Logs each reported transition as "old&gt;new ", so ignored transitions leave no trace.
    /// </summary>
    class Machine : StateMachineBehaviour<object>
    {
        public string log = "";
        public void Go(object s) => State = s;
        protected override void OnStateChanged(object a, object b) => log += a + ">" + b + " ";
    }

    [Fact]
    public void StateMachineReportsOnlyRealStateChanges()
    {
        var m = Make("M").AddComponent<Machine>();
        m.Go("a");
        m.Go("a");
        m.Go("b");
        // The first change logs ">a" because a null previous state concatenates as empty; setting
        // "a" again logs nothing; the change to "b" logs "a>b" and moves "a" into PreviousState.
        Assert.Equal((">a a>b ", "a", "b"), (m.log, m.PreviousState, m.State));
    }

    /// <summary>
    /// UnityEvent&lt;int&gt; is abstract-generic for serialization purposes, so a concrete subclass
    /// is needed to hold persistent calls.
    /// </summary>
    class IntEvent : UnityEngine.Events.UnityEvent<int> { }
    class Rec : MonoBehaviour { public string log = ""; public void Take(int v) => log += "P" + v; public void Ping() => log += "N"; }

    [Fact]
    public void InvokeOverrideCallsPersistentListenersWithTheArgument()
    {
        var r = Make("R").AddComponent<Rec>();
        var e = new IntEvent();
        e.AddListener(v => r.log += "R" + v);
        UnityHost.AddPersistentCall(e, r, "Take");
        UnityHost.AddPersistentCall(e, r, "Ping");
        // InvokeOverride(5) gives "R5NP5": the runtime listener, the zero-argument Ping, and Take
        // receiving 5. Plain Invoke(6) then gives "R6P6N".
        e.InvokeOverride(5);
        e.Invoke(6);
        Assert.Equal("R5NP5R6P6N", r.log);
    }

    (Tile, GameObject) Control<T>() where T : Component
    {
        // Counts refused clicks via the nop-noise event; the listener stays registered for the
        // rest of the test.
        CommonResources.Instance.CameraNopNoiseEvent.RegisterListener(() => nop++);
        var t = Make("Tile");
        var tile = t.AddComponent<Tile>();
        var c = Kid("Ctl", t);
        // The control's world position is where a played click sound must appear.
        c.transform.position = new Vector3(1, 2, 3);
        c.AddComponent<Animator>();
        c.AddComponent<OutlineBehaviour>();
        c.AddComponent<T>();
        // The control was activated first under the inactive tile, so activating the tile wakes
        // the tile and all the control's components together.
        t.SetActive(true);
        return (tile, c);
    }

    /// <summary>
    /// A 10-sample mono clip, just enough to be a distinct object in the played-sound record.
    /// </summary>
    static AudioClip Clip() => AudioClip.Create("c", 10, 1, 44100, false);

    [Fact]
    public void ClickableFiresOnlyOnScrambledTileAndOutlinesOnHover()
    {
        var (tile, c) = Control<Clickable>();
        var k = c.GetComponent<Clickable>();
        var clip = Clip();
        Wire(k, "m_Sound", clip, "m_TriggerHash", Animator.StringToHash("Press"));
        int ev = 0;
        k.Event.AddListener(() => ev++);
        // Three clicks in turn: before scrambling, while scrambled, and after the state is forced
        // to Solved.
        UnityHost.PointerClick(c);
        tile.Scramble();
        UnityHost.PointerClick(c);
        Set(tile, "m_State", MirotraState.Solved);
        UnityHost.PointerClick(c);
        // Only the scrambled click fires the event; one of the other two raises the nop noise, so
        // the totals are one and one.
        Assert.Equal((1, 1), (nop, ev));
        Assert.Equal(new[] { "Press" }, c.GetComponent<Animator>().firedTriggers);
        // Exactly one sound was played, the wired clip at the control's position (1, 2, 3).
        Assert.Equal((clip, new Vector3(1, 2, 3)), UnityHost.PlayedSounds.Select(s => (s.clip, s.position)).Single());
        var o = c.GetComponent<OutlineBehaviour>();
        // Hovering enables the outline and leaving disables it again.
        UnityHost.PointerEnter(c);
        Assert.True(o.enabled);
        UnityHost.PointerExit(c);
        Assert.False(o.enabled);
    }

    [Fact]
    public void TogglableTogglesOnlyOnScrambledOrSolvedTile()
    {
        var (tile, c) = Control<Togglable>();
        var t = c.GetComponent<Togglable>();
        var an = c.GetComponent<Animator>();
        var on = Clip();
        Wire(t, "m_SoundOn", on, "m_StateHash", Animator.StringToHash("State"));
        int ev = 0;
        t.Event.AddListener(() => ev++);
        UnityHost.PointerClick(c);
        // A click on an unscrambled tile leaves the toggle off.
        Assert.False(t.State);
        tile.Scramble();
        UnityHost.PointerClick(c);
        // On a scrambled tile the click turns the toggle on and mirrors it into the animator's
        // "State" bool.
        Assert.True(an.GetBool("State"));
        Set(tile, "m_State", MirotraState.Solved);
        UnityHost.PointerClick(c);
        // The solved-tile click still toggles back off (events reach 2), while the first, refused
        // click gave the single nop.
        Assert.Equal((1, 2, false, false), (nop, ev, t.State, an.GetBool("State")));
        // Both accepted toggles recorded the wired m_SoundOn clip.
        Assert.Equal(new[] { on, on }, UnityHost.PlayedSounds.Select(s => s.clip));
    }

    [Fact]
    public void DebugColliderDrawsWireCubeAndFpsShowsFrameRates()
    {
        var go = Make("D");
        go.transform.position = new Vector3(1, 2, 3);
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        go.AddComponent<DebugCollider>();
        var text = go.AddComponent<Text>();
        go.AddComponent<DebugFPS>();
        go.SetActive(true);
        UnityHost.DrawGizmos();
        // The collider is drawn as a green wire cube at the object's position with the box's size.
        Assert.Contains(("WireCube", new Vector3(1, 2, 3), new Vector3(2, 2, 2), Color.green), Gizmos.Drawn);
        // Thirty-two frames of 0.02 s (50 fps) and one of 0.04 s (25 fps) produce "49/25/50": 25
        // and 50 are those two rates, with 49 between them.
        UnityHost.Run(32, 0.02f);
        UnityHost.Step(0.04f);
        Assert.Equal("49/25/50", text.text);
    }

    /// <summary>
    /// Builds a camera manager at z = -10 with an orbital camera at pitch 20 and the given yaw,
    /// plus a ping and a pong camera where pong already has priority 11. A shape holds a
    /// collider-bearing tile place with a turnable tile at the origin, so a centre tap hits it. Two
    /// frames let everything start.
    /// </summary>
    MirotraCameraMananger Rig(out Tile tile, out CinemachineVirtualCamera ping, float yaw = 30)
    {
        var cam = Make("Cam");
        cam.transform.position = new Vector3(0, 0, -10);
        var m = cam.AddComponent<MirotraCameraMananger>();
        var orb = Make("Orb");
        orb.transform.eulerAngles = new Vector3(20, yaw, 0);
        ping = Make("Ping").AddComponent<CinemachineVirtualCamera>();
        var pong = Make("Pong").AddComponent<CinemachineVirtualCamera>();
        pong.m_Priority = 11;
        Wire(m, "m_Orbital", orb.AddComponent<CinemachineVirtualCamera>(), "m_Ping", ping, "m_Pong", pong,
            "m_GameoverEvent", ScriptableObject.CreateInstance<GameEvent>(), "m_ShakeEvent", ScriptableObject.CreateInstance<GameEvent>(),
            "m_ShakeProfile", ScriptableObject.CreateInstance<NoiseSettings>());
        var shape = Make("Shape");
        shape.AddComponent<Shape>();
        var place = Kid("Place", shape);
        place.AddComponent<TilePlace>();
        place.AddComponent<BoxCollider>();
        var t = Kid("Tile", place);
        tile = t.AddComponent<Tile>();
        t.AddComponent<Turnable>();
        orb.SetActive(true);
        shape.SetActive(true);
        cam.SetActive(true);
        Frames(2);
        return m;
    }

    /// <summary>
    /// The middle of the 1280 by 720 screen, which looks straight at the rig's tile.
    /// </summary>
    static readonly Vector2 Centre = new Vector2(640, 360);

    /// <summary>
    /// Spreads a gesture over four frames (move, press, move, release), so the press and release
    /// positions are each sampled in their own frame.
    /// </summary>
    static void Press(Vector2 at, Vector2 to)
    {
        Input.mousePosition = at;
        Frames();
        Input.SetMouseButton(0, true);
        Frames();
        Input.mousePosition = to;
        Frames();
        Input.SetMouseButton(0, false);
        Frames();
    }

    /// <summary>
    /// Compares both components to two decimal places.
    /// </summary>
    static void Near(float x, float y, Vector2 v)
    {
        Assert.Equal(x, v.x, 2);
        Assert.Equal(y, v.y, 2);
    }

    [Theory]
    [InlineData(30f)]
    [InlineData(200f)]
    public void CameraOrbitsFocusesTileShakesAndReturnsOnGameOver(float yaw)
    {
        var m = Rig(out var tile, out var ping, yaw);
        var turn = tile.GetComponent<Turnable>();
        Assert.False(turn.enabled);
        // A 50 px right and 20 px down drag adds 50 to yaw and 20 to pitch: 20 + 20 = 40.
        Press(new Vector2(100, 100), new Vector2(150, 80));
        Near(yaw + 50, 40, m.Angle);
        Press(Centre, Centre);
        // Focusing raises ping to 11, level with pong, activates it and enables the tile's
        // Turnable.
        Assert.Equal((MirotraCameraStates.Focused, 11, true, true), (m.State, ping.m_Priority, ping.gameObject.activeSelf, turn.enabled));
        // The focus camera looks at the tile's parent place, not at the tile itself.
        Assert.Same(tile.transform.parent, ping.LookAt);
        // A tap in the corner hits nothing and returns to orbit, hiding ping and disabling
        // Turnable again.
        Press(Vector2.zero, Vector2.zero);
        Assert.Equal((MirotraCameraStates.Orbital, false, false), (m.State, ping.gameObject.activeSelf, turn.enabled));
        Get<GameEvent>(m, "m_ShakeEvent").Raise();
        Frames();
        var noise = Get<CinemachineVirtualCamera>(m, "m_Orbital").GetComponent<CinemachineBasicMultiChannelPerlin>();
        // One frame after a shake the orbital noise runs at a partial gain with a profile set;
        // twenty frames later both are cleared.
        Assert.InRange(noise.m_AmplitudeGain, 0.01f, 0.99f);
        Assert.NotNull(noise.m_NoiseProfile);
        Frames(20);
        Assert.Equal((0f, null), (noise.m_AmplitudeGain, noise.m_NoiseProfile));
        Get<GameEvent>(m, "m_GameoverEvent").Raise();
        // The yaw goes back the short way, from 50 degrees past the default to the default.
        float Off() => ((m.Angle.x - yaw) % 360 + 540) % 360 - 180;
        for (int i = 0; i < 100; i++, Frames())
            Assert.InRange(Off(), -0.01f, 50.01f);
        Near(0, 20, new Vector2(Off(), m.Angle.y));
        // Game over also sets the orbital distance to 7.2.
        Assert.Equal(7.2f, Get<float>(m, "m_OrbitalDistance"), 3);
        Get<GameEvent>(m, "m_GameoverEvent").Raise();
        Frames(100);
        // A second game over and a centre tap must leave the state Over rather than focusing the
        // tile.
        Press(Centre, Centre);
        Assert.Equal(MirotraCameraStates.Over, m.State);
        Assert.Equal(7.2f, Get<float>(m, "m_OrbitalDistance"), 3);
    }

    [Fact]
    public void CameraTapThresholdAndPitchClamp()
    {
        var m = Rig(out _, out _);
        // A 10.5 px move counts as a drag and stays in orbit, while 9.5 px still counts as a tap
        // and focuses.
        Press(Centre, Centre + new Vector2(0, 10.5f));
        Assert.Equal(MirotraCameraStates.Orbital, m.State);
        Press(Centre, Centre + new Vector2(0, 9.5f));
        Assert.Equal(MirotraCameraStates.Focused, m.State);
        // Unfocus returns to orbit so the next drags change the angle.
        m.Unfocus();
        Press(Centre, Centre + new Vector2(0, -500));
        // Dragging 500 px up would push pitch past the top, so it stops at 89.9; 1000 px down
        // stops at -89.9.
        Assert.Equal(89.9f, m.Angle.y, 3);
        Press(Centre, Centre + new Vector2(0, 1000));
        Assert.Equal(-89.9f, m.Angle.y, 3);
        // The Angle setter applies the same clamp: 120 becomes 89.9.
        m.Angle = new Vector2(0, 120);
        Assert.Equal(89.9f, m.Angle.y, 3);
    }

    /// <summary>
    /// Wrap maps into (-180, 180]: 350 and -370 both become -10, 190 becomes -170, and 540 becomes
    /// 180, not -180.
    /// </summary>
    [Theory]
    [InlineData(350, -10)]
    [InlineData(-370, -10)]
    [InlineData(190, -170)]
    [InlineData(540, 180)]
    public void CameraWrapsAnglesIntoHalfTurnRange(float angle, float wrapped)
    {
        Assert.Equal(wrapped, (float)Call(Make("C").AddComponent<MirotraCameraMananger>(), "Wrap", angle), 3);
    }

    [Fact]
    public void SetupSetsMobileFrameRateAndScalesResolutionByDpi()
    {
        Application.platform = RuntimePlatform.Android;
        Screen.dpi = 400;
        Screen.currentResolution = new Resolution { width = 1440, height = 2560 };
        UnityHost.Boot();
        // On Android at 400 dpi the frame rate becomes 60 and both sides shrink by about 0.707:
        // 1440 to 1018 and 2560 to 1810.
        Assert.Equal((60, 1018, 1810), (Application.targetFrameRate, Screen.width, Screen.height));
    }

    [Fact]
    public void OutlineEffectKeepsOneOutlineOnItsLayerAndRemovesItselfOnIos()
    {
        var cam = Make("Main");
        cam.transform.position = new Vector3(5, 0, 0);
        var fx = cam.AddComponent<OutlinePostEffect>();
        // Outlines go on layer 8, and single-outline mode allows only one at a time.
        fx.outlineLayer = new SingleUnityLayer(8);
        Set(fx, "m_SingleOutline", true);
        cam.SetActive(true);
        Frames();
        OutlineBehaviour Lit()
        {
            var g = Make("O");
            g.AddComponent<MeshRenderer>();
            var o = g.AddComponent<OutlineBehaviour>();
            g.SetActive(true);
            return o;
        }
        var a = Lit();
        var b = Lit();
        // The second outline is refused: it stays on layer 0, is disabled, and only the first
        // appears in the list.
        Assert.Equal(new[] { a }, fx.Outlines);
        Assert.Equal((8, 0, false), (a.gameObject.layer, b.gameObject.layer, b.enabled));
        Frames();
        var mask = Get<Camera>(fx, "tempCamera");
        // The mask camera culls to layer 8 alone (1 << 8 = 256) and follows the main camera's
        // position.
        Assert.Equal((256, new Vector3(5, 0, 0)), (mask.cullingMask, mask.transform.position));
        a.enabled = false;
        // Disabling the active outline removes it from the list and puts its object back on layer
        // 0.
        Assert.Equal((0, 0), (fx.Outlines.Count, a.gameObject.layer));
        Application.platform = RuntimePlatform.IPhonePlayer;
        var fx2 = Make("Cam2").AddComponent<OutlinePostEffect>();
        fx2.gameObject.SetActive(true);
        Frames();
        // On iPhone a new effect removes itself within a frame.
        Assert.False(fx2);
    }

    [Fact]
    public void MeshCombineMergesChildMeshesAndDisablesTheirRenderers()
    {
        var p = Make("P");
        // The parent is moved to x = 10, but the combined vertices below carry no such offset,
        // showing they are built in the parent's local space.
        p.transform.position = new Vector3(10, 0, 0);
        var combine = p.AddComponent<SimpleMeshCombine>();
        var col = p.AddComponent<MeshCollider>();
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right } };
        var kids = new[] { Vector3.right, Vector3.up * 2 }.Select(v =>
        {
            var k = Kid("K", p);
            k.transform.localPosition = v;
            k.AddComponent<MeshFilter>().sharedMesh = mesh;
            return k.AddComponent<MeshRenderer>();
        }).ToList();
        Set(combine, "m_Meshes", kids);
        p.SetActive(true);
        Frames();
        var m = p.GetComponent<MeshFilter>().sharedMesh;
        // Each child adds its two vertices shifted by its local position: (1, 0, 0) gives right
        // and 2 right, and (0, 2, 0) gives up 2 and (1, 2, 0).
        Assert.Equal(new[] { Vector3.right, Vector3.right * 2, Vector3.up * 2, new Vector3(1, 2, 0) }, m.vertices);
        // The same combined mesh is given to the parent's collider, and every child renderer is
        // turned off.
        Assert.Same(m, col.sharedMesh);
        Assert.All(kids, r => Assert.False(r.enabled));
    }

    [Fact]
    public void RateOpensConfiguredRatingUrl()
    {
        Make("S").AddComponent<SocialCommonFunctions>().Rate();
        // Rate opens exactly one URL, the "rating.url" config value, which must be an https
        // address.
        Assert.Equal(new[] { Config.LookString("rating.url") }, UnityHost.OpenedUrls);
        Assert.StartsWith("https://", UnityHost.OpenedUrls[0]);
    }

    /// <summary>
    /// A moving touch at height 370 with a given x and per-frame delta.
    /// </summary>
    static Touch Finger(int id, float x, float dx, float dy) => new Touch { fingerId = id, phase = TouchPhase.Moved, position = new Vector2(x, 370), deltaPosition = new Vector2(dx, dy) };

    [Fact]
    public void TrackballPinchZoomsAndTwoFingerDragTurnsAboutCentre()
    {
        var go = Make("Ball");
        var tb = go.AddComponent<Trackball>();
        tb.center = Make("Centre").transform;
        tb.center.position = new Vector3(0, 0, 5);
        // Distance runs from 5 to 10 and radius 0.5 picks the midpoint, 7.5, which puts the ball
        // at z = -2.5 in front of the centre at z = 5.
        Wire(tb, "_distance", new Vector2(5, 10), "_radius", 0.5f);
        go.SetActive(true);
        Frames();
        Assert.Equal(new Vector3(0, 0, -2.5f), go.transform.position);
        // The fingers at 740 and 540 move 40 px apart each, widening the pinch by 80 px, and both
        // rise 10 px.
        Input.touches.Add(Finger(0, 740, 40, 10));
        Input.touches.Add(Finger(1, 540, -40, 10));
        Frames();
        var p = go.transform.position - tb.center.position;
        Assert.Equal(7.1875f, p.magnitude, 3); // pinch: radius 0.5 - 80 / 1280
        Assert.Equal(-0.112f, p.y, 2); // the fingers' rise turns the camera about the centre
        // After turning, the ball still faces the centre exactly.
        Assert.Equal(1f, Vector3.Dot(go.transform.forward, -p.normalized), 3);
    }

    [Fact]
    public void TrackorbitOrbitsWithMouseZoomsWithScrollOrPinchAndClampsPitch()
    {
        var go = Make("Orbit");
        go.transform.eulerAngles = new Vector3(10, 0, 0);
        var o = go.AddComponent<Trackorbit>();
        go.SetActive(true);
        Frames();
        // A 30 px horizontal and 10 px vertical move turn yaw to 30 and pitch from 10 to 0, so at
        // distance 10 the object sits at (-5, -8.66) in x and z.
        Input.mousePosition = new Vector2(30, 10);
        Frames();
        var p = go.transform.position;
        Near(-5, -8.66f, new Vector2(p.x, p.z));
        Input.mouseScrollDelta = new Vector2(0, 0.5f);
        Frames();
        Input.mouseScrollDelta = Vector2.zero;
        // A scroll of 0.5 brings the distance from 10 to 7.5; the delta is cleared at once so it
        // is not applied again.
        Assert.Equal(7.5f, go.transform.position.magnitude, 3);
        Input.mousePosition = new Vector2(30, -1000);
        Frames();
        // A huge downward move clamps pitch at 89.9.
        Assert.Equal(89.9f, Get<float>(o, "m_Angle"), 3);
        Input.touches.Add(Finger(0, 600, -5, 0));
        Input.touches.Add(Finger(1, 700, 5, 0));
        Frames();
        // Fingers at 600 and 700 spreading 5 px each bring the distance from 7.5 to 5.
        Assert.Equal(5f, go.transform.position.magnitude, 3);
    }

    /// <summary>
    /// A pointer event whose raycast hit the given world point, carrying a pointer id so different
    /// fingers can be told apart.
    /// </summary>
    static PointerEventData Hit(Vector3 p, int id = 1) => new PointerEventData(null) { pointerId = id, pointerCurrentRaycast = new RaycastResult { worldPosition = p } };

    [Fact]
    public void TurnableTurnsWithTheDraggingPointerOnly()
    {
        // The turnable sits under an active "Base" parent.
        var go = Make("Turn", new GameObject("Base"));
        var t = go.AddComponent<Turnable>();
        go.SetActive(true);
        UnityHost.BeginDrag(go, Hit(Vector3.right));
        UnityHost.Drag(go, Hit(Vector3.forward));
        // This move from pointer 2 is ignored. Right to forward is -90 and forward to left another
        // -90, giving -180.
        UnityHost.Drag(go, Hit(Vector3.right, 2));
        UnityHost.Drag(go, Hit(Vector3.left));
        Assert.Equal(-180f, t.Angle, 3);
    }

    [Fact]
    public void FirstTutorialShowsHintOnFocusThenScramblesAndHidesWhenSolved()
    {
        var go = Make("Tut");
        var an = go.AddComponent<Animator>();
        var tut = go.AddComponent<Tutorial1>();
        var cam = Make("Cam").AddComponent<MirotraCameraMananger>();
        Wire(cam, "m_Ping", Make("Ping").AddComponent<CinemachineVirtualCamera>(), "m_Pong", Make("Pong").AddComponent<CinemachineVirtualCamera>());
        int unfocused = 0;
        cam.OnTileUnfocused.AddListener(() => unfocused++);
        var locker = Make("Lock");
        var lockAn = locker.AddComponent<Animator>();
        var tile = Kid("T", locker).AddComponent<Tile>();
        tut.Locker = locker.AddComponent<Shape>();
        tut.Camera = cam;
        tut.Text = Kid("Text", go).AddComponent<TextMeshProUGUI>();
        tut.Images.Add(Kid("Img", go).AddComponent<Image>());
        locker.SetActive(true);
        go.SetActive(true);
        Frames();
        // The hint text and image stay hidden until a tile is focused.
        Assert.Equal((false, false), (tut.Text.enabled, tut.Images[0].enabled));
        tut.TileFocused();
        Assert.Equal((true, true), (tut.Text.enabled, tut.Images[0].enabled));
        tut.UserScramble();
        // Scrambling unfocuses the camera once, fires "Memorize" then "Play" on the tutorial
        // animator and "Close" on the locker's.
        Assert.Equal(1, unfocused);
        Assert.Equal(new[] { "Memorize", "Play" }, an.firedTriggers);
        Assert.Equal(new[] { "Close" }, lockAn.firedTriggers);
        Frames(100);
        // The tile is still blank after 100 frames and scrambled by 130.
        Assert.Equal(MirotraState.Blank, tile.State);
        Frames(30);
        Assert.Equal(MirotraState.Scrambled, tile.State);
        // Solving hides the whole tutorial object.
        tut.Solved();
        Assert.False(go.activeSelf);
    }

    Tutorial2 Tut2(out MirotraCameraMananger cam)
    {
        cam = Make("Cam").AddComponent<MirotraCameraMananger>();
        Set(cam, "m_Orbital", Make("Orb").AddComponent<CinemachineVirtualCamera>());
        var go = Make("T2");
        go.AddComponent<Animator>();
        var t = go.AddComponent<Tutorial2>();
        t.Camera = cam;
        // The camera turns 40 degrees per second, so each 0.125 s step adds 5, and input pauses it
        // for 0.5 s.
        t.Turn = 40;
        t.Delay = 0.5f;
        go.SetActive(true);
        return t;
    }

    [Fact]
    public void SecondTutorialTurnsCameraAndPausesAfterInput()
    {
        Tut2(out var cam);
        UnityHost.Run(8, 0.125f);
        // Eight steps of 0.125 s make one second, giving 40 degrees.
        Assert.Equal(40f, cam.Angle.x, 3);
        Input.SetMouseButton(0, true);
        UnityHost.Step(0.125f);
        Input.SetMouseButton(0, false);
        UnityHost.Run(4, 0.125f);
        // The step with the button down and the four input-free steps after it do not turn the
        // camera; the pause ends on the fourth.
        Assert.Equal(40f, cam.Angle.x, 3);
        UnityHost.Run(4, 0.125f);
        // Four more steps add 4 × 5 = 20, reaching 60.
        Assert.Equal(60f, cam.Angle.x, 3);
    }

    [Fact]
    public void SecondTutorialResumesOnlyAfterInputFreeCountdown()
    {
        var t = Tut2(out var cam);
        var an = t.GetComponent<Animator>();
        // One step turns the camera 5 degrees before input arrives.
        UnityHost.Step(0.125f);
        Input.SetMouseButton(0, true);
        UnityHost.Run(3, 0.125f); // held input keeps restarting the countdown
        Input.SetMouseButton(0, false);
        UnityHost.Run(3, 0.125f);
        // Three input-free steps (0.375 s) are short of the 0.5 s delay, so it is still paused
        // with "Enabled" off.
        Assert.Equal((Tutorial2_States.Paused, false), (t.State, an.GetBool("Enabled")));
        UnityHost.Step(0.125f);
        // The fourth step completes the delay: playing again, "Enabled" on and the countdown reset
        // to 0, without turning on that step.
        Assert.Equal((Tutorial2_States.Playing, true, 0f), (t.State, an.GetBool("Enabled"), Get<float>(t, "wait")));
        UnityHost.Step(0.125f);
        // The next step adds 5 to the earlier 5.
        Assert.Equal(10f, cam.Angle.x, 3);
    }

    SceneElementItem[] PackView(string checkpoint, out ScrollRect sr, params string[] unlocked)
    {
        UnityHost.Boot();
        // Writes the save the level-select reads: a checkpoint name and the listed levels marked
        // unlocked.
        XMLHelper.SaveToPath(new LevelSave { checkpoint = checkpoint, levels = unlocked.Select(n => new LevelData { levelName = n, unlocked = true }).ToList() }, "levels.xml");
        var root = Make("Scroll", null, true);
        sr = root.AddComponent<ScrollRect>();
        ((RectTransform)root.transform).sizeDelta = new Vector2(0, 200);
        var content = Kid("Content", root, true);
        sr.content = (RectTransform)content.transform;
        sr.content.sizeDelta = new Vector2(0, 1000);
        var item = Kid("Item", content, true);
        var rt = (RectTransform)item.transform;
        rt.sizeDelta = new Vector2(100, 200);
        // The template item is 100 by 200, placed halfway down the content.
        rt.anchoredPosition = new Vector2(0, -500);
        var e = item.AddComponent<SceneElementItem>();
        e.Button = item.AddComponent<Button>();
        Wire(e, "m_NumberText", Kid("N", item, true).AddComponent<TextMeshProUGUI>(), "m_Flag", Kid("F", item), "Unlocked", Kid("U", item), "Locked", Kid("L", item));
        var view = content.AddComponent<UnityScenePackView>();
        Wire(view, "m_DisplayingUnityScenePack", UnityScenePackHelper.GetAt(0), "m_ScrollRect", sr);
        root.SetActive(true);
        // Thirty frames let the view build its items and scroll.
        Frames(30);
        return content.GetComponentsInChildren<SceneElementItem>();
    }

    [Fact]
    public void LevelSelectNumbersLocksFlagsCheckpointAndLoadsLevel()
    {
        UnityHost.AddScene("Tutorial_1", s => { });
        var items = PackView("Tutorial_1a", out var sr, "Tutorial_1", "Tutorial_1a");
        // Items are numbered 1, 2 and 3 in pack order.
        Assert.Equal(new[] { "1", "2", "3" }, items.Select(i => i.GetComponentInChildren<TMP_Text>().text));
        // Only the third level, absent from the save, is locked, and only the checkpoint's item is
        // flagged to continue.
        Assert.Equal(new[] { false, false, true }, items.Select(i => i.IsLocked));
        Assert.Equal(new[] { false, true, false }, items.Select(i => i.Continue));
        Assert.Equal(0.525f, sr.normalizedPosition.y, 3); // (200 * 0.5 - 500 ... + 20) / (1000 - 200)
        UnityHost.PointerClick(items[0].gameObject);
        Frames(2);
        Assert.Equal("Tutorial_1", SceneManager.GetActiveScene().name);
        var pack = UnityScenePackHelper.FindPack("Tutorial_2");
        // Tutorial_2 belongs to pack 0, which has no following pack, and its global index 3
        // matches the number on its item.
        Assert.Equal((0, false, 3), (UnityScenePackHelper.GetIndex(pack), UnityScenePackHelper.GetNext(pack, out _), UnityScenePackHelper.GetLevelsGlobalIndex("Tutorial_2")));
    }

    [Fact]
    public void PacksSortByOrderAndEmptyPackBuildsEmptyView()
    {
        string old = UnityHost.ResourcesPath, dir = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Res", "Packs")).FullName;
        // Pack A has order 1 and one level; pack B has an empty level list.
        File.WriteAllText(Path.Combine(dir, "A.asset.json"), "{\"type\": \"Mirotra.UnityScenePack\", \"m_Order\": 1, \"m_Levels\": [{\"m_Name\": \"X\"}]}");
        // B's order is int.MinValue, the bottom of the range, which must still sort first.
        File.WriteAllText(Path.Combine(dir, "B.asset.json"), "{\"type\": \"Mirotra.UnityScenePack\", \"m_Order\": -2147483648, \"m_Levels\": []}");
        // The host now loads resources from the temporary folder, so pack 0 is the empty B.
        UnityHost.ResourcesPath = Path.GetDirectoryName(dir);
        try
        {
            Assert.Empty(PackView("", out var sr));
            Assert.Equal(new[] { "B", "A" }, UnityScenePackHelper.ListPackages().Select(p => p.name));
            // The empty pack creates no items, yet its build still requests a layout rebuild of
            // the content.
            Assert.Contains((sr.content, false), UnityHost.LayoutRebuilds); // the empty pack's build ran to its end
        }
        finally
        {
            UnityHost.ResourcesPath = old;
            // Restores the path and reloads the pack list so later tests see the real packs again.
            Call(typeof(UnityScenePackHelper), "Init");
        }
    }

    [Fact]
    public void LockedCheckpointIsIgnoredAndLockedLevelShakes()
    {
        var items = PackView("Tutorial_2", out var sr, "Tutorial_1");
        Assert.False(items[2].Continue); // a locked checkpoint is neither flagged nor scrolled to
        // With nothing to scroll to, the view stays at the top.
        Assert.Equal(new Vector2(0, 1), sr.normalizedPosition);
        var t = items[2].transform;
        var at = t.localPosition;
        UnityHost.PointerClick(items[2].gameObject);
        Frames(3);
        // Clicking a locked item shakes it; forty frames later it is back in place and no scene
        // has loaded.
        Assert.NotEqual(at, t.localPosition);
        Frames(40);
        Assert.Equal((at, "Main"), (t.localPosition, SceneManager.GetActiveScene().name));
    }

    [Fact]
    public void PackTitleSwapsWhenScrollSnapChangesPage()
    {
        UnityHost.Boot();
        Locate.Localized.Load("en");
        var root = Make("Snap", null, true);
        var sr = root.AddComponent<ScrollRect>();
        var content = Kid("Content", root, true);
        sr.content = (RectTransform)content.transform;
        Kid("P0", content, true);
        // Page 0 is empty and page 1 holds a disabled view bound to pack 0, which the title can
        // name.
        var view = Kid("V", Kid("P1", content, true), true).AddComponent<UnityScenePackView>();
        view.enabled = false;
        Set(view, "m_DisplayingUnityScenePack", UnityScenePackHelper.GetAt(0));
        var snap = root.AddComponent<HorizontalScrollSnap>();
        var title = Kid("Title", root);
        var an = title.AddComponent<Animator>();
        var swap = title.AddComponent<SwapPackTitle>();
        Wire(swap, "m_HorizontalScrollSnap", snap, "m_PackTitle", title.AddComponent<TextMeshProUGUI>());
        root.SetActive(true);
        Frames();
        // Jumps the scroll to the second page.
        sr.normalizedPosition = new Vector2(1, 1);
        Frames(6);
        // The "SWAP" trigger has not fired after 6 frames, but has by frame 16.
        Assert.Empty(an.firedTriggers);
        Frames(10);
        Assert.Equal(new[] { "SWAP" }, an.firedTriggers);
        swap.SwapPage();
        // SwapPage writes the localized title of the pack on the current page.
        Assert.Equal("Tutorial", title.GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void OpenShapeOpensWhenSolvedAndPlaysLockedOtherwise()
    {
        var go = Make("Open");
        var an = go.AddComponent<Animator>();
        var u = go.AddComponent<UIOpenShape>();
        var ev = ScriptableObject.CreateInstance<GameEvent>();
        int raised = 0;
        ev.RegisterListener(() => raised++);
        var state = new IntegerReference();
        Set(state, "m_Value", (int)MirotraState.Solved);
        AudioClip open = Clip(), locked = Clip();
        Wire(u, "m_ShapeState", state, "m_OpenEvent", ev, "m_OpenHash", Animator.StringToHash("Open"), "m_LockedHash", Animator.StringToHash("Locked"),
            "m_SoundOpen", open, "m_SoundLocked", locked);
        go.SetActive(true);
        // A solved shape plays "Open" with its sound; a scrambled one plays "Locked" with the
        // locked sound, and both raise the open event.
        u.OpenShape();
        Set(state, "m_Value", (int)MirotraState.Scrambled);
        u.OpenShape();
        Assert.Equal(2, raised);
        Assert.Equal(new[] { "Open", "Locked" }, an.firedTriggers);
        Assert.Equal(new[] { open, locked }, UnityHost.PlayedSounds.Select(s => s.clip));
    }

    [Fact]
    public void ZMaskableGivesRenderersOwnMaterialsInMaskedQueue()
    {
        var go = Make("Z");
        var shared = new Material((Shader)null);
        var r = go.AddComponent<MeshRenderer>();
        // The same material is used twice on the parent and once on the child, so its queue shows
        // whether it was changed in place.
        r.sharedMaterials = new[] { shared, shared };
        var kid = Kid("K", go).AddComponent<MeshRenderer>();
        kid.sharedMaterial = shared;
        go.AddComponent<ZMaskable>();
        go.SetActive(true);
        Frames();
        // Every renderer, child included, gets its own material copies at render queue 3000, while
        // the shared one keeps 2000.
        Assert.All(r.materials.Concat(kid.materials), m => Assert.Equal(3000, m.renderQueue));
        Assert.Equal(2000, shared.renderQueue);
    }

    /// <summary>A child made active under a still inactive parent.</summary>
    static GameObject Kid(string name, GameObject parent, bool rect = false)
    {
        // Because the child is active itself, it joins the hierarchy as soon as the parent is
        // activated.
        var go = Make(name, parent, rect);
        go.SetActive(true);
        return go;
    }

    /// <summary>Sets field/value pairs as the Inspector would.</summary>
    static void Wire(object target, params object[] pairs)
    {
        // Pairs must alternate name, value; an odd count would fail on the missing value.
        for (int i = 0; i < pairs.Length; i += 2) Set(target, (string)pairs[i], pairs[i + 1]);
    }
}
