// The start: plays the engine's part of loading the game's boot scene (the scene itself is not in
// the project). It builds the boot objects, runs frames of game time and prints the log.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // Six seconds unless "--seconds" is given; every other argument is a script path, read
        // into a TextAsset named after the file without its extension.
        float seconds = 6;
        List<TextAsset> scripts = new List<TextAsset>();
        for (int i = 0; i < args.Length; i++)
        {
            // "--seconds" consumes the following argument, parsed with the invariant culture so
            // "2.5" means two and a half on any locale.
            if (args[i] == "--seconds")
                seconds = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            else
                scripts.Add(new TextAsset(File.ReadAllText(args[i])) { name = Path.GetFileNameWithoutExtension(args[i]) });
        }
        Host.DataPath = Path.Combine(Path.GetTempPath(), "game-example");

        StartGame start = new GameObject("StartGame").AddComponent<StartGame>();
        start.AssetSource = ResSourceType.LocalAssets;
        start.UpdateUrl = "http://127.0.0.1:8080/";

        // The camera is built and tagged before RunEnv's component is added; AddComponent runs
        // Awake at once, so anything looked up then already exists.
        GameObject runEnv = new GameObject("RunEnv");
        GameObject camera = new GameObject("MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.SetParent(runEnv.transform);
        runEnv.AddComponent<RunEnv>();

        // luaScripts is assigned only after AddComponent has returned.
        new GameObject("LuaGlobal").AddComponent<LuaGlobal>().luaScripts = scripts.ToArray();

        // UiMgr is added last, after its Single, Multi and Tips children and the hidden Sample tip
        // with its Txt text are in place.
        GameObject ui = new GameObject("UiMgr");
        new GameObject("Single").transform.SetParent(ui.transform);
        new GameObject("Multi").transform.SetParent(ui.transform);
        GameObject tips = new GameObject("Tips", typeof(RectTransform), typeof(Canvas));
        tips.transform.SetParent(ui.transform);
        GameObject sample = new GameObject("Sample", typeof(RectTransform), typeof(CanvasGroup));
        sample.transform.SetParent(tips.transform);
        GameObject txt = new GameObject("Txt", typeof(RectTransform), typeof(Text));
        txt.transform.SetParent(sample.transform);
        sample.SetActive(false);
        ui.AddComponent<UiMgr>();

        // One pass per whole second: s runs from 1 while s <= seconds, so 2.5 gives passes at 1
        // and 2, yet the final line reports 2.5 s.
        for (int s = 1; s <= seconds; s++)
        {
            Host.Run(1);
            // The inactive Sample is skipped, and every active child of Tips needs a Txt child
            // with a Text, or Find or GetComponent fails.
            foreach (Transform tip in tips.transform)
            {
                if (tip.gameObject.activeSelf)
                    Debug.Log("example: at " + s + " s a tip shows \"" + tip.Find("Txt").GetComponent<Text>().text + "\"");
            }
        }
        Debug.Log("example: ran " + seconds + " s of game time");
        return 0;
    }
}
