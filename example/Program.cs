// The start: plays Unity's part for the game. Boots it, builds the menu scene as a scene file would
// (the level select of each shipped pack, a quit button, the news panel and the cheat console), then
// steps frames at 60 a second until Application.Quit or the given seconds have passed.
// Usage: mono Example.exe [SECONDS=30] [CONSOLE_PORT=55055]
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Mirotra;
using Mirotra.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static int s_Port;

    static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30;
        s_Port = args.Length > 1 ? int.Parse(args[1]) : 55055;

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"Scene loaded: {scene.name} ({mode})");
        UnityHost.Boot();
        UnityHost.AddScene("Menu", scene => BuildMenu());
        foreach (var pack in UnityScenePackHelper.ListPackages())
            foreach (var level in pack.Levels)
                UnityHost.AddScene(level.Name, null);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");

        var clock = Stopwatch.StartNew();
        for (int frame = 1; !UnityHost.QuitRequested && clock.Elapsed.TotalSeconds < seconds; frame++)
        {
            UnityHost.Step(1f / 60);
            int wait = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
        Console.WriteLine(UnityHost.QuitRequested ? "Application.Quit called: stopped." : $"Stopped after {seconds} s.");
    }

    static void BuildMenu()
    {
        var canvas = Make("Canvas", null, typeof(Canvas));
        Make("EventSystem", null, typeof(EventSystem));
        foreach (var pack in UnityScenePackHelper.ListPackages())
            LevelSelect(pack, canvas.transform);

        var quit = Make("Quit", canvas.transform, typeof(Button), typeof(QuitScript));
        quit.GetComponent<QuitScript>().m_Button = quit.GetComponent<Button>();
        quit.SetActive(true);

        var console = Make("CUDLR", null, typeof(CUDLR.Server));
        Set(console.GetComponent<CUDLR.Server>(), "Port", s_Port);
        console.SetActive(true);

        canvas.SetActive(true);
        NewsDisplay.Show(canvas.transform as RectTransform);
        Console.WriteLine($"Menu built; cheat console on http://127.0.0.1:{s_Port}/console/");
    }

    // A ScrollRect whose content holds the pack's view with one SceneElementItem child as template.
    static void LevelSelect(UnityScenePack pack, Transform parent)
    {
        var scroll = Make(pack.name, parent, typeof(ScrollRect));
        var content = Make("Content", scroll.transform, typeof(UnityScenePackView));
        scroll.GetComponent<ScrollRect>().content = content.transform as RectTransform;
        var item = Make("Level", content.transform, typeof(Button), typeof(SceneElementItem));
        var tile = item.GetComponent<SceneElementItem>();
        tile.Button = item.GetComponent<Button>();
        Set(tile, "m_Thumbnail", Make("Thumbnail", item.transform, typeof(Image)).GetComponent<Image>());
        Set(tile, "m_NumberText", Make("Number", item.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
        Set(tile, "m_Flag", Make("Continue", item.transform));
        Set(tile, "Unlocked", Make("Unlocked", item.transform));
        Set(tile, "Locked", Make("Locked", item.transform));
        Set(tile, "m_Objectives", Make("Objectives", item.transform).transform);
        var view = content.GetComponent<UnityScenePackView>();
        Set(view, "m_DisplayingUnityScenePack", pack);
        Set(view, "m_ScrollRect", scroll.GetComponent<ScrollRect>());
        Set(view, "m_Template", item);
        foreach (Transform t in item.transform)
            t.gameObject.SetActive(true);
        item.SetActive(true);
        content.SetActive(true);
        scroll.SetActive(true);
    }

    // An inactive object with a RectTransform and the given components, to be wired and activated.
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        if (parent) go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    // Sets a serialized field as the scene file would.
    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
