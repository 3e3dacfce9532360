/*
 * Tests the slingshot, fly shooter, snake, fishing and shower mini-games by building bare scenes
 * and stepping Host frames. The collision, trigger and mouse messages that physics or input would
 * send are sent by hand, and positions, events, Lua globals and destroyed objects are then
 * checked. The constructor defines a Lua helper m2 that finds a GameObject by name and returns its
 * transform, which facts use to hand scene objects to LuaCall. Dispose restores the statics these
 * games share (FinishUi.isFinish, CameraControl.SceneScale and RunEnv.SceneCamera) before the base
 * cleanup, so one fact's state does not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Slingshot, fly shooter, snake, fishing and shower mini-games (J34-J38).</summary>
public class MiniGamesBTests : GameTest
{
    public MiniGamesBTests()
    {
        // GameObject.Find only finds active objects, so m2 only works on names that are active
        // when it is called.
        Lua("m2 = function(name) return CS.UnityEngine.GameObject.Find(name).transform end");
    }

    public override void Dispose()
    {
        // These are the values the other facts start from. The slingshot test turns SceneScale off
        // and sets isFinish, and the map test sets SceneCamera.
        FinishUi.isFinish = false;
        CameraControl.SceneScale = true;
        RunEnv.SceneCamera = null;
        base.Dispose();
    }

    static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);

    /// <summary>
    /// Same mapping as the other test file: world origin at the screen centre, 108 pixels a unit.
    /// For example Scr(-2,1) = (744,648).
    /// </summary>
    static Vector3 Scr(float x, float y) => V(960 + x * 108, 540 + y * 108);

    /// <summary>
    /// Sets the local position and returns g, so creation and placement can be chained.
    /// </summary>
    static GameObject At(GameObject g, float x, float y, float z = 0)
    {
        g.transform.localPosition = V(x, y, z);
        return g;
    }

    /// <summary>
    /// Parented with worldPositionStays false, so any later At call places the child relative to
    /// its parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        var g = Go(name, types);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    /// <summary>
    /// The default tolerance is 0.01 world units. Callers pass a larger one for eased or timed
    /// movement and a smaller one for exact steps.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float eps = 0.01f)
    {
        Assert.True((want - got).magnitude < eps, $"expected {want}, got {got}");
    }

    /// <summary>
    /// Reads a Lua global as a double, for counters that callbacks increment.
    /// </summary>
    static double LuaNum(string global) => Convert.ToDouble(Lua("return " + global)[0]);

    // A bird on its spring to a catapult at the origin, with bands and smoke prefabs, as in the level scenes.
    static Bird1 Bird(Camera cam)
    {
        // The bird starts kinematic on a SpringJoint2D tied to the catapult body at the origin.
        // The Bird1 tag is also what the level controllers count as birds left.
        var go = Go("bird", typeof(Rigidbody2D), typeof(SpringJoint2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(ParticleSystem), typeof(Animator));
        go.tag = "Bird1";
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        go.GetComponent<SpringJoint2D>().connectedBody = Go("catapult", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
        var b = go.AddComponent<Bird1>();
        b.MainCamera = cam;
        // The left band is anchored at (-0.3,0.5) and the right at (0.3,0.5), which the stretch
        // test uses for its band-end and width formulas.
        b.catapultLineLeft = At(Go("bandL", typeof(LineRenderer)), -0.3f, 0.5f).GetComponent<LineRenderer>();
        b.catapultLineRight = At(Go("bandR", typeof(LineRenderer)), 0.3f, 0.5f).GetComponent<LineRenderer>();
        (b.smoke1, b.smoke2) = (Host.NewAsset("puffA"), Host.NewAsset("puffB"));
        b.smoke1.AddComponent<Smoke1>();
        b.smoke2.AddComponent<Smoke1>();
        return b;
    }

    // FinishUi's panel, Star1..3 and Star_base1..3, all hidden.
    static GameObject[] Stars(Camera cam)
    {
        var ui = Go("finish").AddComponent<FinishUi>();
        // Seven hidden objects: index 0 is the panel, 1..3 the stars and 4..6 the star bases.
        var g = Enumerable.Range(0, 7).Select(i => Go("star" + i)).ToArray();
        foreach (var x in g) x.SetActive(false);
        (ui.MainCamera, ui.Panel, ui.Star1, ui.Star2, ui.Star3) = (cam, g[0], g[1], g[2], g[3]);
        (ui.Star_base1, ui.Star_base2, ui.Star_base3) = (g[4], g[5], g[6]);
        return g;
    }

    [Fact]
    public void J34_Slingshot_AimLaunchHitAndFinish()
    {
        var cam = Cam();
        var b = Bird(cam);
        var bird = b.gameObject;
        var rb = bird.GetComponent<Rigidbody2D>();
        // A second Bird1-tagged object stands for a bird still waiting, so one bird is left when
        // the level is scored.
        Go("nextBird").tag = "Bird1";
        var pig = Go("pig", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(ParticleSystem));
        pig.tag = "Pig1";
        // 16 is the squared speed at which the pig breaks. The later hit at relative speed 5 gives
        // 25, enough to destroy it.
        pig.AddComponent<Pig1>().damageImpactSpeedSqr4 = 16;
        Go("level", typeof(AngryBirds02Control));
        var stars = Stars(cam);
        Host.Frame();

        bird.SendMessage("OnMouseUp");  // not ready yet: only the jump animation
        Assert.True(bird.GetComponent<Animator>().GetBool("isJump"));
        bird.SendMessage("initBird");  // the jump clip's event
        Host.SetMouse(Scr(-2, 1), true);
        bird.SendMessage("OnMouseDown");
        Host.Frame();
        Near(V(-2, 1), bird.transform.position);
        // While aiming, SceneScale is off, so camera panning is held back.
        Assert.False(CameraControl.SceneScale);

        Host.SetMouse(Scr(-2, 1), false);
        bird.SendMessage("OnMouseUp");
        // The velocity is set by hand in place of the spring's pull.
        rb.velocity = new Vector2(12, 3);
        Host.Frame();
        Assert.True(!rb.isKinematic && CameraControl.SceneScale);
        // On release the left band's end snaps to the right band's position, drawing the band as a
        // straight line.
        Near(b.catapultLineRight.transform.position, b.catapultLineLeft.GetPosition(1));  // band drawn straight
        Near(V(-2, 1, -10), cam.transform.position);
        // A lower speed than the frame before is taken as the spring letting go. The joint is
        // removed and the velocity is expected back at (12,3).
        rb.velocity = new Vector2(11, 2);  // slowing down: the spring lets go
        Host.Frame();
        Assert.Null(bird.GetComponent<SpringJoint2D>());
        Assert.Equal(new Vector2(12, 3), rb.velocity);
        // Moving the bird moves the camera with it, keeping z -10.
        bird.transform.position = V(6, 2);
        Host.Run(0.3f);
        Near(V(6, 2, -10), cam.transform.position);
        Assert.Equal("ABA", string.Concat(Object.FindObjectsOfType<Smoke1>().Select(s => s.name[4])));  // puffs alternate

        pig.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(5, 0) });
        bird.SendMessage("OnCollisionEnter2D", new Collision2D { collider = pig.GetComponent<Collider2D>() });
        bird.transform.position = V(9, 0);
        // Within 1.1 s the broken pig is destroyed. The camera stops at x 6 after the bird's hit.
        Host.Run(1.1f);
        Assert.True(pig == null);
        Assert.Equal(6f, cam.transform.position.x);  // no longer followed
        Assert.Equal(3, Object.FindObjectsOfType<Smoke1>().Length);  // no more puffs
        Host.Run(4.5f);
        Assert.True(bird == null && !FinishUi.isFinish);  // burst 5 s after the hit
        Host.Run(1.6f);  // 6 s after the last pig went
        // Score 3 with one waiting bird left, the panel and all three stars shown, and the camera
        // parked at (0,4.5) with size 3.15.
        Assert.Equal(3, FinishUi.MyScore);
        Assert.True(stars.Take(4).All(s => s.activeSelf));
        Near(V(0, 4.5f, -10), cam.transform.position);
        Assert.Equal(3.15f, cam.orthographicSize);
    }

    [Fact]
    public void J34_Bird_StretchClampAndGroundLimits()
    {
        var b = Bird(Cam());
        Host.SetMouse(Scr(-3, 1), true);
        b.SendMessage("OnMouseDown");
        Host.Frame();
        // Before initBird the press is ignored and the bird stays on the catapult at the origin.
        Near(Vector3.zero, b.transform.position);  // not ready: the mouse is ignored
        b.SendMessage("initBird");
        b.SendMessage("OnMouseDown");
        // mouse -> bird: within 4 of the catapult; near the post y below -1 gives -0.5, elsewhere y >= -2.57
        var cases = new[] { (-6f, 0f, -4f, 0f), (3f, 3f, 2.828f, 2.828f), (2f, -3f, 2f, -2.57f), (0f, -2f, 0f, -0.5f), (0f, -6f, 0f, -0.5f), (-1f, -3.5f, -1f, -2.57f) };
        foreach (var (mx, my, x, y) in cases)
        {
            Host.SetMouse(Scr(mx, my), true);
            Host.Frame();
            Near(V(x, y), b.transform.position);
            // The expected band end runs from the left anchor through the bird and 0.5 beyond it.
            var pull = V(x, y) - V(-0.3f, 0.5f);  // bands reach one radius past the bird, thinner as it pulls
            Near(V(-0.3f, 0.5f) + pull.normalized * (pull.magnitude + 0.5f), b.catapultLineLeft.GetPosition(1));
            // Width is 0.5 minus a tenth of the distance to the right anchor, clamped to
            // 0.15..0.3. At (-4,0) the distance is about 4.33, giving 0.067, so the width is
            // clamped to 0.15.
            Assert.Equal(Mathf.Clamp(0.5f - Vector3.Distance(V(x, y), V(0.3f, 0.5f)) / 10, 0.15f, 0.3f), b.catapultLineLeft.startWidth, 3);
        }
    }

    static int Score(Type level, int pigs, int birds)
    {
        // Each call rebuilds the scene from nothing and clears isFinish. Empty tagged objects
        // stand for the pigs and birds left.
        Host.Reset();
        FinishUi.isFinish = false;
        for (int i = 0; i < pigs + birds; i++) Go("x").tag = i < pigs ? "Pig1" : "Bird1";
        Go("level", level);
        // Not finished at 5.9 s but checked at 6.1 s, which pins the finish at 6 s. If isFinish is
        // still false, -1 is returned.
        Host.Run(5.9f);
        Assert.False(FinishUi.isFinish);
        Host.Run(0.2f);
        return FinishUi.isFinish ? FinishUi.MyScore : -1;
    }

    [Fact]
    public void J34_LevelControllers_ScoreRules()
    {
        // (level, pigs left, birds left) -> stars, 6 s after one side ran out; -1: never ends
        Assert.Equal(0, Score(typeof(AngryBirds01Control), 1, 0));
        Assert.Equal(3, Score(typeof(AngryBirds01Control), 0, 2));
        Assert.Equal(0, Score(typeof(AngryBirds02Control), 2, 0));
        Assert.Equal(2, Score(typeof(AngryBirds02Control), 0, 2));
        Assert.Equal(2, Score(typeof(AngryBirds03Control), 0, 1));
        Assert.Equal(3, Score(typeof(AngryBirds03Control), 0, 2));
        Assert.Equal(1, Score(typeof(AngryBirds03Control), 0, 0));
        Assert.Equal(-1, Score(typeof(AngryBirds03Control), 1, 1));
        var stars = Stars(Cam());
        (FinishUi.MyScore, FinishUi.isFinish) = (2, true);
        Host.Frame();  // panel, two stars and the third base
        // With score 2: the panel, Star1 and Star2 are shown, Star3 stays hidden, and Star_base3
        // is shown in its place.
        Assert.Equal(new[] { true, true, true, false, false, false, true }, stars.Select(s => s.activeSelf));
    }

    [Fact]
    public void J34_Blocks_CrackStages()
    {
        // All three block types share field names, so reflection sets their thresholds and sprites
        // in one loop.
        foreach (var type in new[] { typeof(Pig1), typeof(Wood1), typeof(Wood2) })
        {
            var go = Go(type.Name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(ParticleSystem));
            var c = go.AddComponent(type);
            var sp = new[] { new Sprite(), new Sprite(), new Sprite() };
            // Thresholds 1, 4, 9 and 16 are compared with the squared relative speed.
            for (int i = 1; i <= 4; i++) type.GetField("damageImpactSpeedSqr" + i).SetValue(c, (float)(i * i));
            for (int i = 1; i <= 3; i++) type.GetField("sprite" + i).SetValue(c, sp[i - 1]);
            Host.Frame();
            var sr = go.GetComponent<SpriteRenderer>();
            // relative speed -> sprite (squared speed against 1, 4, 9, 16; exactly 2 changes nothing)
            foreach (var (speed, want) in new (float, Sprite)[] { (0.9f, null), (1.5f, sp[0]), (2.5f, sp[1]), (3.5f, sp[2]), (2f, sp[2]), (2.5f, sp[2]) })
            {
                go.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(0, speed) });
                Assert.Same(want, sr.sprite);
            }
            // Speed 5 squared is 25, past the fourth threshold of 16, which counts as broken.
            go.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(5, 0) });
            Assert.False(sr.enabled || go.GetComponent<Collider2D>().enabled);  // broken, gone 1 s later
        }
    }

    [Fact]
    public void J34_CameraControl_DragPansClampedAndLongPressZooms()
    {
        var cam = Cam();
        cam.gameObject.AddComponent<CameraControl>();
        Go("gestures", typeof(FingerGestures));
        // Vector3.zero works as a release marker, so the screen point (0,0) itself is never
        // pressed by this helper.
        void Drag(params Vector3[] points)
        {
            foreach (var pt in points) { Host.SetMouse(pt, pt != Vector3.zero); Host.Frame(); }  // zero: lifted
        }
        // A leftward finger drag moves the camera right. This one is expected to leave it at
        // (2,0).
        Drag(Scr(0, 0), Scr(-1, 0), Scr(-2, 0), Scr(-3, 0), V(0, 0));  // the world under the finger stays put
        Near(V(2, 0, -10), cam.transform.position);
        // A drag far left and up pushes the camera past both limits, and it is clamped at x 40 and
        // y -6.
        Drag(Scr(0, 0), Scr(-1, 0), Scr(-300, 50), V(0, 0));
        Near(V(40, -6, -10), cam.transform.position);  // x within -10..40, y within -6..6
        // With SceneScale off, the next drag moves nothing.
        CameraControl.SceneScale = false;  // a bird is being aimed
        Drag(Scr(0, 0), Scr(1, 0), Scr(5, 3), V(0, 0));
        Near(V(40, -6, -10), cam.transform.position);

        cam.orthographicSize = 8;
        Host.SetMouse(Scr(0, 0), true);
        // The press is held for 1.3 s with no movement, which counts as a long press.
        Host.Run(1.3f);
        float size = cam.orthographicSize;
        Assert.InRange(size, 6.5f, 7.9f);  // -0.1 every 0.03 s after a 1 s press
        Host.SetMouse(Scr(0, 0), false);
        Host.Run(0.5f);
        // After release the size stays where the press left it.
        Assert.Equal(size, cam.orthographicSize);
    }

    [Fact]
    public void J35_FlyShooter_PlayerEnemyShotsAndHealth()
    {
        Cam();
        var player = Go("player", typeof(Rigidbody2D), typeof(FlyHealth), typeof(FlyPlayer));
        var ph = player.GetComponent<FlyHealth>();
        (ph.hp, ph.isEnemy) = (3, false);
        var rb = player.GetComponent<Rigidbody2D>();
        var ys = new List<float>();
        for (int i = 0; i < 7; i++)
        {
            // Held for the first two frames only, with frames of 0.02 s.
            Host.SetMouse(Vector3.zero, i < 2);
            Host.Frame(0.02f);
            ys.Add(rb.velocity.y);
        }
        // The first held frame still reads 0, so the 8 upward speed shows one frame later. After
        // release it falls by 2 each frame down to 0.
        Assert.Equal(new[] { 0f, 8f, 8f, 6f, 4f, 2f, 0f }, ys);  // held: 8 up; released: 2 less a frame
        player.transform.position = V(50, -50);
        Host.Frame(0.02f);
        // A half-height of 5 on a 16:9 view gives a half-width of 8.89, and the player is clamped
        // to those edges.
        Near(V(5 * 16 / 9f, -5), player.transform.position);  // kept in view

        var shot = Host.NewAsset("shot");
        shot.AddComponent<BoxCollider2D>();
        shot.AddComponent<FlyShot>();
        shot.AddComponent<FlyMove>();
        // The enemy at x 6 shoots through a child gun whose shot prefab is the asset above.
        var enemy = At(Go("Poulpi", typeof(BoxCollider2D), typeof(FlyHealth)), 6, 0);
        enemy.GetComponent<FlyHealth>().hp = 2;
        Child(enemy, "gun", typeof(FlyWeapon)).GetComponent<FlyWeapon>().shotPrefab = shot.transform;
        enemy.AddComponent<FlyEnemy>();
        Host.Run(0.3f);
        var shots = Object.FindObjectsOfType<FlyShot>();
        // A shot at start and another at 0.25 s give two within 0.3 s.
        Assert.Equal(2, shots.Length);  // one every 0.25 s
        var at = shots[0].transform.position;
        Host.Frame();
        Near(at - V(0.25f, 0), shots[0].transform.position, 0.001f);  // 15 a second to the left

        player.SendMessage("OnTriggerEnter2D", shots[0].GetComponent<Collider2D>());
        // Its own shot does not hurt the enemy, and that shot is not destroyed.
        enemy.SendMessage("OnTriggerEnter2D", shots[1].GetComponent<Collider2D>());  // own side: no harm
        Host.Frame();
        Assert.True(ph.hp == 2 && shots[0] == null && shots[1] != null && enemy.GetComponent<FlyHealth>().hp == 2);
        // Touching the enemy destroys it and costs the player one more hp.
        player.SendMessage("OnCollisionEnter2D", new Collision2D { collider = enemy.GetComponent<Collider2D>() });
        Host.Frame();
        Assert.True(enemy == null && ph.hp == 1);
        Host.Run(10.2f);
        Assert.Empty(Object.FindObjectsOfType<FlyShot>());  // shots expire after 10 s
    }

    [Fact]
    public void J35_Scrolling_LuaRollSpeedAndRollMove()
    {
        Cam();
        var bg = Go("bg", typeof(FlyScrolling)).transform;
        // With nothing set, the background drifts 1 unit a second along x.
        Host.Run(1);
        Assert.Equal(1f, bg.position.x, 2);
        // Target speed (3,0) eased over 1 s. The position is roughly 1 plus the average of 1 and
        // 3.
        Lua("CS.LuaCall.SetRollSpeed(m2('bg'), CS.UnityEngine.Vector2(3, 0), 1)");
        Host.Run(1);
        Assert.Equal(3f, bg.GetComponent<FlyScrolling>().speed.x, 3);
        Assert.InRange(bg.position.x, 2.95f, 3.1f);  // eased from 1 to 3 over the second
        // A duration of 0 switches to (0,-1) at once, so x freezes and y falls by 1 in a second.
        Lua("CS.LuaCall.SetRollSpeed(m2('bg'), CS.UnityEngine.Vector2(0, -1), 0)");
        float x = bg.position.x;
        Host.Run(1);
        Near(V(x, -1), bg.position);

        var ship = Go("ship", typeof(RollMoveCtrol)).transform;
        // The touch at Scr(0,3) is world (0,3).
        Host.SetMouse(Scr(0, 3), true);
        Host.Run(0.5f);
        Near(V(0, 1), ship.position, 0.05f);  // 2 a second toward the touch
        Host.SetMouse(Scr(0, 3), false);
        Host.Run(1.5f);
        float y = ship.position.y;
        // After release the ship keeps going toward the touch and stops short of it, between 2.75
        // and 2.9.
        Assert.InRange(y, 2.75f, 2.9f);  // target dropped within 0.2
        Host.Run(0.5f);
        Assert.Equal(y, ship.position.y);
        ship.position = V(20, -20);
        Host.Frame();
        // Bottom clamp at -7 is 2 below the view's -5 edge; x is clamped at the 8.89 half-width.
        Near(V(5 * 16 / 9f, -7), ship.position);  // 2 past the view's bottom edge
    }

    // A snake as its scene holds it: child 0 the head with its icon, segments from a pooled body prefab.
    static Snake NewSnake()
    {
        // Segments are cloned from this body asset, each carrying an icon child like the head.
        var body = Host.NewAsset("body");
        Child(body, "icon", typeof(SpriteRenderer));
        var root = Go("snake");
        Child(Child(root, "head", typeof(CircleCollider2D)), "icon", typeof(SpriteRenderer));
        var s = root.AddComponent<Snake>();
        s.bodySource = body.transform;
        // One frame lets Snake build its body under the root next to the head.
        Host.Frame();
        return s;
    }

    [Fact]
    public void J36_Snake_SteerEatAndGrow()
    {
        var s = NewSnake();
        var head = s.head;
        var ev = DDOLSingleton<EventMgr>.Instance;
        // The head plus five segments. The last sits at (0,4), five 0.8 gaps above the head.
        Assert.Equal(6, s.transform.childCount);
        Near(V(0, 4), s.transform.GetChild(5).position);
        var follower = Go("follower").AddComponent<MoveTarget>().transform;
        Go("stick", typeof(MoveCtrl));
        // The joystick input sits at the right edge of the screen, straight right of centre.
        Host.SetMouse(V(1920, 540), true);  // right of the screen's centre
        Host.Frame();
        Near(Vector3.zero, head.position);  // still until the game starts
        ev.Send("EvtSnakeStart", null);
        Host.Run(1);
        // One second at 3 a second takes the head to (3,0). The follower is checked near (10,0).
        Near(V(3, 0), head.position, 0.05f);
        Near(V(10, 0), follower.position, 0.25f);

        // The pause stops movement while the cake is tested.
        Host.SetMouse(Vector3.zero, false);
        ev.Send("EvtSnakePause", null);
        int eaten = -1;
        ev.Reg("EvtEat", p => eaten = (int)p.data, this);
        var prefab = Host.NewAsset("cake");
        prefab.AddComponent<Cake>().mainPlayer = head;
        // The cake appears 0.5 right of the head, the offset it is given.
        var cake = Cake.CreateCake(prefab.transform, null, V(0.5f, 0), true);
        Near(head.position + V(0.5f, 0), cake.transform.position);
        // The head's collider entering the cake sends EvtEat with the cake type.
        cake.SendMessage("OnTriggerEnter2D", head.GetComponent<Collider2D>());
        Assert.Equal((int)CakeType.Normal, eaten);
        Host.Run(0.6f);
        Assert.False(cake.gameObject.activeSelf);  // back in the pool
        Assert.Equal(7, s.transform.childCount);
        // The new seventh child appears 0.8 above the previous last segment, matching the body
        // spacing.
        Near(s.transform.GetChild(5).position + V(0, 0.8f), s.transform.GetChild(6).position);
        int restored = 0;
        ev.Reg("EvtCakeRestore", p => restored++, this);
        // A second cake, created with false and 1 unit from the head, is expected to send
        // EvtCakeRestore once within 2.5 s.
        Cake.CreateCake(prefab.transform, null, V(1, 0), false);
        Host.Run(2.5f);
        Assert.Equal(1, restored);  // a shy cake near the head escapes once
    }

    [Fact]
    public void J36_Snake_BodyKeepsItsSpacing()
    {
        var s = NewSnake();
        var parts = Enumerable.Range(0, 6).Select(i => s.transform.GetChild(i)).ToArray();
        var ev = DDOLSingleton<EventMgr>.Instance;
        ev.Send("EvtSnakeStart", null);
        Host.Frame();
        // One frame at 3 a second moved the head 0.05 downward.
        Near(V(0, -0.05f), parts[0].position);  // the head goes its icon's way down, 3 a second
        Near(V(0, 0.8f), parts[1].position);  // segments within reach wait
        // Every neighbouring pair must stay 0.79..0.86 apart while the body follows.
        void Gaps()
        {
            for (int i = 1; i < 6; i++)
                Assert.InRange(Vector3.Distance(parts[i - 1].position, parts[i].position), 0.79f, 0.86f);
        }
        Host.Run(2);
        Gaps();
        Assert.True(parts[5].position.y < -1);
        // Steering right turns the body until the tail passes x 1.
        ev.Send("EvtCtrMove", V(1, 0));
        Host.Run(2);
        Gaps();
        Assert.True(parts[5].position.x > 1);
        // After the clear event the head stops moving.
        ev.Send("EvtClearBody", null);
        var at = parts[0].position;
        Host.Run(0.5f);
        Assert.Equal(at, parts[0].position);
    }

    [Fact]
    public void J36_DynamicMap_TilesWrapAroundTheCamera()
    {
        var cam = Cam();
        RunEnv.SceneCamera = cam;
        var map = Go("map");
        // 500 pixels at 100 pixels a unit is 5 units, and scale 2 makes each tile 10 wide.
        var sprite = Sprite.Create(new Texture2D(500, 500), new Rect(0, 0, 500, 500), new Vector2(0.5f, 0.5f), 100);
        var tiles = new[] { 0, 10 }.Select(x => At(Child(map, "tile", typeof(SpriteRenderer)), x, 0).transform).ToArray();
        foreach (var t in tiles)
        {
            t.GetComponent<SpriteRenderer>().sprite = sprite;
            t.localScale = V(2, 2, 1);  // 10 units wide
        }
        map.AddComponent<DynamicMap>();
        void Pan(int steps, float dx)
        {
            for (int i = 0; i < steps; i++) { cam.transform.position += V(dx, 0); Host.Frame(); }
        }
        // 24 steps of 0.5 move the camera to x 12. The tile at 0 jumps ahead to 20.
        Pan(24, 0.5f);
        Assert.Equal(new[] { 20f, 10f }, tiles.Select(t => t.position.x));
        // 26 steps back put the camera at x -1. The tiles become 0 and -10.
        Pan(26, -0.5f);
        Assert.Equal(new[] { 0f, -10f }, tiles.Select(t => t.position.x));
    }

    [Fact]
    public void J37_Catcher_LuaTargetChaseAndFishOrbit()
    {
        var env = Go("RunEnv");
        Child(env, "MainCamera", typeof(Camera));
        env.AddComponent<RunEnv>();
        var catcher = Go("catcher");
        var tail = Child(catcher, "Tail").transform;
        // The head hangs 120 below the catcher; attach points a0 and a1 are its children.
        var head = At(Child(catcher, "Head"), 0, -120);
        var attaches = Child(head, "Attaches");
        var a0 = Child(attaches, "a0");
        var a1 = Child(attaches, "a1").transform;
        catcher.AddComponent<CatcherController>();
        var toy = At(Go("toy"), 300, -300).transform;
        Host.Frame();
        // The last argument 1 chooses attach point a1. Up to 120 frames are allowed for the grab
        // callback.
        Lua("m2_got = 0; CS.LuaCall.SetTagetTrans(m2('catcher'), m2('toy'), function() m2_got = m2_got + 1 end, 1)");
        for (int i = 0; i < 120 && LuaNum("m2_got") == 0; i++) Host.Frame();
        Assert.Same(a1, toy.parent);
        Near(a1.position, toy.position);
        // When the callback fires, the toy rides on a1 and the head is back within 5 of the
        // origin.
        Assert.True(head.transform.position.magnitude < 5);  // and brought home
        Host.Run(0.5f);
        Assert.Equal(1, LuaNum("m2_got"));
        // Half a second later the head is again 120 from the tail.
        Assert.Equal(120f, Vector3.Distance(head.transform.position, tail.position), 2);  // swinging again
        var t0 = Child(a0, "t0");
        // Index 0 destroys only a0's children. Index -1, below, also destroys the toy held on a1.
        Lua("CS.LuaCall.ClearAttachTrans(m2('catcher'), 0)");
        Host.Frame();
        Assert.True(t0 == null && toy != null);  // the first point only
        Lua("CS.LuaCall.ClearAttachTrans(m2('catcher'), -1)");
        Host.Frame();
        Assert.True(toy == null);

        var bee = Go("bee", typeof(ChaseBhv)).transform;
        At(Go("hive"), 1, 0);
        Lua("CS.LuaCall.SetTagetTrans(m2('bee'), m2('hive'))");
        // The bee moves 2 a second toward the hive at (1,0), reaching 0.6 after 0.3 s. After 0.6 s
        // it is parented to the hive.
        Host.Run(0.3f);
        Assert.Equal(0.6f, bee.position.x, 2);
        Host.Run(0.3f);
        Assert.Equal("hive", bee.parent.name);

        var tank = Go("tank");
        var cube = At(Child(tank, "Cube"), 0, 0, 5).transform;
        var fish = At(Child(tank, "fish"), 3, 0, 5);
        var body = Child(fish, "rotate").transform;
        fish.AddComponent<Fish>();
        // The fish starts 3 from the cube, both at z 5. After a second it keeps radius 3 at about
        // 6 degrees round, and its rotate child has turned.
        Host.Run(1);
        Vector3 off = fish.transform.position - cube.position;
        Assert.Equal(3f, off.magnitude, 2);
        Assert.InRange(Vector3.Angle(off, Vector3.right), 5.5f, 6.5f);  // 0.1 degree a frame round the cube
        Assert.NotEqual(Vector3.zero, body.localEulerAngles);  // shaking
    }

    [Fact]
    public void J37_TwoFish_CatchAndEscapeEvents()
    {
        // TwoFish needs RunEnv's script environment set before the fish are built.
        RunEnv.SetScriptEnv(RunEnv.LuaEnv);
        var ev = DDOLSingleton<EventMgr>.Instance;
        var (clicks, caught, escaped) = (new List<CatchInfo>(), new List<object>(), new List<object>());
        ev.Reg("EvtOnClickFish", p => clicks.Add((CatchInfo)p.data), this);
        ev.Reg("EventOnCatchFish", p => caught.Add(p.data), this);
        ev.Reg("EvtOnFishEscape", p => escaped.Add(p.data), this);
        var pond = Go("pond");
        // The bucket sits at world (7,5): its root is at (5,5) and it is 2 to the right of that.
        var bucket = At(Child(At(Child(pond, "bucketRoot"), 5, 5), "bucket"), 2, 0).transform;
        // Runtime Spine data with a 1 s swim clip and a 0.5 s caught clip, which set the escape
        // timing below.
        var data = new Spine.SkeletonData();
        data.Animations.Add(new Spine.Animation("swim", 1));
        data.Animations.Add(new Spine.Animation("fish_caught", 0.5f));
        // a can be caught, b can do neither, c can escape. Each fish swims toward the bucket.
        var fish = new[] { (true, false), (false, false), (false, true) }.Select(f =>
        {
            var go = Child(pond, "fish");
            Child(go, "spine").AddComponent<SkeletonAnimation>().skeletonDataAsset = SkeletonDataAsset.CreateRuntimeInstance(data);
            var t = go.AddComponent<TwoFish>();
            (t.tarTrans, t.canCatch, t.canEscape) = (bucket, f.Item1, f.Item2);
            return t.transform;
        }).ToArray();
        var (a, b, c) = (fish[0], fish[1], fish[2]);
        // A fourth fish uses a looping legacy Animation instead of Spine.
        var lf = Child(pond, "flow").AddComponent<TwoFish>();  // legacy animation, no Spine
        var anim = Child(lf.gameObject, "body").AddComponent<Animation>();
        anim.AddClip(new AnimationClip { name = "swim", length = 1, wrapMode = WrapMode.Loop }, "swim");
        (lf.canEscape, lf.moveMaxX, lf.moveMinY, lf.moveMaxY) = (true, 0.3f, 0, 0);
        Host.Frame();
        ev.Send("EvtFishStart", null);
        Host.Run(0.5f);
        // Clicking reports each fish with catchSuc true only for a.
        foreach (var f in fish) f.SendMessage("OnMouseUp");
        Assert.Equal(fish, clicks.Select(i => i.fish));
        Assert.Equal(new[] { true, false, false }, clicks.Select(i => i.catchSuc));
        Assert.True(anim.isPlaying);  // flowing
        // Clicking the legacy fish stops its animation and sends its escape at once.
        lf.SendMessage("OnMouseUp");
        Assert.False(anim.isPlaying);
        Assert.Contains(lf.transform, escaped);
        Host.Run(0.6f);
        Assert.Contains(c, escaped);  // after its caught clip (0.5 s)
        // b gets up to 900 frames to finish its dash and report escaping.
        for (int i = 0; i < 900 && !escaped.Contains(b); i++) Host.Frame();
        Assert.Contains(b, escaped);  // after its dash away
        Assert.Empty(caught);

        ev.Send("EvtOpenNetBag", null);
        // Opening the net bag sends only a into the bucket, where it is deactivated.
        for (int i = 0; i < 300 && caught.Count == 0; i++) Host.Frame();
        Assert.Equal(new object[] { a }, caught);  // only the caught fish goes into the bucket
        Assert.False(a.gameObject.activeSelf);
    }

    // The physics engine's part: a drop overlapping the duck's box enters both triggers.
    static void Drip(GameObject duck)
    {
        // Only enabled drops whose bounds overlap the duck's box count. Both sides get
        // OnTriggerEnter, as a physics contact would send.
        var box = duck.GetComponent<Collider>();
        foreach (var d in Object.FindObjectsOfType<WaterDrop>())
        {
            var c = d.GetComponent<Collider>();
            if (c.enabled && c.bounds.Intersects(box.bounds))
            {
                d.SendMessage("OnTriggerEnter", box);
                duck.SendMessage("OnTriggerEnter", c);
            }
        }
    }

    [Fact]
    public void J38_Shower_LuaStartSprayWetsDuckAndRelease()
    {
        Cam();
        var sound = Go("sound", typeof(AudioData));
        sound.GetComponent<AudioData>().Clip = AudioClip.Create("water", 44100 * 5, 1, 44100, false);
        // The shower plays its water loop from this asset path.
        Host.RegisterAsset("Hall/Sound/Com/water_plant_watering_loop", sound);
        var root = Go("waterRoot");
        var drop = Child(root, "drop", typeof(BoxCollider));
        // Layer 10 is the only layer TakeShower counts as water.
        drop.layer = 10;
        drop.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        // The inactive template that the pool clones.
        drop.SetActive(false);
        var shower = At(Go("shower", typeof(BoxCollider)), 0, 2);
        shower.GetComponent<BoxCollider>().size = V(2, 1, 1);
        var nozzle = Child(shower, "spray");
        nozzle.transform.localRotation = Quaternion.Euler(90, 0, 0);  // forward points down
        var d = Go("driver").AddComponent<ShowerDriver>();
        (d.speed, d.G, d.water, d.shower) = (2, 10, drop.AddComponent<WaterDrop>(), shower.transform);
        (d.sprayWaterPoint, d.ojbRoot) = (nozzle.AddComponent<SprayWater>(), root.transform);
        var duck = At(Go("duck", typeof(BoxCollider), typeof(TakeShower)), 0.5f, -2);
        duck.tag = "TakeShower";
        duck.GetComponent<BoxCollider>().size = V(2, 1, 1);
        Lua(@"m2_wet = 0
            CS.LuaCall.SetTakeShowerCallback(m2('duck'), function() m2_wet = m2_wet + 1 end)
            CS.LuaCall.StartShower(m2('driver'), m2('Main Camera'), true)");
        // The template plus ten pooled clones under waterRoot.
        Assert.Equal(11, root.transform.childCount);  // the template and a pool of ten

        Host.SetMouse(Scr(0.5f, 2.2f), true);
        // 90 frames of holding, checking drop overlap with the duck after each frame.
        for (int i = 0; i < 90; i++) { Host.Frame(); Drip(duck); }
        Near(V(0.5f, 2.2f), shower.transform.position);  // dragged under the finger
        var source = DDOLSingleton<AudioManager>.Instance.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        // More than ten drops reached the duck, and the Lua callback ran once.
        Assert.Equal(1, LuaNum("m2_wet"));  // soaked once, after more than ten drops
        Host.SetMouse(Scr(0.5f, 2.2f), false);
        // After release, two seconds are enough for the audio to stop and every drop to be gone.
        Host.Run(2);
        Assert.False(source.isPlaying);
        Assert.Empty(Object.FindObjectsOfType<WaterDrop>());  // all burst or fell away
        Lua("CS.LuaCall.ReleaseShower(m2('driver'))");
        Host.Frame();
        // ReleaseShower destroys the driver, the shower, the pool root and the nozzle.
        Assert.True(d == null && shower == null && root == null && nozzle == null);
    }

    [Fact]
    public void J38_TakeShower_CountsDropsAndDemoDucks()
    {
        const string soaked = "1号小鸭子被浇透啦";
        var duck = Go("duck", typeof(TakeShower)).GetComponent<TakeShower>();
        // The demo object watches this duck and logs the soaked line when it is full.
        Go("demo").AddComponent<DemoTest>().ts1 = duck;
        var drop = Go("drop", typeof(BoxCollider));
        drop.layer = 10;
        var leaf = Go("leaf", typeof(BoxCollider));
        Host.Frame();
        void Hit(GameObject g, int n)
        {
            for (int i = 0; i < n; i++) duck.SendMessage("OnTriggerEnter", g.GetComponent<Collider>());
        }
        // 20 leaf hits on the default layer are not counted.
        Hit(leaf, 20);  // only layer 10 is water
        Hit(drop, 10);
        Assert.False(Logged(soaked));
        // The eleventh water hit triggers the soaked log.
        Hit(drop, 1);
        Assert.True(Logged(soaked));
        Host.Logs.Clear();
        // 30 more hits do not log it again.
        Hit(drop, 30);
        Assert.False(Logged(soaked));  // just once
        // The callback is set again with a false argument, after which it repeats.
        Lua("m2_n = 0; CS.LuaCall.SetTakeShowerCallback(m2('duck'), function() m2_n = m2_n + 1 end, false)");
        // 33 more hits give 3 calls, one for each eleven.
        Hit(drop, 33);
        Assert.Equal(3, LuaNum("m2_n"));  // every eleventh drop
    }

    [Fact]
    public void J38_WaterPipe_NodesTrailTheirParent()
    {
        var head = Go("pipeHead");
        // a sits below the head at (0,-1) and b at (1,-1).
        var a = At(Child(head, "a"), 0, -1);
        var b = At(Child(head, "b"), 1, -1);
        var fb = b.AddComponent<FollowNode>();
        fb.FreezeY = true;
        // WaterPipe updates a and b in list order.
        Go("pipe").AddComponent<WaterPipe>().followObj = new List<FollowNode> { a.AddComponent<FollowNode>(), fb };
        Host.Frame();
        head.transform.position = V(3, 3);
        Host.Frame(0.01f);  // speed 20 x 0.01 s: a fifth of the way
        // Speed 20 over 0.01 s covers a fifth of the way. a's target is (3,2), so (0,-1) + 0.2 ×
        // (3,3) = (0.6,-0.4).
        Near(V(0.6f, -0.4f), a.transform.position);
        Host.Run(2);
        // After 2 s a sits back at its offset below the moved head.
        Near(V(3, 2), a.transform.position);
        Near(V(4, -1), b.transform.position);  // FreezeY: keeps its height
    }
}
