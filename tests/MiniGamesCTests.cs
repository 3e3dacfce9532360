/*
 * Exercises the mini-game components (touch dragging, tapping, path following, maze moving, 2D
 * physics callbacks, level menus and the level-one opening). Each test builds a scene from bare
 * GameObjects, drives it with mouse, touch and frame ticks through Host, and asserts on positions,
 * animator parameters, sorting orders and recorded events. Helpers map grid units to screen
 * pixels, press and release the mouse one frame at a time, and place objects. Each Messenger
 * listener added through Listen is queued in cleanup and removed in Dispose, so it cannot reach a
 * later test. Several tests pass objects to Lua globals and read results back through Lua.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;
using Spine;
using Spine.Unity;
using SWS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGamesCTests : GameTest
{
    /// <summary>
    /// Undo actions collected by Listen; each removes one Messenger handler, and all of them run in
    /// Dispose.
    /// </summary>
    readonly List<Action> cleanup = new List<Action>();
    /// <summary>
    /// Messenger traffic recorded by Listen in arrival order, as "key value" for typed keys and the
    /// bare key otherwise; tests compare it as an exact sequence.
    /// </summary>
    readonly List<string> heard = new List<string>();

    public override void Dispose()
    {
        // Handlers are removed before the base teardown runs.
        cleanup.ForEach(a => a());
        base.Dispose();
    }

    // Messenger's table outlives the test: listeners are removed in Dispose.
    void Listen<T>(string key)
    {
        // The handler is kept in a local so the very same delegate can later be passed to
        // RemoveListener; a second lambda written there would be a different delegate and would
        // not match.
        Action<T> h = v => heard.Add(key + " " + v);
        Messenger<T>.AddListener(key, h);
        cleanup.Add(() => Messenger<T>.RemoveListener(key, h));
    }

    void Listen(string key)
    {
        // Untyped keys record only the key name.
        Action h = () => heard.Add(key);
        Messenger.AddListener(key, h);
        cleanup.Add(() => Messenger.RemoveListener(key, h));
    }

    /// <summary>
    /// Converts grid units to screen pixels: the origin lands on pixel (960, 540) and each unit is
    /// 108 pixels, so Scr(2, -0.5) gives (1176, 486). Tests treat these grid units as the world
    /// positions of the objects they place.
    /// </summary>
    static Vector3 Scr(float x, float y)
    {
        return new Vector3(960 + 108 * x, 540 + 108 * y);
    }

    /// <summary>
    /// Sets the pointer and advances exactly one frame, so each call is one input sample; keeping
    /// down true across calls makes a drag.
    /// </summary>
    static void Mouse(float x, float y, bool down)
    {
        Host.SetMouse(Scr(x, y), down);
        Host.Frame();
    }

    /// <summary>
    /// Press and release on consecutive frames at the same point.
    /// </summary>
    static void Tap(float x, float y)
    {
        Mouse(x, y, true);
        Mouse(x, y, false);
    }

    /// <summary>
    /// Name used for drop and overlap targets; a null object, including a destroyed Unity object,
    /// reads as "none".
    /// </summary>
    static string Name(GameObject g)
    {
        return g == null ? "none" : g.name;
    }

    static int Order(GameObject g)
    {
        return g.GetComponent<SpriteRenderer>().sortingOrder;
    }

    /// <summary>
    /// Publishes a C# object as a Lua global so later Lua snippets can call its members.
    /// </summary>
    static void SetLua(string name, object value)
    {
        RunEnv.LuaEnv.Global.Set(name, value);
    }

    /// <summary>
    /// Places g in world space at z = 0 and returns it, so creation and placement fit in one
    /// expression.
    /// </summary>
    static GameObject At(GameObject g, float x, float y)
    {
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// Distance check instead of equality, because motion and physics leave small float error; the
    /// message shows both vectors.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tol = 0.001f)
    {
        Assert.True(Vector3.Distance(want, got) < tol, want + " != " + got);
    }

    static void Click(Button b)
    {
        // Calls the button's click handler directly with no pointer data, so no raycast or event
        // system is involved.
        b.OnPointerClick(null);
    }

    static Button Btn(string name, Transform parent)
    {
        // Creates a UI button with an Image, whose sprite and RectTransform size the window tests
        // read, and parents it under the given transform.
        var b = Go(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        b.transform.SetParent(parent);
        return b;
    }

    [Fact]
    public void J39_FingerDragTapAndSelect_FollowInput()
    {
        Cam(); // no camera given: the main one is used
        Go("Touch", typeof(LeanTouch));
        var ball = Go("Ball", typeof(BoxCollider2D), typeof(FingerDragObject), typeof(TapEvent));
        var drag = ball.GetComponent<FingerDragObject>();
        drag.targetLayer = 1;
        ball.GetComponent<TapEvent>().selectedOrder = 5;
        // Box at (3, 0) is the drop target for the ball; Card at (-3, 0) starts at sorting order 2
        // and has selected order 9.
        At(Go("Box", typeof(BoxCollider2D)), 3, 0);
        var card = At(Go("Card", typeof(SpriteRenderer), typeof(BoxCollider2D)), -3, 0);
        card.GetComponent<SpriteRenderer>().sortingOrder = 2;
        card.AddComponent<SelectableSpriteLayerOrder>().selectedOrder = 9;
        var tap = card.AddComponent<FingerTapObject>();
        var ev = new List<string>();
        drag.onDragStart.AddListener(g => ev.Add("start"));
        drag.onDragEnd.AddListener(g => ev.Add("end"));
        drag.onDrop.AddListener(g => ev.Add("drop " + Name(g)));
        tap.onTap.AddListener(g => ev.Add("tap " + g.name));

        // Seven held frames move the pointer from x 0 to 3 in 0.5 steps, then it is released over
        // Box; the expected events are one start, one end, and a drop that names Box.
        for (int i = 0; i <= 6; i++)
            Mouse(i * 0.5f, 0, true);
        Mouse(3, 0, false);
        Assert.Equal(new[] { "start", "end", "drop Box" }, ev);
        Near(new Vector3(3, 0, 0), ball.transform.position);
        // A tap selects: the sprite rises to its selected order, and back when another is tapped.
        Tap(3, 0);
        // The ball's TapEvent raises it to its selectedOrder of 5.
        Assert.Equal(5, Order(ball));
        ev.Clear();
        Tap(-3, 0);
        Assert.Equal(new[] { "tap Card" }, ev);
        // Selecting the card deselects the ball, whose order returns to 0.
        Assert.Equal(new[] { 9, 0 }, new[] { Order(card), Order(ball) });
        // A tap on empty space at (0, 3) deselects the card and restores its original order of 2.
        Tap(0, 3);
        Assert.Equal(2, Order(card));
    }

    /// <summary>
    /// Builds a three-waypoint path along the x axis at 0, end/2 and end, places the train off the
    /// path at (-5, -3), and hooks every event into ev. After the single frame the tests expect the
    /// train to sit on the first waypoint.
    /// </summary>
    PathTouchMove Train(List<string> ev, float end = 4)
    {
        Cam();
        Go("Touch", typeof(LeanTouch));
        var path = Go("Path", typeof(PathManager)).GetComponent<PathManager>();
        path.waypoints = new[] { 0f, end / 2, end }.Select(x => At(new GameObject("W" + x), x, 0).transform).ToArray();
        var t = At(Go("Train", typeof(BoxCollider2D), typeof(PathTouchMove)), -5, -3).GetComponent<PathTouchMove>();
        t.targetPath = path;
        t.onDragStart.AddListener(g => ev.Add("start"));
        t.onDragEnd.AddListener(g => ev.Add("end"));
        t.onDrop.AddListener(g => ev.Add("drop " + Name(g)));
        t.onReachFinalPos.AddListener(g => ev.Add("final"));
        Host.Frame();
        return t;
    }

    [Fact]
    public void J39_PathTouchMove_SnapsToPathUntilTheEnd()
    {
        var ev = new List<string>();
        var t = Train(ev);
        Assert.Equal(Vector3.zero, t.transform.position);
        // A raw touch at the origin, then a second finger on the same body, then all fingers
        // lifted; across these three frames the test expects one drag cycle and a drop on nothing.
        var touch = new Touch { position = Scr(0, 0) };
        Host.SetTouches(touch);
        Host.Frame();
        Host.SetTouches(touch, new Touch { fingerId = 1, position = Scr(0, 0) }); // a second finger on the body
        Host.Frame();
        Host.SetTouches();
        Host.Frame();
        Assert.Equal(new[] { "start", "end", "drop none" }, ev);
        ev.Clear();
        // The finger drifts up 0.05 a step; the body stays on the path.
        for (int i = 0; i <= 4; i++)
            Mouse(i * 0.5f, i * 0.05f, true);
        // After five samples the pointer is at (2, 0.2), yet the train is at the middle waypoint
        // (2, 0, 0), so the vertical drift was ignored.
        Near(new Vector3(2, 0, 0), t.transform.position);
        for (int i = 5; i <= 8; i++)
            Mouse(i * 0.5f, i * 0.05f, true);
        // Released at (4, 0.4): the train ends on the last waypoint, and the test expects "final"
        // after the drop.
        Mouse(4, 0.4f, false);
        Near(new Vector3(4, 0, 0), t.transform.position);
        Assert.Equal(new[] { "start", "end", "drop none", "final" }, ev);
    }

    [Fact]
    public void J39_PathTouchMove_LeavingThePathEndsTheDrag()
    {
        var ev = new List<string>();
        // Waypoints at 0, 4 and 8.
        var t = Train(ev, 8);
        Mouse(0, 0, true);
        // Pulling the pointer 0.7 above the path ends the drag in that frame; the train keeps x
        // 0.3, the pointer's projection onto the path.
        Mouse(0.3f, 0.7f, true);
        Assert.Equal(new[] { "start", "end", "drop none" }, ev);
        Near(new Vector3(0.3f, 0, 0), t.transform.position);
        // Once the drag has ended, further moves and the release are not followed: x stays at 0.3
        // and no new events appear.
        Mouse(2, 0.7f, true);
        Mouse(2, 0.7f, false);
        Assert.Equal(0.3f, t.transform.position.x, 4);
        Assert.Equal(3, ev.Count);
        // The waypoint is moved first and Setup is sent afterwards, so the path is read again with
        // the new joint.
        t.targetPath.waypoints[1].position = Vector3.right;
        t.SendMessage("Setup"); // a one-unit then a seven-unit segment
        // Ten samples from x 0 to 4.5 cross the joint at x 1, and the uneven segment lengths must
        // not throw the train off the pointer.
        for (int i = 0; i <= 9; i++)
            Mouse(i * 0.5f, 0, true);
        Near(new Vector3(4.5f, 0, 0), t.transform.position); // followed all along
    }

    [Fact]
    public void J39_PickableItem_WakesAfter4s_ThenDragsOntoItsSlot()
    {
        // Sound and Put messages land in heard so the order of the feedback can be checked.
        Listen<string>("PlaySound");
        Listen<string>("PlayLangSound");
        Listen("Put");
        var cam = Cam();
        Go("Touch", typeof(LeanTouch));
        var slot = At(new GameObject("Slot"), 2, 2).transform;
        var mark = Go("Mark", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        mark.transform.SetParent(slot);
        mark.enabled = false;
        var nut = Go("Nut", typeof(Animator), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(FingerDragObject), typeof(PickableItem_N1R));
        var item = nut.GetComponent<PickableItem_N1R>();
        // One-second hide and show times, with 3 as the listed state; the animator's State
        // parameter is expected to be 3 after 1.5 s.
        item.hideTime = item.showTime = 1;
        item.showStateList.Add(3);
        item.target = slot;
        var drag = nut.GetComponent<FingerDragObject>();
        drag.currentCamera = cam;
        // The drag component's events are wired to the item by hand here.
        drag.onDragStart.AddListener(item.OnDragStart);
        drag.onDragEnd.AddListener(item.OnDragStop);
        drag.onDrop.AddListener(item.OnDrop);
        var anim = nut.GetComponent<Animator>();

        Host.Run(1.5f);
        Assert.Equal(3, anim.GetInteger("State"));
        // A tap before the item wakes plays no click sound.
        Tap(0, 0);
        Assert.Empty(heard);

        // Total run time is now 4.1 s, past the 4 s wake delay named by the test.
        Host.Run(2.6f);
        // Pressing the woken item plays the click, sets Drag to 1, raises the mesh to sorting
        // order 60 and shows the slot's hidden marker.
        Mouse(0, 0, true);
        Assert.Equal(new[] { "PlaySound ui_click" }, heard);
        Assert.Equal(1, anim.GetInteger("Drag"));
        Assert.Equal(60, nut.GetComponent<MeshRenderer>().sortingOrder);
        Assert.True(mark.enabled);
        // Released at (1, 1), short of the slot at (2, 2); the marker hides again and Drag returns
        // to 0.
        Mouse(1, 1, true);
        Mouse(1, 1, false);
        Assert.Equal(0, anim.GetInteger("Drag"));
        Assert.False(mark.enabled);
        // Half a second later the counting voice and Put have been sent, and the item has been
        // re-parented onto the slot and sits at its position.
        Host.Run(0.5f);
        Assert.Equal(new[] { "PlaySound ui_click", "PlayLangSound count_1", "Put" }, heard);
        Assert.Same(slot, nut.transform.parent);
        Near(slot.position, nut.transform.position);
    }

    [Fact]
    public void J39_OverlapChecker_ReportsAllFilteredOrNone()
    {
        var oc = Go("A", typeof(BoxCollider2D), typeof(OverlapChecker)).GetComponent<OverlapChecker>();
        // All layers. A is at the origin and B and C sit half a unit either side, so both overlap
        // A's default 1 by 1 box.
        oc.layerMask = ~0;
        oc.targetNameFilter.Add(null);
        var b = At(Go("B", typeof(BoxCollider2D)), 0.5f, 0);
        var c = At(Go("C", typeof(BoxCollider2D)), -0.5f, 0);
        var hits = new List<string>();
        int sets = 0;
        oc.overlapTarget.AddListener(g => hits.Add(Name(g)));
        oc.overlapCollider.AddListener((self, all) => sets++);
        List<string> Check()
        {
            hits.Clear();
            oc.Check();
            return hits;
        }
        Host.Frame();
        // A null filter entry is dropped at Start, so every overlap is reported.
        Assert.Equal(new[] { "B", "C" }, Check().OrderBy(h => h));
        // Once a name is listed, only overlaps with that name are reported.
        oc.targetNameFilter.Add("C");
        Assert.Equal(new[] { "C" }, Check());
        // B is added as a collider filter and C is disabled, so B is the only match left.
        oc.targetFilter.Add(b.GetComponent<Collider2D>());
        c.SetActive(false);
        Assert.Equal(new[] { "B" }, Check());
        // With B moved to x 5 nothing overlaps, and the target event is raised once with null.
        At(b, 5, 0);
        Assert.Equal(new[] { "none" }, Check());
        // The test expects overlapCollider to have fired three times over the four checks.
        Assert.Equal(3, sets);
    }

    /// <summary>
    /// Creates a waypoint with a hidden marker child; the mover is expected to show the marker when
    /// it arrives.
    /// </summary>
    MazeWayPoint Point(string name, float x, float y)
    {
        var p = At(Go(name, typeof(MazeWayPoint)), x, y).GetComponent<MazeWayPoint>();
        Go(name + "Mark", typeof(SpriteRenderer)).transform.SetParent(p.transform);
        p.transform.GetChild(0).gameObject.SetActive(false);
        return p;
    }

    MazeMove Mover(MazeWayPoint start)
    {
        // The object stays inactive while its fields are set. Unity defers Awake and OnEnable of a
        // component added to an inactive object until activation, so MazeMove starts with curPoint
        // and speed already in place.
        RunEnv.SceneCamera = Cam();
        var g = new GameObject("Mouse");
        g.SetActive(false);
        var mm = g.AddComponent<MazeMove>();
        mm.curPoint = start;
        mm.speed = 6;
        g.SetActive(true);
        return mm;
    }

    // The engine sends OnMouseDrag each frame while the press that began on the object is held.
    static void Drag(MazeMove mm, float x, float y, int frames)
    {
        // Each iteration is one frame of held input, then one OnMouseDrag message.
        for (int i = 0; i < frames; i++)
        {
            Mouse(x, y, true);
            mm.SendMessage("OnMouseDrag");
        }
    }

    [Fact]
    public void J40_MazeMove_DragsBetweenWayPointsAndAutoMovesFromLua()
    {
        // A star: P0 at the origin links to P1 on the right and to P2 above, and each of them
        // links back only to P0.
        var p0 = Point("P0", 0, 0);
        var p1 = Point("P1", 2, 0);
        var p2 = Point("P2", 0, 2);
        p0.neighbours = new[] { p1, p2 };
        p1.neighbours = new[] { p0 };
        p2.neighbours = new[] { p0 };
        var mm = Mover(p0);

        // Thirty frames held at (2, 0) carry the mouse to P1 and light P1's marker.
        Drag(mm, 2, 0, 30);
        Assert.Same(p1, mm.curPoint);
        Near(new Vector3(2, 0, 0), mm.transform.position, 0.01f);
        Assert.True(p1.transform.GetChild(0).gameObject.activeSelf);
        // Dragging left back to P0 flips the sprite by setting localScale.x to -1.
        Drag(mm, -2, 0, 30);
        Assert.Same(p0, mm.curPoint);
        Assert.Equal(-1f, mm.transform.localScale.x);

        // AutoMove from Lua switches curPoint to the target at once, while the callback waits
        // until the walk ends and then receives the extra argument 'home'.
        SetLua("mini3_mm", mm);
        SetLua("mini3_p2", p2.transform);
        Lua("mini3_got = nil; mini3_mm:AutoMove(mini3_p2, function(t) mini3_got = t end, 'home')");
        Assert.Same(p2, mm.curPoint);
        Host.Frame();
        // A Lua nil comes back as C# null.
        Assert.Null(Lua("return mini3_got")[0]);
        Host.Run(1);
        Assert.Equal("home", Lua("return mini3_got")[0]);
        Assert.Equal(new Vector3(0, 2, 0), mm.transform.position);
    }

    [Fact]
    public void J40_MazeMove_RefusesMovesWithoutANeighbourOrWhenLocked()
    {
        var p0 = Point("P0", 0, 0);
        var p1 = Point("P1", 2, 0);
        var p2 = Point("P2", 0, 2);
        var p3 = Point("P3", 4, 0);
        // The neighbours include P3, farther out on the same side as P1, and a null entry that
        // GetPoint has to pass over.
        p0.neighbours = new[] { p3, p1, p2, null };
        // The nearest neighbour along the larger axis of the offset, or none.
        Assert.Same(p1, p0.GetPoint(3, 1));
        Assert.Same(p2, p0.GetPoint(0.5f, 1));
        // No neighbour lies to the left, so a leftward offset gives null.
        Assert.Null(p0.GetPoint(-1, 0));
        var mm = Mover(p0);
        // Neither this downward drag nor the small diagonal one after it, nor the locked drag, may
        // move the mouse; the position is checked only once, after all three.
        Drag(mm, 0, -2, 10);
        Drag(mm, 0.2f, 0.2f, 10);
        mm.SetMoveState(false);
        Drag(mm, 2, 0, 10);
        Assert.Equal(Vector3.zero, mm.transform.position);
        Assert.Same(p0, mm.curPoint);
        // Once unlocked, the same drag moves it more than 0.9 toward P1 within ten frames.
        mm.SetMoveState(true);
        Drag(mm, 2, 0, 10);
        Assert.True(mm.transform.position.x > 0.9f);
    }

    [Fact]
    public void J41_RigidBodyBhv_ForcesAndCollisionFromLua_ThenBursts()
    {
        // Force (0, 50) is set before Start and is used together with the push from Lua below.
        var ball = Go("Ball", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(ParticleSystem), typeof(RigidBodyBhv));
        ball.GetComponent<RigidBodyBhv>().Force = new Vector2(0, 50);
        var body = ball.GetComponent<Rigidbody2D>();
        // The body starts kinematic; ActiveForce is expected to switch it to Dynamic.
        body.bodyType = RigidbodyType2D.Kinematic;
        var rock = Go("Rock", typeof(BoxCollider2D));
        rock.tag = "Enemy";
        // One frame so the behaviour has started before Lua calls it.
        Host.Frame();
        SetLua("mini3_ball", ball.transform);
        SetLua("mini3_push", new Vector2(100, 0));
        // The Lua callback counts hits and records the name of the object it receives.
        Lua(@"mini3_hits = 0
            CS.LuaCall.AddForce(mini3_ball, mini3_push)
            CS.LuaCall.ActiveForce(mini3_ball)
            CS.LuaCall.RegCollisionEvent(mini3_ball, 'Enemy', function(t) mini3_hits = mini3_hits + 1; mini3_by = t.name end, true)");
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        // Velocity is read right after ActiveForce, with no frame in between.
        Assert.Equal(new Vector2(2, 1), body.velocity);

        // A Collision2D built by hand and sent as a message delivers the contact without running
        // physics.
        ball.SendMessage("OnCollisionEnter2D", new Collision2D { collider = rock.GetComponent<Collider2D>() });
        var r = Lua("return mini3_hits, mini3_by");
        Assert.Equal(1, Convert.ToInt32(r[0]));
        Assert.Equal("Rock", r[1]);
        // About two seconds after the hit the ball has disabled its collider and sprite and is
        // playing its particles; one second later it has been destroyed.
        Host.Run(2.05f);
        Assert.False(ball.GetComponent<Collider2D>().enabled);
        Assert.False(ball.GetComponent<SpriteRenderer>().enabled);
        Assert.True(ball.GetComponent<ParticleSystem>().isPlaying);
        Host.Run(1);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
        // reference would not see.
        Assert.True(ball == null);
    }

    [Fact]
    public void J41_Rules_CollisionAndTriggerCallbacks()
    {
        // No Rigidbody2D: collisions are ignored, triggers still call; once-only and repeating callbacks.
        var bhv = Go("Box", typeof(BoxCollider2D), typeof(RigidBodyBhv)).GetComponent<RigidBodyBhv>();
        // AutoTrigger is expected to make the collider a trigger once the behaviour has started;
        // this is checked after one frame.
        bhv.AutoTrigger = true;
        var coin = Go("Coin", typeof(BoxCollider2D));
        coin.tag = "Coin";
        var gem = Go("Gem", typeof(BoxCollider2D));
        gem.tag = "Gem";
        Host.Frame();
        Assert.True(bhv.GetComponent<Collider2D>().isTrigger);
        var calls = new List<string>();
        // Coin's callback is registered with false and keeps firing; Gem's with true fires only on
        // its first entry, as the expected coin, gem, coin shows.
        bhv.SetCollectionEvent("Coin", o => calls.Add("coin"), false);
        bhv.SetCollectionEvent("Gem", o => calls.Add("gem"), true);
        foreach (var g in new[] { coin, gem, coin, gem })
            bhv.SendMessage("OnTriggerEnter2D", g.GetComponent<Collider2D>());
        // The collision message adds nothing because the box has no Rigidbody2D.
        bhv.SendMessage("OnCollisionEnter2D", new Collision2D { collider = coin.GetComponent<Collider2D>() });
        Assert.Equal(new[] { "coin", "gem", "coin" }, calls);
        // Registering null for Coin removes its callback, so the next coin entry is silent.
        bhv.SetCollectionEvent("Coin", null);
        bhv.SendMessage("OnTriggerEnter2D", coin.GetComponent<Collider2D>());
        // Unlike the ball that burst, the box still has its collider enabled after 3.5 s.
        Host.Run(3.5f);
        Assert.Equal(3, calls.Count);
        Assert.True(bhv.GetComponent<Collider2D>().enabled);

        // A repeating UpdateTrigger area calls every frame; one registered while inactive is ignored.
        var trig = Go("Hand", typeof(BoxCollider2D), typeof(UpdateTrigger)).GetComponent<UpdateTrigger>();
        int n = 0;
        // Hand at the origin overlaps Coin at the origin; false registers a repeating area.
        trig.SetTriggerArea(coin.transform, () => n++, false);
        trig.SetActive(false);
        trig.SetTriggerArea(gem.transform, () => n += 100, false);
        // The test expects three calls in 0.05 s and none of the gem's +100, because that area was
        // registered while the trigger was inactive.
        Host.Run(0.05f);
        Assert.Equal(3, n);
    }

    [Fact]
    public void J41_Rigid2d_SpawnsMovesAndTriggersFromLua()
    {
        var mgr = Go("Mgr", typeof(Rigid2dMgr)).GetComponent<Rigid2dMgr>();
        // Three spawns within a 4 by 2 range; the test expects their local positions inside half
        // of it, with |x| <= 2 and |y| <= 1.
        mgr.Amout = 3;
        mgr.Range = new Vector2(4, 2);
        // Sample holds the inactive, kinematic leaf; Pool is where the test expects the three
        // spawned objects to appear.
        var sample = new GameObject("Sample").transform;
        sample.SetParent(mgr.transform);
        var leaf = Go("Leaf", typeof(Rigidbody2D), typeof(RigidBodyBhv));
        leaf.transform.SetParent(sample);
        leaf.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        leaf.SetActive(false);
        var pool = new GameObject("Pool").transform;
        pool.SetParent(mgr.transform);
        var obj = Go("Obj", typeof(Rigidbody2D), typeof(Rigid2dObj)).GetComponent<Rigid2dObj>();
        // Speed (1, 0, 0) with angle 90 and acceleration (0, -2). After 1 s the test expects x
        // near 1, rotation near 90, and y below -0.9, which agrees with a fall of ½·2·1² = 1 unit
        // under constant acceleration.
        obj.SetSpeed(new Vector3(1, 0, 0), 90);
        obj.SetAcc(new Vector2(0, -2));
        var hand = Go("Hand", typeof(BoxCollider2D), typeof(UpdateTrigger));
        var zone = At(Go("Zone", typeof(BoxCollider2D)), 3, 0);
        SetLua("mini3_trig", hand.GetComponent<UpdateTrigger>());
        SetLua("mini3_zone", zone.transform);
        // The area is registered with true and is expected to fire once, even though the overlap
        // later lasts 0.1 s.
        Lua("mini3_in = 0; mini3_trig:SetTriggerArea(mini3_zone, function() mini3_in = mini3_in + 1 end, true)");

        Host.Run(1);
        Assert.Equal(3, pool.childCount);
        foreach (Transform t in pool)
        {
            Assert.Equal(RigidbodyType2D.Dynamic, t.GetComponent<Rigidbody2D>().bodyType); // pushed on the frame it spawns
            Assert.True(t.gameObject.activeSelf && Mathf.Abs(t.localPosition.x) <= 2 && Mathf.Abs(t.localPosition.y) <= 1);
        }
        Assert.InRange(obj.transform.position.x, 0.97f, 1.01f);
        Assert.True(obj.transform.position.y < -0.9f);
        Assert.InRange(obj.GetComponent<Rigidbody2D>().rotation, 87f, 91f);
        Assert.Equal(0, Convert.ToInt32(Lua("return mini3_in")[0]));
        // Hand moved to x 2.5 now overlaps the zone at x 3, because their unit boxes share x 2.5
        // to 3; at the origin it did not.
        At(hand, 2.5f, 0);
        Host.Run(0.1f);
        Assert.Equal(1, Convert.ToInt32(Lua("return mini3_in")[0]));
    }

    /// <summary>
    /// Builds a level window with the given number of range buttons, each under its own holder and
    /// carrying two Text children, and always two level pages. Page i holds buttons named with the
    /// prefixes L, T and X and numbered i*10+1 to i*10+3, so page 1 holds L11, T12 and X13.
    /// </summary>
    LevelChooseWnd ChooseWnd(int ranges, out List<Transform> holders)
    {
        var w = Go("Wnd", typeof(LevelChooseWnd)).GetComponent<LevelChooseWnd>();
        w.MenuRect = Go("Menu", typeof(RectTransform)).GetComponent<RectTransform>();
        w.LevelsRoot = new GameObject("Levels");
        w.SingleLevelRoot = new GameObject("Single");
        w.MenuOut = Btn("Out", w.transform);
        w.MenuIn = Btn("In", w.transform);
        w.BackBtn = Btn("Back", w.transform);
        w.BtnBeClicked = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        holders = new List<Transform>();
        for (int i = 0; i < ranges; i++)
        {
            holders.Add(new GameObject("Holder" + i).transform);
            var b = Btn("Range" + i, holders[i]);
            Go("Name", typeof(Text)).transform.SetParent(b.transform);
            Go("Sub", typeof(Text)).transform.SetParent(b.transform);
            w.LevelRangeBtns.Add(b);
        }
        for (int i = 0; i < 2; i++)
        {
            var page = new GameObject("Page" + i);
            page.transform.SetParent(w.LevelsRoot.transform);
            Btn("L" + (i * 10 + 1), page.transform);
            Btn("T" + (i * 10 + 2), page.transform);
            Btn("X" + (i * 10 + 3), page.transform);
            w.Levels.Add(page);
        }
        // One frame so the window runs its start-up before the tests inspect it.
        Host.Frame();
        return w;
    }

    [Fact]
    public void J42_LevelChooseWnd_PagesMenuAndBack()
    {
        var w = ChooseWnd(2, out var holders);
        Assert.False(w.BackBtn.gameObject.activeSelf);
        Assert.True(w.Levels[0].activeSelf && !w.Levels[1].activeSelf);
        // Choosing range 1 swaps to page 1, scales its holder to 1.2, gives its button the clicked
        // sprite, and sets the first Text's font size to 55 on it and 48 on the other button.
        Click(w.LevelRangeBtns[1]);
        Assert.True(!w.Levels[0].activeSelf && w.Levels[1].activeSelf);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), holders[1].localScale);
        Assert.Equal(Vector3.one, holders[0].localScale);
        Assert.Same(w.BtnBeClicked, w.LevelRangeBtns[1].GetComponent<Image>().sprite);
        Assert.Equal(new[] { 48, 55 }, w.LevelRangeBtns.Select(b => b.GetComponentInChildren<Text>().fontSize));
        // Each page button logs its own line, chosen by its name prefix and carrying the number
        // from the name where the line has one.
        foreach (var b in w.Levels[1].GetComponentsInChildren<Button>())
            Click(b);
        Assert.True(Logged("进入关卡11") && Logged("进入测试关卡12") && Logged("预制体命名错误"));

        // Starting at x 318, the menu slides to 0 within 0.4 s after MenuOut is clicked, and the
        // In and Out buttons swap visibility.
        w.MenuRect.anchoredPosition = new Vector2(318, 0);
        Click(w.MenuOut);
        Host.Run(0.4f);
        Assert.Equal(0f, w.MenuRect.anchoredPosition.x, 3);
        Assert.True(!w.MenuOut.gameObject.activeSelf && w.MenuIn.gameObject.activeSelf);

        // BackBtn starts hidden, so it is shown by hand before the click; Back hides the level
        // page, keeps LevelsRoot on and SingleLevelRoot off.
        w.BackBtn.gameObject.SetActive(true);
        Click(w.BackBtn);
        Assert.False(w.Levels[1].activeSelf);
        Assert.True(w.LevelsRoot.activeSelf && !w.SingleLevelRoot.activeSelf);
    }

    [Fact]
    public void J42_LevelChooseWnd_RangeWithoutAPageKeepsTheCurrentOne()
    {
        // Three ranges but only two pages: the third range has no page to show, so a warning is
        // logged and page 0 stays active.
        var w = ChooseWnd(3, out _);
        Click(w.LevelRangeBtns[2]);
        Assert.True(Logged("Levels Count Is Not Enough"));
        Assert.True(w.Levels[0].activeSelf);
    }

    [Fact]
    public void J42_LevelChooseWndNew_ChoosesLevelAndStep()
    {
        // The saved level 2 picks the starting highlight: the effect starts on the third level
        // button, at x 2.
        PlayerPrefs.SetInt("CurrentLevel", 2);
        var w = Go("New", typeof(LevelChooseWndNew)).GetComponent<LevelChooseWndNew>();
        w.SubMenu = new GameObject("Sub").transform;
        for (int i = 0; i < 3; i++)
            At(Btn("Level" + i, w.transform).gameObject, i, 0);
        w.levelBtns.AddRange(w.GetComponentsInChildren<Button>());
        w.stepBtns.Add(Btn("Step0", w.SubMenu));
        w.stepBtns.Add(Btn("Step1", w.SubMenu));
        var bg = Go("Bg", typeof(BoxCollider2D));
        w.Bgs.Add(bg.GetComponent<BoxCollider2D>());
        w.currentEft = new GameObject("Eft");
        LevelInfo info = null;
        // The EvtChooseLevel payload is captured so its level and step can be checked.
        DDOLSingleton<EventMgr>.Instance.Reg("EvtChooseLevel", p => info = (LevelInfo)p.data, this);
        Host.Frame();
        Assert.False(w.SubMenu.gameObject.activeSelf);
        Near(new Vector3(2, 0, 0), w.currentEft.transform.position);

        // A step click before any level has been chosen sends nothing.
        Click(w.stepBtns[1]);
        Assert.Null(info);
        // Choosing level 1 shows the step submenu, re-parented under that button at (1, 0).
        Click(w.levelBtns[1]);
        Assert.True(w.SubMenu.gameObject.activeSelf);
        Assert.Same(w.levelBtns[1].transform, w.SubMenu.parent);
        Near(new Vector3(1, 0, 0), w.SubMenu.position);
        // Step 1 sends level 1 with step 1 and overwrites the saved CurrentLevel with 1.
        Click(w.stepBtns[1]);
        Assert.Equal(1, info.level);
        Assert.Equal(1, info.step);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        // A mouse press on a background collider closes the submenu.
        bg.SendMessage("OnMouseDown");
        Assert.False(w.SubMenu.gameObject.activeSelf);

        SetLua("mini3_wnd", w);
        // Index 5 is past the three buttons; the test expects the chunk to complete and index 0 to
        // be hidden.
        Lua("mini3_wnd:SetLevelBtnActive(0, false); mini3_wnd:SetLevelBtnActive(5, false)");
        Assert.False(w.levelBtns[0].gameObject.activeSelf);
    }

    [Fact]
    public void J42_LevelPageAndSecondLevelWnd_FitTheScreen()
    {
        // At a 1280 by 720 screen the test expects grid cells of 639 by 540, a left button of 960
        // by 1080 and a lower-right button of 960 by 540.
        Host.SetScreen(1280, 720);
        var grid = Go("Page", typeof(GridLayoutGroup), typeof(LevelPage)).GetComponent<GridLayoutGroup>();
        var wnd = Go("Second", typeof(SecondLevelWnd)).GetComponent<SecondLevelWnd>();
        wnd.BtnLeft = Btn("Left", wnd.transform);
        wnd.BtnRightUp = Btn("Up", wnd.transform);
        wnd.BtnRightDown = Btn("Down", wnd.transform);
        Host.Frame();
        Assert.Equal(new Vector2(639, 540), grid.cellSize);
        Assert.Equal(new Vector2(960, 1080), ((RectTransform)wnd.BtnLeft.transform).sizeDelta);
        Assert.Equal(new Vector2(960, 540), ((RectTransform)wnd.BtnRightDown.transform).sizeDelta);
    }

    [Fact]
    public void J42_LevelOneOpen_MonkeyClimbsThenHandsOverToTheLevel()
    {
        Listen<string>("PlayLangSound");
        Listen<string>("CutScene");
        Listen<int>("SetPlayableAsset");
        // Six named Spine animations of 0.5 s each, for the opening to find by name.
        var data = new SkeletonData();
        foreach (var n in new[] { "climb1", "climb2", "hang-up", "swayed1", "swayed2", "stand" })
            data.Animations.Add(new Spine.Animation(n, 0.5f));
        var asset = SkeletonDataAsset.CreateRuntimeInstance(data);
        SkeletonAnimation Skel(string name, float y)
        {
            var s = At(Go(name, typeof(SkeletonAnimation)), 0, y).GetComponent<SkeletonAnimation>();
            s.skeletonDataAsset = asset;
            return s;
        }
        var open = Go("Open", typeof(LevelOneOpen)).GetComponent<LevelOneOpen>();
        var monkey = Skel("Monkey", 0);
        open.climMonkey = monkey;
        // The hand sits 0.5 above the monkey, so hanging by it leaves the monkey 0.5 below a
        // rattan. Rattan 0 at y 2 gives the monkey y 1.5, and rattan 1, later at (5, 5), gives (5,
        // 4.5).
        open.handL = At(new GameObject("HandL"), 0, 0.5f).transform;
        open.handL.SetParent(monkey.transform);
        open.rattan = new List<SkeletonAnimation> { Skel("R0", 2), Skel("R1", 4) };
        open.rattnPos = open.rattan.Select(r => r.transform).ToList();
        open.opCameraTarget = At(new GameObject("CamTarget"), 5, 5).transform;
        open.opCam = Cam();

        // 0.4 s, then a 0.6 s jump that puts the hand on the first rattan, which sways.
        Host.Run(1.3f);
        Assert.Same(open.rattnPos[0], monkey.transform.parent);
        Near(new Vector3(0, 1.5f, 0), monkey.transform.position);
        Assert.Equal("swayed1", open.rattan[0].AnimationState.Tracks.Items[0].Animation.Name);
        // By 4.2 s the monkey hangs from the second rattan, which has moved to (5, 5), and the
        // monkey has been re-parented to the opening object.
        Host.Run(2.9f);
        Assert.Equal("hang-up", monkey.AnimationState.Tracks.Items[0].Animation.Name);
        Near(new Vector3(5, 4.5f, 0), monkey.transform.position);
        Near(new Vector3(5, 5, 0), open.rattan[1].transform.position);
        Assert.Same(open.transform, monkey.transform.parent);
        // After five more seconds the voice line, cut scene 0 and playable asset 0 have been sent
        // in that order. The camera sits over the target with orthographic size 2.6, and the
        // opening has deactivated itself.
        Host.Run(5);
        Assert.Equal(new[] { "PlayLangSound 1_R_O_01", "CutScene 0", "SetPlayableAsset 0" }, heard);
        Near(new Vector3(5, 5, -10), open.opCam.transform.position);
        Assert.Equal(2.6f, open.opCam.orthographicSize, 3);
        Assert.False(open.gameObject.activeSelf);
    }

    [Fact]
    public void J42_LevelOneRec_PlaysAndRunsTheSupSequence()
    {
        Listen("Play");
        var rec = Go("Rec", typeof(LevelOneRec)).GetComponent<LevelOneRec>();
        // The opening scene starts inactive; the single frame below is expected to send "Play"
        // once.
        rec.sceneOpen = new GameObject("Opening");
        rec.sceneOpen.SetActive(false);
        rec.animW = Go("W", typeof(Animator)).GetComponent<Animator>();
        rec.animMonkey = Go("Monkey", typeof(Animator)).GetComponent<Animator>();
        // The monster starts hidden at x 1.
        rec.animMonster = At(Go("Monster", typeof(Animator)), 1, 0).GetComponent<Animator>();
        rec.animMonster.gameObject.SetActive(false);
        var icon = Go("Icon", typeof(MeshRenderer), typeof(BoxCollider2D));
        // sicon is only created here under that name and is never handed to rec; Continue is
        // expected to deactivate it.
        var sicon = new GameObject("sicon");
        Host.Frame();
        Assert.Equal(new[] { "Play" }, heard);

        // OnSup hides the icon fully (object, renderer and collider) and sets Up on W. By 0.7 s
        // the monkey's Sup is set, by 2.7 s the monster shows with Sup, and by 6.4 s it has moved
        // 6 units to x 7 and hidden again.
        rec.OnSup(icon);
        Assert.False(icon.activeSelf || icon.GetComponent<MeshRenderer>().enabled || icon.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, rec.animW.GetInteger("Up"));
        Host.Run(0.7f);
        Assert.True(rec.animMonkey.GetBool("Sup"));
        Host.Run(2);
        Assert.True(rec.animMonster.gameObject.activeSelf);
        Assert.True(rec.animMonster.GetBool("Sup"));
        Near(new Vector3(1, 0, 0), rec.animMonster.transform.position);
        Host.Run(3.7f);
        Assert.False(rec.animMonster.gameObject.activeSelf);
        Near(new Vector3(7, 0, 0), rec.animMonster.transform.position);
        rec.Continue();
        Assert.False(sicon.activeSelf);
    }

    [Fact]
    public void J43_MenuPanels_SwapOnMouseUp()
    {
        var main = new GameObject("Main");
        var settingUi = new GameObject("SettingUi");
        var exitUi = new GameObject("ExitUi");
        settingUi.SetActive(false);
        exitUi.SetActive(false);
        var set = Go("SetBtn", typeof(BoxCollider2D), typeof(Setting)).GetComponent<Setting>();
        var close = Go("CloseBtn", typeof(BoxCollider2D), typeof(Closing)).GetComponent<Closing>();
        var exit = Go("ExitBtn", typeof(BoxCollider2D), typeof(Exiting)).GetComponent<Exiting>();
        // All three buttons share one main panel; Setting and Closing also share the settings
        // panel.
        set.MainUi = close.MainUi = exit.MainUi = main;
        set.SettingUi = close.SettingUi = settingUi;
        exit.ExitingUi = exitUi;
        Host.Frame();
        // OnMouseUp is sent as a message. Setting swaps the main panel for settings, Closing swaps
        // back, and Exiting shows the exit panel and asks the host to quit.
        set.SendMessage("OnMouseUp");
        Assert.True(!main.activeSelf && settingUi.activeSelf);
        close.SendMessage("OnMouseUp");
        Assert.True(main.activeSelf && !settingUi.activeSelf);
        Assert.False(Host.QuitRequested);
        exit.SendMessage("OnMouseUp");
        Assert.True(!main.activeSelf && exitUi.activeSelf && Host.QuitRequested);
    }
}
