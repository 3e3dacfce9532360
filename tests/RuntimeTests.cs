/*
 * Exercises the game runtime through its public API and embedded Lua: boot objects and global
 * scripts, objects driven by their own Lua script, the scene helpers on LuaCall and Util, the UI
 * manager's layers and sort orders, and the timed tip queue. Each test builds its scene from bare
 * GameObjects and registered prefabs, then advances time with Host.Frame or Host.Run so Awake,
 * Start, Update and delayed work can happen. Results are read back from Unity components, from Lua
 * globals via Lua(), and from the captured log lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, Lua-scripted objects, the Lua scene helpers, the UI manager and tips (J01-J05).</summary>
public class RuntimeTests : GameTest
{
    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static TextAsset Script(string text)
    {
        return new TextAsset(text);
    }

    // The boot's UI manager as example/Program.cs builds it; returns the Tips node.
    static Transform BuildUi()
    {
        var env = Go("RunEnv");
        Child("MainCamera", env, typeof(Camera));
        env.AddComponent<RunEnv>();
        var ui = Go("UiMgr");
        Child("Single", ui);
        Child("Multi", ui);
        var tips = Child("Tips", ui, typeof(RectTransform), typeof(Canvas));
        var sample = Child("Sample", tips, typeof(RectTransform), typeof(CanvasGroup));
        Child("Txt", sample, typeof(RectTransform), typeof(Text));
        sample.SetActive(false);
        ui.AddComponent<UiMgr>();
        return tips.transform;
    }

    /// <summary>
    /// Builds a prefab asset named after the part of the path past its first slash, so "ui/Card" is
    /// named "Card". It is registered under the full path, which the loaders later split into a
    /// folder and a name. A RectTransform is always added before the requested components.
    /// </summary>
    static GameObject Prefab(string path, params Type[] components)
    {
        var p = Host.NewAsset(path.Substring(path.IndexOf('/') + 1));
        p.AddComponent<RectTransform>();
        foreach (var t in components)
            p.AddComponent(t);
        Host.RegisterAsset(path, p);
        return p;
    }

    /// <summary>
    /// Counts only active children, skipping the inactive "Sample" template that BuildUi leaves
    /// under Tips.
    /// </summary>
    static List<Transform> ShownTips(Transform tips)
    {
        var shown = new List<Transform>();
        foreach (Transform t in tips)
            if (t.gameObject.activeSelf && t.name != "Sample")
                shown.Add(t);
        return shown;
    }

    /// <summary>
    /// Requires a Canvas on the node; every prefab whose order is read here is built with one.
    /// </summary>
    static int Order(Transform ui)
    {
        return ui.GetComponent<Canvas>().sortingOrder;
    }

    [Fact]
    public void J01_Boot_StartGameRunEnvAndGlobalScripts()
    {
        var start = Go("StartGame").AddComponent<StartGame>();
        start.UpdateUrl = "http://127.0.0.1:8080/";
        var env = Go("RunEnv");
        var cam = Child("MainCamera", env, typeof(Camera));
        var runEnv = env.AddComponent<RunEnv>();
        var sceneCam = Go("SceneCam", typeof(Camera), typeof(SceneCamera));
        Go("LuaGlobal").AddComponent<LuaGlobal>().luaScripts = new[]
        {
            Script("j01 = CS.RunEnv.PlatformName .. ' ' .. CS.LuaCall.GetUpdateUrl()")
        };

        // RunEnv exposes the instance and the main camera as soon as the component is added, and
        // the SceneCamera component publishes its own Camera, all before any frame runs.
        Assert.Same(runEnv, RunEnv.Instance);
        Assert.Same(cam.GetComponent<Camera>(), RunEnv.MainCamera);
        Assert.Same(sceneCam.GetComponent<Camera>(), RunEnv.SceneCamera);
        // The update URL and the global Lua chunk only take effect after a frame has passed.
        Host.Frame();
        Assert.Equal("http://127.0.0.1:8080/", RunEnv.UpdateUrl);
        Assert.Equal("PC http://127.0.0.1:8080/", Lua("return j01")[0]);

        // The 0.5 s call must not fire at 0.4 s and must fire by 0.6 s; the 0.1 s call has a null
        // callback and must fire without logging an exception.
        int fired = 0;
        runEnv.DelayCall(0.5f, () => fired++);
        runEnv.DelayCall(0.1f, null);
        Host.Run(0.4f);
        Assert.Equal(0, fired);
        Host.Run(0.2f);
        Assert.Equal(1, fired);
        Assert.False(Logged("Exception"));
    }

    [Fact]
    public void LuaGlobal_FailingChunk_LoggedWithSourceRestStillRun()
    {
        Go("LuaGlobal").AddComponent<LuaGlobal>().luaScripts = new[]
        {
            Script("j01a = 1"), Script("j01b = nil + 1"), Script("j01c = j01a + 1")
        };
        Host.Frame();
        // A failing chunk is logged with its own source text, and the chunks after it still run:
        // j01c comes out as 2.
        Assert.Contains("Error: LuaGlobal Error>> j01b = nil + 1", Host.Logs);
        Assert.Equal(2.0, Lua("return j01c")[0]);
        Host.Run(0.1f);
        Assert.False(Logged("Exception"));
    }

    [Fact]
    public void J02_LuaScript_OwnTableInjectionsAndCallbacks()
    {
        // Starting inactive delays Awake until every script field below is set.
        var go = Go("Panel", typeof(RectTransform), typeof(CanvasGroup), typeof(Animation));
        go.SetActive(false);
        Child("Close_FBtn", go);
        Child("Title_FTxt", Child("Box", go));
        // A child with the _FGO suffix that carries a Camera also becomes RunEnv.SceneCamera, as
        // asserted below.
        var sCam = Child("SCamera_FGO", go, typeof(Camera));
        var script = go.AddComponent<LuaScript>();
        script.uiMdKey = "main";
        script.relationScripts = new[] { Script("j02pre = 'p'") };
        script.cfgScript = Script("j02cfg = j02pre .. 'c'");
        // Children with the suffixes _FBtn, _FTxt and _FGO are injected under the name before the
        // suffix (Close, Title). The object also sees gameObject, transform, self, UiMdKey,
        // CanvasGroup and Anim, and Anim.isPlaying is false because no clip runs.
        script.runScript = Script(@"
            function awake() _G.j02 = table.concat({ j02cfg, Close.name, Title.name, gameObject.name, transform.name,
                self.name, UiMdKey, tostring(CanvasGroup.alpha), tostring(Anim.isPlaying) }, ',') end
            function start() _G.j02s = 'started' end
            function update() _G.j02u = UiMdKey .. '/' .. tostring(Late and Late.name) end
            function ondestroy() CS.Log.Infor('bye ' .. j02cfg) end");
        go.SetActive(true);

        // "pc" shows the relation script ran before the cfg script, since j02cfg joins j02pre with
        // 'c'.
        Assert.Equal("pc,Close_FBtn,Title_FTxt,Panel,Panel,Panel,main,1,false", Lua("return j02")[0]);
        // A nil global proves the relation and cfg scripts wrote into the object's table and not
        // into _G.
        Assert.Null(Lua("return j02cfg")[0]); // the object's own table keeps its assignments
        Assert.Same(sCam.GetComponent<Camera>(), RunEnv.SceneCamera);
        Host.Frame();
        Assert.Equal("started", Lua("return j02s")[0]);

        // Update reads UiMdKey again on each call, so the new key shows up in j02u;
        // ParseInjectNode adds Late afterwards, and Late reads back as Late_FGO although the node
        // was created as "x".
        script.SetUiMdKey("other");
        RunEnv.LuaEnv.Global.Set("j02go", go);
        RunEnv.LuaEnv.Global.Set("j02late", Child("x", go).transform);
        Lua("CS.LuaCall.ParseInjectNode(j02go.transform, j02late, 'Late_FGO')");
        Host.Run(0.2f);
        Assert.Equal("other/Late_FGO", Lua("return j02u")[0]);

        // OnAnimEvt raises EvtAnimEvt with the string as p.data.
        Lua("CS.LuaCall.RegEvt('EvtAnimEvt', function(t, p) j02evt = p.data end, nil)");
        script.OnAnimEvt("jump");
        Assert.Equal("jump", Lua("return j02evt")[0]);

        // Destroy runs the Lua ondestroy, which can still read j02cfg from the object's table.
        UnityEngine.Object.Destroy(go);
        Host.Frame();
        Assert.True(Logged("Log: bye pc"));

        // The derived functions print the static field as it was when BSFunc ran, so the log reads
        // 7 even though BSF is set to 1 afterwards.
        Lua(@"local B = CS.Tutorial.BaseClass; B.BSF = 7; B.BSFunc()
              local b = B(); b.BMF = 3; b:BMFunc(); B.BSF = 1
              CS.Log.Warning('j02w'); CS.Log.Error('j02e')");
        Assert.True(Logged("Log: Derived Static Func, BSF = 7"));
        Assert.True(Logged("Log: Derived Member Func, BMF = 3"));
        Assert.True(Logged("Warning: j02w") && Logged("Error: j02e"));
    }

    [Fact]
    public void LuaScript_Update_AtMostEveryTenthSecond()
    {
        var go = Go("Ticker");
        go.SetActive(false);
        go.AddComponent<LuaScript>().runScript = Script("function update() _G.j02n = _G.j02n + 1 end");
        Lua("j02n = 0");
        go.SetActive(true);
        // With 0.04 s frames the elapsed time reaches 0.12 s on the third frame, which crosses the
        // 0.1 s step, so 30 frames give 10 calls.
        for (int i = 0; i < 30; i++)
            Host.Frame(0.04f); // 30 frames, 1.2 s: a call every third frame
        Assert.Equal(10.0, Lua("return j02n")[0]);
        // A single 1 s frame covers ten steps but gives only one more call, making 11.
        Host.Frame(1f); // a long frame calls once, no catching up
        Assert.Equal(11.0, Lua("return j02n")[0]);
    }

    [Fact]
    public void LuaScript_Injection_DepthFirstFirstNameWins()
    {
        // Depth-first order visits A_FGO, then its child Inner_FTxt, then the sibling A_FBtn;
        // "Plain" has no suffix and is never injected.
        var go = Go("Dup");
        go.SetActive(false);
        Child("Inner_FTxt", Child("A_FGO", go));
        Child("A_FBtn", go);
        Child("Plain", go);
        go.AddComponent<LuaScript>().runScript = Script(
            "function awake() _G.j02d = A.name .. ',' .. Inner.name .. ',' .. tostring(Plain) end");
        go.SetActive(true);
        Assert.Equal("A_FGO,Inner_FTxt,nil", Lua("return j02d")[0]);
        // The second A is rejected with an error, and the first one found stays bound.
        Assert.True(Logged("Error: Lua Auto InJection Has The Same Name A"));
    }

    [Fact]
    public void J03_SceneHelpers_DrivenFromLua()
    {
        // The prefab tree gives SetText a Txt child and gives SetBtnText a Font text under Btn.
        var card = Prefab("ui/Card");
        Child("Txt", card, typeof(Text));
        Child("Font", Child("Btn", card, typeof(Button)), typeof(Text));
        var root = Go("Root");
        var target = Child("Target", Child("Deep", root));
        // After Deep (index 0), the added card becomes index 1 and its clone index 2, giving the
        // childCount of 3; GetChildById(…, 0) then hides Deep.
        var rets = Lua(@"
            local L = CS.LuaCall
            local root = CS.UnityEngine.GameObject.Find('Root')
            local card = L.CreateGameObject('ui', 'Card')
            L.AddChild(root.transform, card.transform)
            CS.Util.SetText(card, 'Txt', 'hello')
            local btn = L.GetChild(card.transform, 'Btn')
            L.SetBtnText(btn:GetComponent(typeof(CS.UnityEngine.UI.Button)), 'ok')
            L.RegOnClick(btn, function() j03click = (j03click or 0) + 1 end)
            local target = CS.Util.FindTheChild(root, 'Target')
            L.SetLocalPosition(target, CS.UnityEngine.Vector3(1, 2, 3))
            L.SetFlipX(target)
            local copy = L.Clone(card.transform, root.transform)
            L.SetText(copy, 'Txt', 'copy')
            L.SetActive(L.GetChildById(root.transform, 0), false)
            L.CopyToClipboard('copied')
            L.OpenUrl('http://127.0.0.1/help')
            L.DebugForLua('j03 warn', 2)
            L.SetTimeScale(0.5)
            return L.CheckExist(target), L.CheckExist(nil), root.transform.childCount");

        // CheckExist is true for a live transform and false for nil; Lua numbers come back as
        // doubles.
        Assert.Equal(new object[] { true, false, 3.0 }, rets);
        var made = root.transform.GetChild(1);
        Assert.Equal("hello", made.Find("Txt").GetComponent<Text>().text);
        Assert.Equal("copy", root.transform.GetChild(2).Find("Txt").GetComponent<Text>().text);
        Assert.Equal("ok", made.Find("Btn/Font").GetComponent<Text>().text);
        // Clicking the button must run the Lua function registered through RegOnClick.
        made.Find("Btn").GetComponent<Button>().OnPointerClick(null);
        Assert.Equal(1.0, Lua("return j03click")[0]);
        Assert.Equal(new Vector3(1, 2, 3), target.transform.localPosition);
        // SetFlipX turns the x scale from 1 into -1.
        Assert.Equal(-1f, target.transform.localScale.x);
        Assert.False(root.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("copied", GUIUtility.systemCopyBuffer);
        Assert.Contains("http://127.0.0.1/help", Host.Urls);
        Assert.True(Logged("Warning: j03 warn"));
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void FindTheChild_RecursesDepthFirst_CheckExistAndGetOrAdd()
    {
        // Two "X" nodes sit in different branches; the one under A/B is found first because A's
        // subtree is searched before C.
        var root = Go("Root");
        var first = Child("X", Child("B", Child("A", root)));
        Child("X", Child("C", root));
        var direct = Child("D", root);
        Assert.Same(first.transform, LuaCall.FindTheChild(root, "X"));
        Assert.Same(first.transform, Util.FindTheChild(root, "X"));
        Assert.Same(direct.transform, LuaCall.FindTheChild(root, "D"));
        // Only descendants are searched, so the root's own name gives null.
        Assert.Null(LuaCall.FindTheChild(root, "Root"));
        Assert.Null(Util.FindTheChild(root, "Nope"));

        // With false a missing component is not added; with the default it is added, so D gets a
        // Text.
        Assert.Null(Util.GetComponent<Text>(root, "D", false));
        var text = Util.GetComponent<Text>(root, "D");
        Assert.Same(text, direct.GetComponent<Text>());
        Assert.Same(text, direct.GetOrAddComponent<Text>());
        Assert.Same(text, direct.transform.GetOrAddComponent<Text>());
        // GetOrAddComponent on a component adds to that component's GameObject, and D ends up with
        // an Image.
        Assert.NotNull(text.GetOrAddComponent<Image>());
        Assert.NotNull(direct.GetComponent<Image>());
        // The AddComponent on the left runs first, so Util.AddComponent must hand back the
        // existing Text and not add a second one.
        Assert.Same(root.AddComponent<Text>(), Util.AddComponent<Text>(root));

        Assert.True(LuaCall.CheckExist(direct.transform));
        // After Destroy and one frame the destroyed transform no longer counts as existing.
        UnityEngine.Object.Destroy(direct);
        Host.Frame();
        Assert.False(LuaCall.CheckExist(direct.transform));
    }

    [Fact]
    public void SetSprite_FromSceneResMgr_AndSetMaterial()
    {
        var tex = new Texture2D(64, 32);
        var s0 = Sprite.Create(tex, new Rect(0, 0, 64, 32), Vector2.zero);
        var s1 = Sprite.Create(tex, new Rect(0, 0, 16, 8), Vector2.zero);
        var mgr = Go("Mgr").AddComponent<SceneResMgr>();
        mgr.sprList = new List<Sprite> { s0, s1 };
        var btn = Go("Btn");
        var icon = Child("Icon", btn, typeof(RectTransform), typeof(Image));
        var sr = Go("Sr", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        // Index 1 picks s1 from sprList; the Image on child "Icon" gets it, and the RectTransform
        // is resized to the sprite's 16x8 rect.
        LuaCall.SetSprite(mgr.transform, btn.transform, "Icon", 1);
        Assert.Same(s1, icon.GetComponent<Image>().sprite);
        Assert.Equal(new Vector2(16, 8), ((RectTransform)icon.transform).sizeDelta);
        // An empty child name targets the object itself, here its SpriteRenderer.
        LuaCall.SetSprite(mgr.transform, sr.transform, "", 0);
        Assert.Same(s0, sr.sprite);
        // A negative index hides the target and sets no sprite.
        LuaCall.SetSprite(mgr.transform, btn.transform, "Icon", -1);
        Assert.False(icon.activeSelf);
        // Index 2 is past the two sprites, and nothing is set; the two calls after it fail on a
        // missing child and on a manager object with no SceneResMgr, and each of the three logs
        // its own message.
        LuaCall.SetSprite(mgr.transform, sr.transform, null, 2);
        Assert.True(Logged("SetSprFromMgr sprList out of range"));
        LuaCall.SetSprite(mgr.transform, btn.transform, "None", 0);
        Assert.True(Logged("SetSprFromMgr No Find ChildNone"));
        LuaCall.SetSprite(btn.transform, btn.transform, "Icon", 0);
        Assert.True(Logged("SetSprFromMgr Has No SceneResMgr Component"));

        var sample = Go("Sample", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sample.material = new Material(Shader.Find("Sprites/Default")) { name = "glow" };
        // The renderer takes the material of the sample's renderer.
        LuaCall.SetMaterial(sr.transform, sample.transform);
        Assert.Same(sample.material, sr.material);
        LuaCall.SetMaterial(sr.transform, btn.transform); // no renderer on the sample: unchanged
        Assert.Same(sample.material, sr.material);
    }

    [Fact]
    public void InitGridLayout_CanvasSortIds_ClicksAndColliders()
    {
        // A 300x100 grid with 50x80 cells and four cells, each holding one old child.
        var grid = Go("Grid", typeof(RectTransform), typeof(GridLayoutGroup));
        ((RectTransform)grid.transform).sizeDelta = new Vector2(300, 100);
        grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(50, 80);
        for (int i = 0; i < 4; i++)
            Child("Old", Child("Cell" + i, grid));
        // With a count of 3 the first three cells stay active and the fourth is hidden, the old
        // children are cleared, and the cell width becomes 300 / 3 = 100 while the height stays
        // 80.
        LuaCall.InitGridLayout(grid.transform, 3);
        Host.Frame();
        Assert.Equal(new[] { true, true, true, false },
            Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => grid.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal(0, grid.transform.GetChild(0).childCount);
        Assert.Equal(new Vector2(100, 80), grid.GetComponent<GridLayoutGroup>().cellSize);

        var plain = Go("Plain");
        // Without a Canvas the set does nothing, no Canvas is added, and the get returns 0.
        Util.SetCanvasSortId(plain, 5);
        Assert.Equal(0, Util.GetCanvasSortId(plain));
        Assert.Null(plain.GetComponent<Canvas>());
        var cv = Go("Cv", typeof(Canvas));
        LuaCall.SetCanvasSortId(cv, 7);
        Assert.Equal(7, LuaCall.GetCanvasSortId(cv));
        Assert.Equal(7, Util.GetCanvasSortId(cv));

        var btn = Go("Btn", typeof(Button));
        string got = "";
        LuaCall.RegOnClick(btn.transform, () => got += "a");
        Util.RegOnClick(btn.transform, () => got += "b"); // replaces the earlier listener
        btn.GetComponent<Button>().OnPointerClick(null);
        Assert.Equal("b", got);

        // Both the 2D and the 3D collider must follow each call.
        var body = Go("Body", typeof(BoxCollider2D), typeof(BoxCollider));
        LuaCall.EnableCollider(body.transform, false);
        Assert.False(body.GetComponent<BoxCollider2D>().enabled || body.GetComponent<BoxCollider>().enabled);
        LuaCall.SetColliderEnable(body.transform, true);
        Assert.True(body.GetComponent<BoxCollider2D>().enabled && body.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void J04_UiMgr_ScreensDialogsGuideAndClose()
    {
        // BuildUi gives Single for screens, Multi for dialogs, and Tips on top.
        var tips = BuildUi();
        var single = tips.parent.Find("Single");
        var multi = tips.parent.Find("Multi");
        var main = Prefab("ui/Main", typeof(Canvas));
        Child("Finger", main, typeof(RectTransform));
        main.AddComponent<LuaScript>().runScript = Script("function start() _G.j04key = UiMdKey end");
        Prefab("ui/Confirm", typeof(Canvas));
        Prefab("ui/Guide", typeof(Canvas));
        // The tips canvas is sorted at 12, and RunEnv.CanvasRect points at it.
        Assert.Equal(12, tips.GetComponent<Canvas>().sortingOrder);
        Assert.Same(tips, RunEnv.CanvasRect);

        Lua("CS.UiMgr.OpenUi('ui', 'Main', 'k1', -1)");
        // An order of -1 takes the next value from a shared counter: k1 took 1, so this one gets
        // 2, and its LuaScript sees "k2" as UiMdKey in Start.
        var screen = UiMgr.OpenUi("ui", "Main", "k2", -1); // replaces the first
        Host.Frame();
        Assert.Equal(1, single.childCount);
        Assert.Same(screen, single.GetChild(0));
        Assert.Equal("Main", screen.name);
        Assert.Equal(2, Order(screen));
        // Screens render in screen-space-camera mode on the main camera.
        Assert.Equal(RenderMode.ScreenSpaceCamera, screen.GetComponent<Canvas>().renderMode);
        Assert.Same(RunEnv.MainCamera, screen.GetComponent<Canvas>().worldCamera);
        Assert.Equal("k2", Lua("return j04key")[0]);
        // Finding a node's canvas walks up to the screen that holds it.
        Assert.Same(screen, UiMgr.GetFingerCanvasRect(screen.Find("Finger")));

        // Each dialog opened from the same prefab is named with a count (Confirm1, Confirm2), and
        // they continue the counter after the screen, taking 3 and 4.
        UiMgr.OpenMsgBox("ui", "Confirm", null);
        UiMgr.OpenMsgBox("ui", "Confirm", null);
        Assert.Equal("Confirm1", multi.GetChild(0).name);
        Assert.Equal(new[] { 3, 4 }, new[] { Order(multi.GetChild(0)), Order(multi.GetChild(1)) });

        // Guides sit next to Tips under the manager at order 11, below the tips' 12, in overlay
        // mode.
        var guide = UiMgr.OpenGuide("ui", "Guide", "Guide");
        Assert.Same(tips.parent, guide.parent);
        Assert.Equal(11, Order(guide));
        Assert.Equal(RenderMode.ScreenSpaceOverlay, guide.GetComponent<Canvas>().renderMode);
        UiMgr.OpenGuide("ui", "Guide", "g");
        UiMgr.OpenGuide("ui", "Guide", "g"); // replaces the first
        Host.Frame();
        // The five children are Single, Multi, Tips, "Guide" and a single "g", since the second
        // "g" replaced the first.
        Assert.Equal(5, tips.parent.childCount);
        Assert.NotNull(tips.parent.Find("g"));

        // CloseUi looks the node up by name; CloseAll then clears the screens but leaves the
        // remaining dialog.
        UiMgr.CloseUi("Confirm1");
        UiMgr.CloseAll();
        Host.Frame();
        Assert.Equal(0, single.childCount);
        Assert.Equal(1, multi.childCount); // dialogs outlive CloseAll
        Assert.Equal("Confirm2", multi.GetChild(0).name);

        // An unregistered prefab returns null and logs an open failure.
        Assert.Null(UiMgr.OpenUi("ui", "Missing", null, -1));
        Assert.True(Logged("Error: UiMgr Open Fail"));
    }

    [Fact]
    public void UiMgr_OrdersPastTen_RenumberedInStackingOrder()
    {
        var multi = BuildUi().parent.Find("Multi");
        for (int i = 1; i <= 10; i++)
            Prefab("ui/P" + i, typeof(Canvas));
        Prefab("ui/Plain");
        // Plain has no Canvas, and Fix is pinned to 7; neither moves the counter, so P1 to P9 get
        // 1 to 9.
        UiMgr.OpenUi("ui", "Plain", null, -1); // no Canvas: skipped when renumbering
        Prefab("ui/Fix", typeof(Canvas));
        Prefab("ui/Next", typeof(Canvas));
        var fix = UiMgr.OpenUi("ui", "Fix", null, 7); // pinned, the counter stays
        var kept = new List<Transform>();
        for (int i = 1; i <= 10; i++)
        {
            var t = UiMgr.OpenUi("ui", "P" + i, null, -1);
            // P10 would take 10, which starts the renumbering, so its own value is not checked
            // here.
            if (i < 10)
                Assert.Equal(i, Order(t));
            if (i == 4 || i == 9 || i == 10)
                kept.Add(t);
            else if (i < 10)
                UiMgr.CloseUi("P" + i);
        }
        // P4 (4), Fix (7), P9 (9), P10 (10) become 1..4
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { Order(kept[0]), Order(fix), Order(kept[1]), Order(kept[2]) });
        // After the renumbering the counter goes on from 4, so the next screen gets 5.
        Assert.Equal(5, Order(UiMgr.OpenUi("ui", "Next", null, -1)));
        UiMgr.CloseAll();
        for (int i = 0; i < 6; i++)
            UiMgr.OpenMsgBox("ui", "Next", null);
        // The sixth dialog would take 11 after the 6 used by Next. CloseAll has emptied Single, so
        // only the six dialogs are renumbered, 1 to 6, which keeps them under the guide at 11.
        Assert.Equal(6, Order(multi.GetChild(5))); // renumbered past 10, under the guide and tips
    }

    [Fact]
    public void J05_Tips_QueuedOneAtATime()
    {
        var tips = BuildUi();
        // A time of 0 asks for the automatic duration: "Hello" has 5 characters, which gives 0.5
        // s, raised to the 1 s minimum, so its life is 0.4 + 1 + 0.3 = 1.7 s.
        Lua("CS.UiMgr.ShowTip('Hello', 0)");
        UiMgr.ShowTip("second tip");
        // An empty tip never appears: after the second tip ends nothing is shown.
        UiMgr.ShowTip("");
        Host.Run(1f);
        var shown = ShownTips(tips);
        // At 1 s only the first tip is visible, fully scaled in and opaque; the second waits in
        // the queue.
        Assert.Single(shown);
        Assert.Equal("Hello", shown[0].Find("Txt").GetComponent<Text>().text);
        Assert.Equal(1f, shown[0].localScale.x, 3);
        Assert.Equal(1f, shown[0].GetComponent<CanvasGroup>().alpha, 3);
        Assert.NotNull(shown[0].GetComponent<UiTip>());
        // At 1.6 s the first tip is 0.2 s into its 0.3 s exit, which has moved it up past y = 10.
        Host.Run(0.6f); // 0.4 s in, 1 s shown, rising out over 0.3 s
        Assert.True(((RectTransform)shown[0]).anchoredPosition.y > 10);
        // At 1.8 s the first tip is gone and the queued tip is showing. "second tip" also lasts
        // 1.7 s, so at 3.3 s it is still shown, and by 3.6 s it is gone.
        Host.Run(0.2f);
        shown = ShownTips(tips);
        Assert.Single(shown);
        Assert.Equal("second tip", shown[0].Find("Txt").GetComponent<Text>().text);
        Host.Run(1.5f);
        Assert.Single(ShownTips(tips));
        Host.Run(0.3f);
        Assert.Empty(ShownTips(tips));
        Assert.False(tips.Find("Sample").gameObject.activeSelf);
    }

    [Fact]
    public void UiTip_AutomaticTime_TenthOfASecondPerCharacterAtLeastOne()
    {
        var tips = BuildUi();
        // lifetime = 0.4 s in + shown time + 0.3 s out
        foreach (var (text, time, life) in new[] { (new string('a', 25), 0f, 3.2f), ("sixsix", 0f, 1.7f), ("x", 2f, 2.7f) })
        {
            UiMgr.ShowTip(text, time);
            Host.Run(life - 0.1f);
            Assert.Single(ShownTips(tips));
            Host.Run(0.2f);
            Assert.Empty(ShownTips(tips));
        }
    }
}
