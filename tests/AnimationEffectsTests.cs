/*
 * Builds small scenes of game objects, drives them from C# or through Lua scripts, advances time
 * with Host.Run and Host.Frame, then asserts on animation names, alpha, positions and callback
 * order. Skel and Data give each Spine test the same inactive skeleton, so components can be
 * configured before Unity runs their start-up on SetActive(true). Globals puts transforms into the
 * Lua global table under fixed names, which the scripts then use directly. Lua callbacks append
 * labels to global tables such as j22, j24 and j27, and the tests read them back with
 * table.unpack. The time checks are cumulative: each Host.Run adds to the time already run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

/// <summary>Animation and effects: Spine control and visuals, tweens, timeline clips, scene changes, movers.</summary>
public class AnimationEffectsTests : GameTest
{
    /// <summary>
    /// Adds the Camera child under the RunEnv object before the RunEnv component is added, so the
    /// camera already exists when that component is created. Tests that need the run environment
    /// call this first.
    /// </summary>
    static RunEnv Env()
    {
        var env = Go("RunEnv");
        Go("MainCamera", typeof(Camera)).transform.SetParent(env.transform);
        return env.AddComponent<RunEnv>();
    }

    // An inactive skeleton (slots Lleg showing mesh "leg" and hat; skins default and red; animations
    // a 1 s, b 0.5 s, stand, click) with the given components: set their fields, then activate.
    static GameObject Skel(string name, params Type[] extra)
    {
        // The object is deactivated before any component is added, so Awake and OnEnable of
        // SkeletonAnimation and of the extra types wait until the caller has set their fields and
        // activates it.
        var go = Go(name);
        go.SetActive(false);
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = Data();
        foreach (var t in extra)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// Builds skeleton data in code rather than loading an asset. Lleg is added first, so it is
    /// slot index 0, the index both skins use for their "leg" mesh attachment. Hat has no
    /// attachment. The timings in the tests depend on the animation lengths: a is 1 s and b is 0.5
    /// s.
    /// </summary>
    static SkeletonDataAsset Data()
    {
        var d = new Spine.SkeletonData { DefaultSkin = new Spine.Skin("default") };
        d.Bones.Add(new Spine.BoneData("root"));
        d.Slots.Add(new Spine.SlotData("Lleg") { AttachmentName = "leg" });
        d.Slots.Add(new Spine.SlotData("hat"));
        d.DefaultSkin.SetAttachment(0, "leg", new Spine.MeshAttachment("leg"));
        var red = new Spine.Skin("red");
        red.SetAttachment(0, "leg", new Spine.MeshAttachment("leg"));
        d.Skins.Add(red);
        // Each pair is an animation name and its duration in seconds.
        foreach (var (n, l) in new[] { ("a", 1f), ("b", 0.5f), ("stand", 1f), ("click", 0.5f) })
        {
            d.Animations.Add(new Spine.Animation(n, l));
        }
        return SkeletonDataAsset.CreateRuntimeInstance(d);
    }

    /// <summary>
    /// Reads the name on the current entry of the given track through LuaCall.GetAnimState, so the
    /// tests go through the same lookup the game uses. After ClearAnimSeq this name is
    /// "&lt;empty&gt;", Spine's placeholder animation.
    /// </summary>
    static string Playing(GameObject go, int track = 0)
    {
        return LuaCall.GetAnimState(go.transform).Tracks.Items[track].Animation.Name;
    }

    /// <summary>
    /// Follows the slot's mesh attachment to its atlas region, then to that page's material, and
    /// returns the main texture. The casts throw if the attachment is not a MeshAttachment or its
    /// renderer object is not an AtlasRegion.
    /// </summary>
    static Texture TexOf(Spine.Slot slot)
    {
        var region = (Spine.AtlasRegion)((Spine.MeshAttachment)slot.Attachment).RendererObject;
        return ((Material)region.page.rendererObject).mainTexture;
    }

    // Sets a field as the inspector does (private [SerializeField] ones too).
    static void Set(object o, string field, object value)
    {
        // GetField finds only fields declared on the runtime type, or public ones inherited from a
        // base type. A wrong name makes it return null, and SetValue then throws
        // NullReferenceException.
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    /// <summary>
    /// Each name becomes a Lua global that later scripts reference directly, such as hero or gen.
    /// </summary>
    static void Globals(params (string, object)[] vals)
    {
        foreach (var (k, v) in vals)
        {
            RunEnv.LuaEnv.Global.Set(k, v);
        }
    }

    // J22: the Spine helpers as the game's Lua scripts call them.
    [Fact]
    public void J22_Spine_ControlFromLua()
    {
        // The Lua calls below use RunEnv.LuaEnv.
        Env();
        var hero = Skel("Hero", typeof(SpineSlotSkin));
        // The material is set while the hero is still inactive, before SpineSlotSkin starts up.
        hero.GetComponent<SpineSlotSkin>().material = new Material(Shader.Find("Spine/Skeleton"));
        hero.SetActive(true);
        var pal = Skel("Pal");
        pal.SetActive(true);
        var res = Go("Res", typeof(SceneResMgr)).GetComponent<SceneResMgr>();
        var cloth = new Texture2D(4, 4) { name = "cloth" };
        res.texList = new List<Texture2D> { cloth };
        var sk = hero.GetComponent<SkeletonAnimation>();
        // The root bone sits at world Y 2, so a prop attached to it ends at local (0, 2, 0).
        sk.skeleton.FindBone("root").WorldY = 2;
        var prop = Go("Prop").transform;
        var stray = Go("Stray").transform;
        Globals(("hero", hero.transform), ("pal", pal.transform), ("res", res.transform), ("prop", prop), ("stray", stray));
        // Track 0 plays a once with a callback, and track 1 loops b. The attachment to the unknown
        // bone 'nope' must leave stray unparented. The first append passes the table {n = 'lua'}
        // as its target, and its callback also gets the transform, so it records "lua Pal". The
        // second append has no target of its own and a 0.3 s delay. The indexer [0] takes the
        // script's one return value, the hero's animation state.
        var state = Lua(@"local L = CS.LuaCall
            j22 = {}
            L.PlayAnim(hero, 'a', false, function() j22[#j22 + 1] = 'played' end)
            L.PlaySpineWithTrack(hero, 'b', true, nil, 1)
            L.SetSpineSpeed(hero, 2)
            L.SetSlotShow(hero, 'hat', false)
            L.SetSkin(hero, 'red')
            L.AddObj2Bone(hero, prop, 'root')
            L.AddObj2Bone(hero, stray, 'nope')
            L.PlayLuaAnimAppend(pal, 'b', 0, 1, function(tar, t) j22[#j22 + 1] = tar.n .. ' ' .. t.name end, { n = 'lua' })
            L.PlayLuaAnimAppend(pal, 'b', 0.3, 1, function(tar) j22[#j22 + 1] = tar.n end)
            return L.GetAnimState(hero)")[0];
        Assert.Same(sk.AnimationState, state);
        Assert.Equal("a", Playing(hero));
        Assert.Equal("b", Playing(hero, 1));
        Assert.True(sk.AnimationState.Tracks.Items[1].Loop);
        Assert.Equal(2f, sk.timeScale);
        // Hiding a slot is checked as its alpha going to 0.
        Assert.Equal(0f, sk.skeleton.FindSlot("hat").A);
        Assert.Equal("red", sk.skeleton.Skin.Name);
        // Switching skins must also replace the attachment already showing on Lleg with the red
        // skin's one.
        Assert.Same(sk.skeleton.Data.FindSkin("red").GetAttachment(0, "leg"), sk.skeleton.FindSlot("Lleg").Attachment);
        Assert.Same(hero.transform, prop.parent);
        Assert.Equal(new Vector3(0, 2, 0), prop.localPosition);
        Assert.Null(stray.parent);

        // SetSlotSkin takes texture index 0 from SceneResMgr.texList, the cloth texture, and puts
        // it on Lleg.
        Lua("CS.LuaCall.ChangeSpineSkin(hero, 'default'); CS.LuaCall.SetSlotSkin(hero, 'Lleg', res, 0)");
        Assert.Equal("default", sk.skeleton.Skin.Name);
        Assert.Same(cloth, TexOf(sk.skeleton.FindSlot("Lleg")));

        // The times add up. By 0.9 s only pal's first append has called back. The hero's PlayAnim
        // callback arrives between 0.9 and 1.1 s, and the delayed second append by 1.4 s.
        Host.Run(0.9f);
        Assert.Equal(new object[] { "lua Pal" }, Lua("return table.unpack(j22)"));
        Host.Run(0.2f);
        Assert.Equal(new object[] { "lua Pal", "played" }, Lua("return table.unpack(j22)"));
        Host.Run(0.3f); // the second append's callback still gets the first one's target
        Assert.Equal(new object[] { "lua Pal", "played", "lua" }, Lua("return table.unpack(j22)"));
    }

    // J22: loop > 0 plays that many times (callback after each), loop < 0 loops, isReset false queues,
    // ClearAnimSeq empties the track, an unknown animation is logged and calls back at once.
    [Fact]
    public void J22_PlayAnimAppend_QueuesAndCountsLoops()
    {
        // Works without Env: only C# calls are made here.
        var go = Skel("Hero");
        go.SetActive(true);
        var done = new List<string>();
        // Loop count 2 on the 1 s animation a: the callback runs at 1 s and again at 2 s.
        LuaCall.PlayAnimAppend(go.transform, "a", 0, 2, o => done.Add("a"));
        // isReset false queues b behind a's two loops. A loop value below 0 repeats b for good,
        // calling back after every 0.5 s pass.
        LuaCall.PlayAnimAppend(go.transform, "b", 0, -1, o => done.Add("b"), false);
        // At 1.9 s only a's first loop has ended. By 2.1 s both have ended and b is playing. By
        // 3.1 s b has finished passes at 2.5 s and 3.0 s, giving two "b" entries.
        Host.Run(1.9f);
        Assert.Equal(new[] { "a" }, done);
        Host.Run(0.2f);
        Assert.Equal(new[] { "a", "a" }, done);
        Assert.Equal("b", Playing(go));
        Host.Run(1f);
        Assert.Equal(new[] { "a", "a", "b", "b" }, done);

        LuaCall.ClearAnimSeq(go.transform);
        Assert.Equal("<empty>", Playing(go));
        // An unknown name logs "Play Spine Anim Error" with the object and animation names, then
        // calls back at once with the transform as its argument.
        LuaCall.PlayAnimAppend(go.transform, "nope", 0, 0, o => done.Add("err:" + ((Transform)o).name));
        Assert.True(Logged("Play Spine Anim Error Hero.nope"));
        Assert.Equal("err:Hero", done.Last());
    }

    // J22: the XX queue plays its steps in turn (callback after the last loop), ClearAnimSeqXX drops the rest.
    [Fact]
    public void J22_PlayAnimAppendXX_RunsStepsInTurn()
    {
        Env();
        var go = Skel("Hero");
        go.SetActive(true);
        var done = new List<string>();
        // Step one: b twice at 0.5 s each, ending at 1.0 s. Step two, a with loop 0, waits until
        // then.
        LuaCall.PlayAnimAppendXX(go.transform, "b", 0, 2, o => done.Add("b"));
        LuaCall.PlayAnimAppendXX(go.transform, "a", 0, 0, o => done.Add("a"));
        // At 0.6 s b is in its second pass with no callback yet. By 1.2 s step one has called back
        // and a has started, set to loop.
        Host.Run(0.6f);
        Assert.Empty(done);
        Assert.Equal("b", Playing(go));
        Host.Run(0.6f);
        Assert.Equal(new[] { "b" }, done);
        Assert.Equal("a", Playing(go));
        Assert.True(LuaCall.GetAnimState(go.transform).Tracks.Items[0].Loop);

        // This step is queued and cleared straight away. Over the next 1.5 s only a's own callback
        // arrives, once its first 1 s pass ends, and "late" never does. a keeps looping
        // afterwards.
        LuaCall.PlayAnimAppendXX(go.transform, "b", 0, 1, o => done.Add("late"));
        LuaCall.ClearAnimSeqXX(go.transform);
        Host.Run(1.5f);
        Assert.Equal(new[] { "b", "a" }, done);
        Assert.Equal("a", Playing(go));
    }

    // J22: without a skeleton PlayAnim plays the Animation clip (looping when asked) and calls back after its length.
    [Fact]
    public void J22_PlayAnim_FallsBackToAnimation()
    {
        Env();
        // No SkeletonAnimation here, so PlayAnim has to find the Animation component instead.
        var anim = Go("Door").AddComponent<Animation>();
        var open = new AnimationClip { name = "open", length = 1 };
        anim.AddClip(open, "open");
        anim.AddClip(new AnimationClip { name = "shut", length = 0.5f }, "shut");
        bool done = false;
        // Asking for a loop sets the clip's wrapMode to Loop. The callback is timed by the clip's
        // 1 s length, arriving between 0.9 and 1.1 s, while the looping clip keeps playing.
        LuaCall.PlayAnim(anim.transform, "open", true, () => done = true);
        Assert.True(anim.IsPlaying("open"));
        Assert.Equal(WrapMode.Loop, open.wrapMode);
        Host.Run(0.9f);
        Assert.False(done);
        Host.Run(0.2f);
        Assert.True(done);
        Assert.True(anim.IsPlaying("open"));

        // Playing shut stops open. Shut's 0.5 s length is over within 0.6 s.
        LuaCall.PlayAnim(anim.transform, "shut");
        Assert.False(anim.IsPlaying("open"));
        Host.Run(0.6f);
        Assert.False(anim.IsPlaying("shut"));
    }

    // J23: SpineChangeSkin swaps the slot's texture after 3 s, RandomShowSpineNode alternates close/open
    // every 2 s showing or hiding its slot, SpineAlphaChanger fades the skeleton in.
    [Fact]
    public void J23_SpineVisuals_SkinSwapRandomNodeAndFade()
    {
        Env();
        var tex = new Texture2D(8, 8) { name = "leg2" };
        // SpineChangeSkin gets its texture and material while inactive, before it starts up.
        var swap = Skel("Swap", typeof(SpineChangeSkin));
        var sc = swap.GetComponent<SpineChangeSkin>();
        sc.texture = tex;
        sc.material = new Material(Shader.Find("Spine/Skeleton"));
        swap.SetActive(true);
        var leg = swap.GetComponent<SkeletonAnimation>().skeleton.FindSlot("Lleg");
        var before = leg.Attachment;
        var blink = Skel("Blink", typeof(RandomShowSpineNode));
        var rs = blink.GetComponent<RandomShowSpineNode>();
        // The node toggles the hat slot. Its close animation is b and its open animation is a.
        rs.nodeName = "hat";
        rs.aniNameClose = "b";
        rs.aniNameOpen = "a";
        blink.SetActive(true);
        var fade = Skel("Fade", typeof(SpineAlphaChanger));
        fade.SetActive(true);
        var fs = fade.GetComponent<SkeletonAnimation>().skeleton;

        // Trace: at 0.5 s the blinker is closed on b and the fade is about half done. At 2.5 s it
        // is open on a, the fade is complete, and the leg is still unchanged. At 4.5 s it is
        // closed again, the 3 s texture swap has happened, and the one-second fade back out is at
        // 0.
        Host.Run(0.5f);
        Assert.Equal("b", Playing(blink));
        Assert.InRange(fs.A, 0.4f, 0.6f);
        Host.Run(2f);
        Assert.Equal("a", Playing(blink));
        // Whether the hat shows is random, so the check accepts alpha 0 or 1.
        Assert.Contains(blink.GetComponent<SkeletonAnimation>().skeleton.FindSlot("hat").A, new[] { 0f, 1f });
        Assert.Equal(1f, fs.A);
        Assert.Same(before, leg.Attachment);
        fade.GetComponent<SpineAlphaChanger>().ChangeAlpha(1, 0, 1);
        Host.Run(2f);
        Assert.Equal("b", Playing(blink));
        Assert.Same(tex, TexOf(leg));
        Assert.Equal(0f, fs.A);
        // The state is kept before destruction so its track can still be read afterwards.
        var bs = LuaCall.GetAnimState(blink.transform);
        UnityEngine.Object.Destroy(blink);
        Host.Run(2f); // a destroyed node plays on no more
        Assert.Equal("b", bs.Tracks.Items[0].Animation.Name);
    }

    // J23: AlphaChanger fades an Image, a SpriteRenderer or a skeleton; without fadeInOnEnable it waits for ChangeAlpha.
    [Fact]
    public void J23_AlphaChanger_FadesEachKind()
    {
        // Deactivates first, so changeType and time are set before AlphaChanger's OnEnable fades.
        AlphaChanger Make(GameObject go, ChangeObjType type, float time)
        {
            go.SetActive(false);
            var a = go.AddComponent<AlphaChanger>();
            a.changeType = type;
            a.time = time;
            return a;
        }
        var img = Go("Img", typeof(Image));
        // Image over 0.5 s and SpriteRenderer over 1 s. At 0.25 s they are about halfway and about
        // a quarter of the way, which are the ranges checked below.
        Make(img, ChangeObjType.Image, 0.5f);
        var spr = Go("Spr", typeof(SpriteRenderer));
        Make(spr, ChangeObjType.SpriteRender, 1);
        var sk = Skel("Sk");
        // With fadeInOnEnable off, the skeleton stays at alpha 1 until ChangeAlpha is called.
        Make(sk, ChangeObjType.Spine, 1).fadeInOnEnable = false;
        img.SetActive(true);
        spr.SetActive(true);
        sk.SetActive(true);
        Host.Run(0.25f);
        Assert.InRange(img.GetComponent<Image>().color.a, 0.4f, 0.6f);
        Assert.InRange(spr.GetComponent<SpriteRenderer>().color.a, 0.15f, 0.35f);
        Assert.Equal(1f, sk.GetComponent<SkeletonAnimation>().skeleton.A);
        // A 1 to 0 fade over 0.5 s. By 0.55 s more, the skeleton is at 0, and the image's earlier
        // 0.5 s fade has long finished at 1.
        sk.GetComponent<AlphaChanger>().ChangeAlpha(1, 0, 0.5f);
        Host.Run(0.55f);
        Assert.Equal(1f, img.GetComponent<Image>().color.a);
        Assert.Equal(0f, sk.GetComponent<SkeletonAnimation>().skeleton.A);
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, then the world position is assigned, so x
    /// and y are world coordinates whatever the parent is. Each type is added when the object is
    /// created.
    /// </summary>
    static Transform T(string name, float x = 0, float y = 0, Transform parent = null, params Type[] types)
    {
        var t = Go(name, types).transform;
        t.SetParent(parent, false);
        t.position = new Vector3(x, y, 0);
        return t;
    }

    /// <summary>
    /// Compares the length of the difference against tol, 0.01 by default, and shows both vectors
    /// when it fails.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tol = 0.01f)
    {
        Assert.True((want - got).magnitude < tol, "expected " + want + ", got " + got);
    }

    // J24: DoTw moves, scales, turns and calls back, driven from Lua; ChangeViewPos places by viewport.
    [Fact]
    public void J24_DoTw_TweensFromLua()
    {
        var cam = Cam();
        var ghost = T("Ghost");
        // A pose at (3, 3), scale 2 and 45° about z, which DoMoveClone must copy onto ghost.
        var pose = T("Pose", 3, 3);
        pose.localScale = Vector3.one * 2;
        pose.rotation = Quaternion.Euler(0, 0, 45);
        // Kid's parent sits at x 5, so a local move to (0, 3, 0) ends at world (5, 3, 0).
        Globals(("cam", cam.transform), ("ball", T("Ball")), ("box", T("Box")), ("kid", T("Kid", 0, 0, T("Parent", 5))),
            ("bar", T("Bar", 0, 0, null, typeof(RectTransform))), ("arrow", T("Arrow")), ("ghost", ghost), ("pose", pose),
            ("spin", T("Spin")), ("top", T("Top", 0, 5)));
        // mark returns a closure that appends its label. TweenForward moves arrow 4 units along
        // +x. Its callback gets the table {n = 'fwd '} and a second argument whose name is added,
        // giving "fwd Arrow". LoopCall fires three times at 0.25 s intervals, and DelayCall once
        // at 0.5 s. RotateTo is followed at once by DoKillAll on the same object.
        Lua(@"local D, L, V = CS.DoTw, CS.LuaCall, CS.UnityEngine.Vector3
            j24 = {}
            local function mark(s) return function() j24[#j24 + 1] = s end end
            L.ChangeViewPos(ball, cam, 1, 0.5, 0.5, mark('view'))
            D.DoMove(box, V(2, 0, 0), 1, mark('move'))
            D.DoScale(box, 1, 2, 1, nil)
            D.RotateToVec(box, V(0, 0, 90), 1)
            D.DoLocalMove(kid, V(0, 3, 0), 1, nil)
            D.DoMoveBy(bar, V(1, 1, 0), 1, nil)
            D.TweenForward(arrow, V(1, 0, 0), 4, 1, function(tar, t) j24[#j24 + 1] = tar.n .. t.name end, { n = 'fwd ' })
            D.DoMoveClone(ghost, pose, 1, nil)
            D.RotateTo(spin, top, 1, V(1, 0, 0))
            D.DoKillAll(spin)
            D.DelayCall(0.5, mark('delay'))
            D.LoopCall(0.25, mark('loop'), 3)");
        var g = RunEnv.LuaEnv.Global;
        // Checked before any time passes. Top lies straight above spin, so spin's local x axis,
        // the pointing axis given, ends facing up at 90°.
        Assert.Equal(90f, g.Get<Transform>("spin").eulerAngles.z, 1);
        Host.Run(1.05f);
        Assert.Equal(16f / 9 * 5, g.Get<Transform>("ball").position.x, 3);
        // Sorted because callbacks due in the same frame have no fixed order. By 1.05 s all seven
        // labels have arrived, including the three loop calls.
        var marks = ((object[])Lua("return table.unpack(j24)")).Cast<string>().OrderBy(x => x);
        Assert.Equal(new[] { "delay", "fwd Arrow", "loop", "loop", "loop", "move", "view" }, marks);
        var box = g.Get<Transform>("box");
        Near(new Vector3(2, 0, 0), box.position);
        // DoScale from 1 to 2 over 1 s.
        Near(Vector3.one * 2, box.localScale);
        Assert.Equal(90f, box.eulerAngles.z, 1);
        Near(new Vector3(5, 3, 0), g.Get<Transform>("kid").position);
        Near(new Vector3(1, 1, 0), g.Get<Transform>("bar").position);
        Near(new Vector3(4, 0, 0), g.Get<Transform>("arrow").position);
        Near(pose.position, ghost.position);
        Near(pose.localScale, ghost.localScale);
        Assert.Equal(45f, ghost.eulerAngles.z, 1);
    }

    // J24: DoFade picks the CanvasGroup, Image, SpriteRenderer, Text, skeleton or FadeModel it finds;
    // DoFadeWithChildren fades the whole tree and calls back through the Timer.
    [Fact]
    public void J24_DoFade_EachKindOfTarget()
    {
        var cg = Go("Cg", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        var img = Go("Img", typeof(Image)).GetComponent<Image>();
        var spr = Go("Spr", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var txt = Go("Txt", typeof(Text)).GetComponent<Text>();
        var sk = Skel("Sk");
        sk.SetActive(true);
        // The FadeModel owns a child MeshRenderer. Fading the model must also fade that child's
        // material colour.
        var model = T("Model", 0, 0, null, typeof(FadeModel));
        var mesh = T("Mesh", 0, 0, model, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        mesh.material = new Material(Shader.Find("Standard"));
        int n = 0;
        foreach (var t in new Component[] { cg, img, spr, txt, sk.transform })
        {
            Assert.NotNull(DoTw.DoFade(t.transform, 1, 0, 1, () => n++));
        }
        // For the FadeModel and for an object with nothing fadeable, DoFade returns null. The
        // model still fades and calls back, so the count reaches 6: five tweens plus the model.
        Assert.Null(DoTw.DoFade(model, 1, 0, 1, () => n++));
        Assert.Null(DoTw.DoFade(T("Nothing"), 1, 0, 1));
        // Halfway through, the eases give different values. InQuart leaves the canvas group at 1 −
        // 0.5⁴ = 0.9375. OutQuad has progressed 1 − 0.5² = 0.75, leaving the skeleton at 0.25. The
        // mesh is near 0.5.
        Host.Run(0.5f);
        Assert.InRange(cg.alpha, 0.9f, 0.97f); // InQuart
        Assert.InRange(sk.GetComponent<SkeletonAnimation>().skeleton.A, 0.2f, 0.3f); // OutQuad, the default
        Assert.InRange(mesh.material.color.a, 0.45f, 0.55f);
        Host.Run(0.55f);
        Assert.Equal(6, n);
        foreach (var a in new[] { cg.alpha, img.color.a, spr.color.a, txt.color.a, mesh.material.color.a })
        {
            Assert.Equal(0f, a);
        }

        var root = T("Root", 0, 0, null, typeof(Image));
        var leaf = T("Leaf", 0, 0, root, typeof(Text)).GetComponent<Text>();
        object got = null;
        // From 0 to 1 over 0.5 s. The start value is applied at once, down to the leaf Text. The
        // callback receives the extra argument "tar".
        DoTw.DoFadeWithChildren(root, 0, 1, 0.5f, o => got = o, "tar");
        Assert.Equal(0f, leaf.color.a);
        Host.Run(0.55f);
        Assert.Equal(1f, leaf.color.a);
        Assert.Equal(1f, root.GetComponent<Image>().color.a);
        Assert.Equal("tar", got);
    }

    // J24: moving onto a target (attached at once for UI, on arrival otherwise), jumping and following paths.
    [Fact]
    public void J24_DoTw_AttachJumpAndPaths()
    {
        var canvas = T("Canvas", 0, 0, null, typeof(RectTransform), typeof(Canvas));
        // Card is rotated 30° in the canvas. Attaching it must zero that angle.
        var card = T("Card", 100, 0, canvas, typeof(RectTransform));
        card.localEulerAngles = new Vector3(0, 0, 30);
        var slot = T("Slot", -200, 50, canvas, typeof(RectTransform));
        var card2 = T("Card2", 300, 0, canvas, typeof(RectTransform));
        var coin = T("Coin");
        var bag = T("Bag", 5, 5);
        var frog = T("Frog");
        var pad = T("Pad", 4, 0);
        var p = T("P");
        var q = T("Q");
        int n = 0;
        // UI with attach true: card is reparented to slot at once and rotation reset. With attach
        // false, card2 stays under the canvas and only moves to slot's position. A non-UI coin
        // waits until it arrives before joining bag.
        DoTw.DoMoveAttach(card, slot, 0.5f, true, () => n++);
        DoTw.DoMoveAttach(card2, slot, 0.5f, false, () => n++);
        DoTw.DoMoveAttach(coin, bag, 0.5f, true, () => n++);
        // Jump height 2 over 0.5 s, so the highest y seen over the frames below must pass 1.
        DoTw.DoJumpAttach(frog, pad, 2, 0.5f, true, () => n++);
        DoTw.DoPath(p, new List<Vector3> { new Vector3(1, 0, 0), new Vector3(1, 1, 0) }, 0.5f, false, () => n++);
        DoTw.DoLocalPath(q, new List<Vector3> { new Vector3(2, 0, 0), new Vector3(2, 2, 0) }, 1, false, () => n++);
        Assert.Same(slot, card.parent);
        Assert.Equal(0f, card.localEulerAngles.z);
        Assert.Null(coin.parent);
        float top = 0;
        // The half-second moves are checked as finished after these frames.
        for (int i = 0; i < 33; i++)
        {
            Host.Frame();
            top = Math.Max(top, frog.position.y);
        }
        Assert.True(top > 1, "jumped " + top);
        Near(Vector3.zero, card.localPosition);
        Near(slot.position, card2.position);
        Assert.Same(canvas, card2.parent);
        Assert.Same(bag, coin.parent);
        Near(bag.position, coin.position);
        Assert.Same(pad, frog.parent);
        Near(pad.position, frog.position);
        Near(new Vector3(1, 1, 0), p.position);
        // Q's 1 s local path is only half done here. It has turned to face along the path and is
        // straightened again at the end.
        Assert.NotEqual(0f, q.eulerAngles.z); // turned along the path on the way
        Host.Run(0.6f);
        Near(new Vector3(2, 2, 0), q.localPosition);
        Assert.Equal(0f, q.eulerAngles.z, 1);
        Assert.Equal(6, n);
    }

    // J24: the guiding finger, breathing, progress bars, drawn lines, world to UI positions.
    [Fact]
    public void J24_DoTw_FingerBreathBarsAndLines()
    {
        var cam = Cam();
        var canvas = T("Canvas", 960, 540, null, typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas).sizeDelta = new Vector2(1920, 1080);
        var finger = (RectTransform)T("Finger", 0, 0, canvas, typeof(RectTransform), typeof(CanvasGroup));
        finger.gameObject.SetActive(false);
        // The finger is activated and starts at anchored (0, 10), the given offset. From is at the
        // world origin and To at x 1.
        DoTw.DoFinger(finger, T("From"), T("To", 1, 0), cam.transform, new Vector2(0, 10));
        Assert.True(finger.gameObject.activeSelf);
        Near(new Vector3(0, 10, 0), finger.anchoredPosition);
        Host.Run(1.15f);
        // One world unit maps to 108 canvas pixels, which is also why World2UI below gives (960 +
        // 2·108, 540 − 108) = (1176, 432).
        Near(new Vector3(108, 10, 0), finger.anchoredPosition, 0.1f);
        Host.Run(0.6f);
        // After the motion the finger hides itself again.
        Assert.False(finger.gameObject.activeSelf);

        var heart = T("Heart");
        var bar = T("Bar", 0, 0, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        bar.size = new Vector2(1, 1);
        var line = T("Line", 0, 0, canvas, typeof(RectTransform));
        ((RectTransform)line).sizeDelta = new Vector2(4, 0);
        line.gameObject.SetActive(false);
        bool drawn = false;
        DoTw.DoBreath(heart);
        DoTw.DoProressX(bar.transform, 3);
        // Draws from (0, 0) to (30, 40) over 0.5 s on the canvas, using line as a template. The
        // result checked below is a new last child of the canvas, not the inactive template.
        DoTw.DrawLine(canvas, line, new Vector3(0, 0, 0), new Vector3(30, 40, 0), 0.5f, () => drawn = true);
        // Breathing reaches scale 1.2 at 0.2 s and is back to 1 by 1.1 s. The bar has grown to
        // width 3, then height 2.
        Host.Run(0.2f);
        Assert.Equal(1.2f, heart.localScale.x, 2);
        DoTw.DoProressY(bar.transform, 2);
        Host.Run(0.9f);
        Assert.Equal(1f, heart.localScale.x, 2);
        Assert.Equal(new Vector2(3, 2), bar.size);
        var drawnLine = (RectTransform)canvas.GetChild(canvas.childCount - 1);
        Assert.True(drawn && drawnLine != line && drawnLine.gameObject.activeSelf);
        Assert.Equal(60f, drawnLine.sizeDelta.y, 2);
        // The world origin maps to the canvas centre.
        Assert.Equal(new Vector2(960, 540), DoTw.WorldToUGUIPosition((RectTransform)canvas, cam, Vector3.zero));
        Assert.Equal(new Vector2(1176, 432), DoTw.World2UI(new Vector3(2, -1, 0)));
    }

    // J25: a director plays the animator clip (parameter set) and the Spine clip (object shown, animation set)
    // as MessengerLevelController switches them; the string signal reaches the matching receivers.
    [Fact]
    public void J25_Timeline_ClipsControllerAndSignals()
    {
        var animator = Go("Anim", typeof(Animator)).GetComponent<Animator>();
        var dir = Go("Director", typeof(PlayableDirector)).GetComponent<PlayableDirector>();
        var clip = ScriptableObject.CreateInstance<AnimatorStateControlAsset>();
        // This clip finds its Animator by exposed name, resolved through the director's reference
        // table. The Spine clip below uses a default value instead.
        clip.animator = new ExposedReference<Animator> { exposedName = "anim" };
        dir.SetReferenceValue("anim", animator);
        clip.paramName = "speed";
        clip.paramFloat = 2.5f;
        var hero = Skel("Hero");
        var spineClip = ScriptableObject.CreateInstance<SkeletonAnimationControlAsset>();
        spineClip.skeletonAnimation = new ExposedReference<SkeletonAnimation> { defaultValue = hero.GetComponent<SkeletonAnimation>() };
        spineClip.track = 1;
        spineClip.animationName = "a";
        spineClip.loop = true;
        var level = Go("Level");
        // The controller's fields are filled while Level is inactive, then a frame runs after
        // activation.
        level.SetActive(false);
        var ctrl = level.AddComponent<MessengerLevelController>();
        ctrl.playableDirector = dir;
        ctrl.playableAssetList.AddRange(new PlayableAsset[] { clip, spineClip });
        level.SetActive(true);
        Host.Frame();
        // Index 0 selects the animator clip, which sets speed to 2.5. Index 1 selects the Spine
        // clip, which shows the hero and puts a on track 1. "Play" replays it, so the hidden hero
        // comes back.
        Messenger<int>.Broadcast("SetPlayableAsset", 0);
        Assert.Equal(2.5f, animator.GetFloat("speed"));
        Messenger<int>.Broadcast("SetPlayableAsset", 1);
        Assert.True(hero.activeSelf);
        Assert.Equal("a", Playing(hero, 1));
        hero.SetActive(false);
        Messenger.Broadcast("Play");
        Assert.True(hero.activeSelf);

        var heard = new List<string>();
        Action step = () => heard.Add("step");
        Action<string> cut = p => heard.Add("cut " + p);
        // Messenger is used through static calls, so these listeners are removed again before the
        // asserts.
        Messenger.AddListener("StepStart", step);
        Messenger<string>.AddListener("CutScene", cut);
        ctrl.StepStart();
        ctrl.CutScene("2");
        Messenger.RemoveListener("StepStart", step);
        Messenger<string>.RemoveListener("CutScene", cut);
        Assert.Equal(new[] { "step", "cut 2" }, heard);

        var sig = ScriptableObject.CreateInstance<SignalAsset>();
        var recv = Go("Recv").AddComponent<SignalReceiverWithString>();
        // Two receiver pairs: one for sig and one for another asset that must never fire, since it
        // would add "wrong".
        foreach (var asset in new[] { sig, ScriptableObject.CreateInstance<SignalAsset>() })
        {
            var pair = new SignalReceiverWithString.SignalAssetEventPair { signalAsset = asset, events = new SignalReceiverWithString.SignalAssetEventPair.Event() };
            pair.events.AddListener(s => heard.Add(asset == sig ? s : "wrong"));
            recv.signalList.Add(pair);
        }
        var emitter = ScriptableObject.CreateInstance<SignalEmitterWithString>();
        emitter.asset = sig;
        emitter.param = "go";
        var plain = ScriptableObject.CreateInstance<SignalEmitter>();
        plain.asset = sig;
        INotificationReceiver r = recv;
        // The string emitter on sig delivers "go". The plain SignalEmitter on the same asset adds
        // nothing, so the total stays at 3: step, cut 2, go.
        r.OnNotify(default(Playable), emitter, null);
        r.OnNotify(default(Playable), plain, null);
        Assert.Equal("go", heard.Last());
        Assert.Equal(3, heard.Count);
    }

    // J25: the other parameter kinds.
    [Fact]
    public void J25_AnimatorClip_ParamKinds()
    {
        var animator = Go("Anim", typeof(Animator)).GetComponent<Animator>();
        var dir = Go("Director", typeof(PlayableDirector)).GetComponent<PlayableDirector>();
        // Each call builds a fresh clip on the same Animator and plays it through the director.
        // Int uses paramInt 3, Bool uses paramBool. Trigger must leave its parameter reading true.
        void Play(AnimatorStateControlAsset.ParamType type, string name)
        {
            var c = ScriptableObject.CreateInstance<AnimatorStateControlAsset>();
            c.animator = new ExposedReference<Animator> { defaultValue = animator };
            c.paramType = type;
            c.paramName = name;
            c.paramInt = 3;
            c.paramBool = true;
            dir.playableAsset = c;
            dir.Play();
        }
        Play(AnimatorStateControlAsset.ParamType.Int, "count");
        Play(AnimatorStateControlAsset.ParamType.Bool, "open");
        Play(AnimatorStateControlAsset.ParamType.Trigger, "jump");
        Assert.Equal(3, animator.GetInteger("count"));
        Assert.True(animator.GetBool("open"));
        Assert.True(animator.GetBool("jump"));
    }

    // J26: SceneCutLevelFade from Lua: the overlay fades in, the level loads halfway, then it fades out and goes.
    [Fact]
    public void J26_SceneCutLevelFade_FromLua()
    {
        // Registers a scene named Game that builds GameRoot when loaded.
        Host.RegisterScene("Game", () => Go("GameRoot"));
        Go("Old");
        // The fade time is 1 s. At 0.25 s the overlay is about half opaque and Old is still there.
        // By 0.6 s the load has replaced Old with GameRoot and the overlay is fading back out. By
        // 1.1 s it is gone.
        Lua("CS.LuaCall.SceneCutLevelFade(function() CS.UnityEngine.SceneManagement.SceneManager.LoadScene('Game') end, 1)");
        var fade = GameObject.Find("LevelLoadFade").GetComponent<Image>();
        Host.Run(0.25f);
        Assert.InRange(fade.color.a, 0.4f, 0.55f);
        Assert.NotNull(GameObject.Find("Old"));
        Host.Run(0.35f);
        Assert.Null(GameObject.Find("Old"));
        Assert.NotNull(GameObject.Find("GameRoot"));
        Assert.InRange(fade.color.a, 0.7f, 0.95f);
        Host.Run(0.5f);
        Assert.Null(GameObject.Find("LevelLoadFade"));
    }

    // J26: the buttons load their scenes (clearing the finish flag), level1..3 asynchronously, Entry by GUI button.
    [Fact]
    public void J26_SceneButtons_LoadTheirScenes()
    {
        var loaded = new List<string>();
        foreach (var n in new[] { "Menu", "One", "Two", "Three", "AnalyticsEntry", "PushDemo", "SocialDemo" })
        {
            // Scenes are registered in this order. In the expectations, index 1 loads One, 2 Two
            // and 3 Three.
            Host.RegisterScene(n, () => loaded.Add(n));
        }
        // Creates button B and sets its SceneIndex only if B has that field. It then sends
        // OnMouseUp and runs two frames so asynchronous loads can finish.
        void Up<B>(int index) where B : MonoBehaviour
        {
            var b = Go(typeof(B).Name).AddComponent<B>();
            b.GetType().GetField("SceneIndex")?.SetValue(b, index);
            b.gameObject.SendMessage("OnMouseUp");
            Host.Frame();
            Host.Frame();
        }
        // ForwardBtn must clear this flag as it loads.
        FinishUi.isFinish = true;
        Up<ForwardBtn>(1);
        Assert.False(FinishUi.isFinish);
        Up<MenuBtn>(-1);
        Up<ReloadBtn>(2);
        Up<level1>(3);
        Up<level2>(2);
        Up<level3>(1);
        // Each click lands at x 200 on a fresh Entry at heights 150, 350 and 550. Each height
        // picks a different demo scene: AnalyticsEntry, PushDemo or SocialDemo.
        foreach (var y in new[] { 150, 350, 550 })
        {
            Go("Entry", typeof(Entry));
            GUI.HostClick = new Vector2(200, y);
            Host.Frame();
            Host.Frame();
        }
        Assert.Equal(new[] { "One", "Menu", "Two", "Three", "Two", "One", "AnalyticsEntry", "PushDemo", "SocialDemo" }, loaded);
    }

    // J26: CustomCutScene renders through its camera, opens and closes the circle mask, then hides the camera;
    // LoadSceneUI walks the monkey and eats the lemons, then starts over.
    [Fact]
    public void J26_CutSceneAndLoadingScreen()
    {
        var root = Go("Cut");
        // Root is inactive while CustomCutScene is set up. The camera is its child.
        root.SetActive(false);
        var cam = T("CutCam", 0, 0, root.transform, typeof(Camera)).GetComponent<Camera>();
        var mec = Go("Mec", typeof(SkeletonMecanim));
        var raw = Go("Raw", typeof(RawImage)).GetComponent<RawImage>();
        var cut = root.AddComponent<CustomCutScene>();
        cut.cutSceneMat = new Material(Shader.Find("CutScene"));
        cut.rawImg = raw;
        cut.cutSceneCam = cam;
        cut.skelMecList.Add(mec.GetComponent<SkeletonMecanim>());
        // On enable the mecanim skeleton is hidden and the raw image shows the camera's render
        // texture. One frame later the image is disabled and the camera detached from root.
        root.SetActive(true);
        Assert.False(mec.activeSelf);
        Assert.Same(cam.targetTexture, raw.texture);
        Host.Frame();
        Assert.False(raw.enabled);
        Assert.Null(cam.transform.parent);
        // At 0.3 s the image and skeleton are shown with the normal circle mask opening. By 1.3 s
        // the inverted mask is closing. By 1.8 s the camera is hidden.
        cut.StartScene(0, 0.5f, 0.5f);
        Host.Run(0.3f);
        Assert.True(raw.enabled && mec.activeSelf);
        Assert.True(cut.cutSceneMat.IsKeywordEnabled("_CIRCLE_MASK_NORMAL"));
        Assert.True(cut.cutSceneMat.GetVector("_CutSceneParams").z > 0);
        Host.Run(1f);
        Assert.True(cut.cutSceneMat.IsKeywordEnabled("_CIRCLE_MASK_INV"));
        Assert.False(cut.cutSceneMat.IsKeywordEnabled("_CIRCLE_MASK_NORMAL"));
        Host.Run(0.5f);
        Assert.False(cam.gameObject.activeSelf);
        UnityEngine.Object.Destroy(root);
        Host.Frame();
        // Unity's destroyed-object equality: the camera, though no longer a child of root, is gone
        // one frame after root is destroyed.
        Assert.True(cam == null);

        var ui = Go("Loading");
        ui.SetActive(false);
        var monkey = (RectTransform)T("Monkey", 0, 0, ui.transform, typeof(RectTransform));
        var lemons = new List<RectTransform> { (RectTransform)T("L0", 0, 0, ui.transform, typeof(RectTransform)), (RectTransform)T("L1", 100, 0, ui.transform, typeof(RectTransform)) };
        var ls = ui.AddComponent<LoadSceneUI>();
        ls.Lemons = lemons;
        ls.Monkey = monkey;
        // Each hop of the monkey takes 0.5 s. Lemon L1 sits at x 100.
        ls.aniTime = 0.5f;
        ls.skeletonAnimation = T("Sg", 0, 0, ui.transform, typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
        ls.skeletonAnimation.skeletonDataAsset = Data();
        // Enabling plays stand on track 1 at once.
        ui.SetActive(true);
        Assert.Equal("stand", Playing(ls.skeletonAnimation.gameObject, 1));
        // At 0.5 s the monkey has reached x 100 and lemon 0 still shows. By 1.1 s lemon 0 is
        // eaten. By 2.1 s both lemons are back and the monkey is near its start again.
        Host.Run(0.5f);
        Assert.Equal(100f, monkey.anchoredPosition.x, 0);
        Assert.True(lemons[0].gameObject.activeSelf);
        Host.Run(0.6f);
        Assert.False(lemons[0].gameObject.activeSelf);
        Host.Run(1f);
        Assert.True(lemons[0].gameObject.activeSelf && lemons[1].gameObject.activeSelf);
        Assert.InRange(monkey.anchoredPosition.x, 0, 50);
        ui.SetActive(false);
        ui.SetActive(true); // starts over from the monkey's first place
        Assert.Equal(0f, monkey.anchoredPosition.x);
    }

    // J27: GenStart from Lua bursts copies that rise; a click on one calls back and pops it; all fade and go.
    [Fact]
    public void J27_GenImgMgr_BurstFromLuaAndTouch()
    {
        Env();
        var cam = Cam();
        var mgr = Go("Gen");
        mgr.SetActive(false);
        // The inactive Sample holds the Star the manager copies. Pool receives the copies.
        var sample = T("Sample", 0, 0, mgr.transform);
        sample.gameObject.SetActive(false);
        var star = T("Star", 0, 0, sample, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ImgObj)).GetComponent<ImgObj>();
        star.TouchActive = true;
        star.SCamera = cam;
        var pool = T("Pool", 0, 0, mgr.transform);
        var gen = mgr.AddComponent<GenImgMgr>();
        // All spreads are zero, so every copy rises straight up at speed 10 and at scale 1.
        gen.Range = gen.SpeedXRange = gen.Acc = gen.RotateSpeedRange = gen.RandomAngle = Vector2.zero;
        gen.SpeedYRange = new Vector2(10, 10);
        gen.ScaleRange = Vector2.one;
        // Three copies, 0.1 s apart. Each lives 1 s and fades over 0.5 s.
        gen.Amout = 3;
        gen.RateTime = 0.1f;
        gen.LifeTime = 1;
        gen.FadeTime = 0.5f;
        Globals(("gen", mgr.transform));
        Lua("j27 = 0; CS.LuaCall.GenStart(gen, function() j27 = j27 + 1 end)");
        Host.Run(0.25f);
        Assert.Equal(3, pool.childCount);
        var first = pool.GetChild(0);
        // The first copy started 0.1 s earlier, so at speed 10 it is about 1 unit higher than the
        // second.
        Assert.True(first.position.y > pool.GetChild(1).position.y + 0.5f);
        // A press, a release, then a second press on the same copy. Only one callback is counted,
        // and the popped copy's sprite and collider are turned off.
        Host.SetMouse(cam.WorldToScreenPoint(first.position), true);
        Host.Frame();
        Host.SetMouse(Vector3.zero, false);
        Host.Frame();
        Host.SetMouse(cam.WorldToScreenPoint(first.position), true);
        Host.Frame(); // a popped one counts no second click
        Host.SetMouse(Vector3.zero, false);
        Host.Run(0.15f);
        Assert.Equal(1.0, Lua("return j27")[0]);
        Assert.False(first.GetComponent<SpriteRenderer>().enabled || first.GetComponent<Collider2D>().enabled);
        // Around 1.3 s the second copy is part way through its fade. By 2.5 s the pool is empty.
        Host.Run(0.9f);
        Assert.InRange(pool.GetChild(1).GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Host.Run(1.2f);
        Assert.Equal(0, pool.childCount);
    }

    // J27: bubbles, flowers, elastic swing, bobbing, rolling, river tiles, shuffling, pointing, the catcher's idle
    // swing, and an animation played in unscaled time.
    [Fact]
    public void J27_Movers_EachMoves()
    {
        var bubble = Host.NewAsset("Bubble");
        bubble.SetActive(false);
        bubble.AddComponent<SkeletonAnimation>().skeletonDataAsset = Data();
        var up = bubble.AddComponent<BubbleUp>();
        // Every bubble bursts 0.3 s after appearing.
        up.boomTimeMin = up.boomTimeMax = 0.3f;
        var bc = Go("Bubbles").AddComponent<BubbleCreator>();
        bc.Bubble = bubble.transform;
        // A new bubble every 0.1 s, at most two at a time.
        bc.CreatTimeMin = bc.CreatTimeMax = 0.1f;
        bc.bubbleMaxCount = 2;
        var flower = Go("Garden").AddComponent<OpenFlower>();
        var mask = T("Mask");
        var rose = T("Rose");
        // These fields are private, so Set writes them the way the inspector would.
        Set(flower, "mask", mask);
        Set(flower, "flowers", new List<Transform> { rose });
        var paddle = T("Paddle").gameObject.AddComponent<ElasticMove>();
        bool arrived = false;
        // ElasticMove goes from the origin to x 3 and calls back on arrival. At 0.3 s it has first
        // swung to negative x.
        paddle.GoGoGo(T("From"), T("To", 3), () => arrived = true);
        var bob = T("Bob").gameObject.AddComponent<FloatMove>();
        bob.speed = 1 + 400 * Mathf.PI; // 200 turns a second: past 360 rad it still bobs
        var roll = T("Roll", 1).gameObject.AddComponent<BackgroundRoll>();
        roll.Speed = 2;
        roll.RepeatDis = 3;
        roll.Horizontal = true;
        var river = Go("River").AddComponent<RiverMove>();
        // Two tiles of length 1, at x 0 and −1.
        river.rivers = new List<Transform> { T("R0", 0, 0, river.transform), T("R1", -1, 0, river.transform) };
        river.length = 1;
        var deck = Go("Deck").transform;
        for (int i = 0; i < 4; i++)
        {
            T("Card" + i, i, 0, deck);
        }
        // OutOfOrder shuffles the four cards among x positions 0 to 3. The set of positions is
        // checked unchanged.
        deck.gameObject.AddComponent<OutOfOrder>();
        var look = T("Look").gameObject.AddComponent<LookAtMouse>();
        var catcher = Go("Catcher");
        var tail = T("Tail", 0, 0, catcher.transform);
        // Head hangs 120 below Tail. At 0.3 s the swing is at −3.6° and the 120 length is kept.
        var head = T("Head", 0, -120, catcher.transform);
        T("Attaches", 0, 0, head);
        catcher.AddComponent<CatcherController>();
        Host.SetMouse(new Vector3(1460, 540), true);

        // Flowers stay closed until StartOpenFlower is called.
        Host.Run(0.3f);
        Assert.Equal(0f, mask.localScale.x);
        Assert.False(rose.gameObject.activeSelf);
        flower.StartOpenFlower();
        var b0 = bc.transform.GetChild(0).gameObject;
        Assert.True(b0.activeSelf && b0.transform.position.y > 0);
        Assert.Equal("stand", Playing(b0, 1));
        Assert.True(paddle.transform.position.x < 0); // wound back first
        Assert.Equal(new float[] { 0, 1, 2, 3 }, deck.Cast<Transform>().Select(c => c.position.x).OrderBy(x => x));
        Assert.Equal(90f, look.transform.eulerAngles.z, 1);
        Assert.Equal(120 * Mathf.Sin(-3.6f * Mathf.Deg2Rad), head.position.x, 2);
        Assert.Equal(120f, (head.position - tail.position).magnitude, 2);
        Host.Run(0.2f);
        // The bubble has burst, and its click entry has run for over 0.05 s, so it was not
        // restarted every frame.
        Assert.Equal("click", Playing(b0, 1));
        Assert.True(LuaCall.GetAnimState(b0.transform).Tracks.Items[1].TrackTime > 0.05f); // burst once, not every frame
        // At 0.5 s the phase is (1 + 400π)·0.5 = 0.5 + 200π. That adds whole turns, so the sine is
        // sin(0.5).
        Assert.Equal(0.5f * Mathf.Sin(0.5f), bob.transform.localPosition.y, 2);
        // At 0.5 s R0 has moved 0.5 to the left. By 1.1 s it has wrapped back into (−0.2, 0) with
        // R1 still 1 behind.
        Assert.Equal(-0.5f, river.rivers[0].localPosition.x, 2);
        Host.Run(0.6f);
        Assert.InRange(river.rivers[0].localPosition.x, -0.2f, 0f);
        Assert.Equal(-1f, river.rivers[1].localPosition.x - river.rivers[0].localPosition.x, 2);
        Host.Run(1.2f);
        Assert.Equal(2.6f, roll.transform.localPosition.x, 2); // 1 + (2.3 s * 2 mod 3)
        Assert.True(arrived);
        Near(new Vector3(3, 0, 0), paddle.transform.position);
        // About 2.3 s after StartOpenFlower, the mask has scaled to 30 and the rose is shown.
        Host.Run(0.3f);
        Assert.Equal(30f, mask.localScale.x, 2);
        Assert.True(rose.gameObject.activeSelf);

        var clock = Go("Clock");
        clock.SetActive(false);
        var anim = clock.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "tick", length = 1 };
        var unscaled = clock.AddComponent<MakeAniUnscaleTime>();
        clock.SetActive(true);
        // With time scale 0, the clock's clip still advances in real time: halfway by 0.5 s and
        // finished by 1.1 s.
        LuaCall.SetTimeScale(0);
        Host.Run(0.5f);
        Assert.InRange(anim["tick"].normalizedTime, 0.45f, 0.55f);
        Assert.True(unscaled.IsPlaying);
        Host.Run(0.6f);
        Assert.False(unscaled.IsPlaying);
    }

    // J27: Lua sets an eye to follow a bug and releases it; ScreenCheck reports entering and leaving the view;
    // FollowingBhv leans toward the held pointer.
    [Fact]
    public void J27_FollowingAndScreenCheck_FromLua()
    {
        Cam();
        // Eye is under Head and carries the SkeletonUtilityBone whose mode the Lua calls switch.
        var eye = T("Eye", 0, 0, T("Head"), typeof(SkeletonUtilityBone), typeof(Following));
        var shy = T("Shy", 0, 0, null, typeof(SpriteRenderer), typeof(ScreenCheck));
        shy.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        Globals(("eye", eye), ("bug", T("Bug", 5)), ("shy", shy));
        Lua(@"local L = CS.LuaCall
            j27 = {}
            L.EyeFollowObj(eye, bug)
            L.RegScreenCheck(shy, function() j27[#j27 + 1] = 'in' end, function() j27[#j27 + 1] = 'out' end)");
        Assert.Equal(0.05625f, eye.position.x, 3); // half a screen width away: 0.5625 of DistanceMax
        var bone = eye.GetComponent<SkeletonUtilityBone>();
        Assert.Equal(SkeletonUtilityBone.Mode.Override, bone.mode);
        Host.Frame();
        // The first frame sees Shy on screen ("in"). Moving it to x 100 takes it out of view
        // ("out").
        shy.position = new Vector3(100, 0, 0);
        Host.Frame();
        Assert.Equal(new object[] { "in", "out" }, Lua("return table.unpack(j27)"));
        // Releasing the follow puts the bone back in Follow mode within 0.05 s.
        Lua("CS.LuaCall.SetBoneFollow(eye, false)");
        Host.Run(0.05f);
        Assert.Equal(SkeletonUtilityBone.Mode.Follow, bone.mode);

        var bhv = T("Bhv", 0, 0, null, typeof(FollowingBhv));
        Host.SetMouse(new Vector3(1440, 540), true);
        Host.Frame();
        Assert.Equal(0.05f, bhv.position.x, 3);
        var rot = T("Rot", 0, 0, null, typeof(FollowingBhv));
        rot.GetComponent<FollowingBhv>().FollowingType = BoneFollowType.Rotate;
        // With the pointer at (970, 540), Rot's up axis ends pointing along +x.
        Host.SetMouse(new Vector3(970, 540), true);
        Host.Frame(); // turns in the screen plane
        Near(Vector3.right, rot.up);
    }

    // J27: MyGradient colours vertices by height; SSTexDraw shows one sprite, masks and hides them;
    // BackgroundAutoAdapt scales its sprite to cover the canvas.
    [Fact]
    public void J27_GradientAndTexDraw()
    {
        var grad = Go("Label").AddComponent<MyGradient>();
        var vh = new VertexHelper();
        // The vertex heights 0, 10 and 5 are added out of order. Red runs from 0 at the lowest y
        // to 255 at the highest, so y 5 gets 127 or 128.
        foreach (var y in new[] { 0f, 10f, 5f })
        {
            vh.AddVert(new UIVertex { position = new Vector3(0, y, 0) });
        }
        grad.ModifyMesh(vh);
        var v = new UIVertex[3];
        for (int i = 0; i < 3; i++)
        {
            vh.PopulateUIVertex(ref v[i], i);
        }
        Assert.Equal(0, v[0].color.r);
        Assert.Equal(255, v[1].color.r);
        Assert.InRange(v[2].color.r, 127, 128);

        var draw = Go("Draw").AddComponent<SSTexDraw>();
        var sprites = Enumerable.Range(0, 3).Select(i => Go("S" + i, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToList();
        draw.spriteList.AddRange(sprites);
        // A null entry at the end of the list.
        draw.spriteList.Add(null);
        Host.Frame();
        // Only index 1 is enabled, and the null entry is passed over.
        draw.ShowSprite(1);
        Assert.Equal(new[] { false, true, false }, sprites.Select(s => s.enabled));
        draw.EnableMask();
        Assert.All(sprites, s => Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, s.maskInteraction));
        draw.DisableMask();
        // Hide turns every sprite off, and DisableMask leaves them outside any mask.
        draw.Hide();
        Assert.All(sprites, s => Assert.False(s.enabled || s.maskInteraction != SpriteMaskInteraction.None));

        Env();
        // The canvas is 1920 × 1080 at scale 0.01, which is 19.2 × 10.8 world units.
        RunEnv.CanvasRect = (RectTransform)T("Canvas", 0, 0, null, typeof(RectTransform));
        RunEnv.CanvasRect.sizeDelta = new Vector2(1920, 1080);
        RunEnv.CanvasRect.localScale = Vector3.one * 0.01f;
        var bg = T("Bg", 0, 0, null, typeof(SpriteRenderer), typeof(BackgroundAutoAdapt));
        // At Sprite.Create's default of 100 pixels per unit, this 100-pixel sprite is 1 unit
        // square. Covering the canvas needs max(19.2, 10.8) = 19.2.
        bg.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        Host.Frame();
        Host.Frame();
        Assert.Equal(19.2f, bg.localScale.x, 3); // the wider side decides; once it covers, it stays
    }
}
