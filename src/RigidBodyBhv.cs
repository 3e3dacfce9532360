/*
 * Drives a 2D physics body and dispatches contact callbacks keyed by the other object's tag.
 * Callers register handlers through SetCollectionEvent, then launch the body with AddForce or
 * ActiveForce, which switch it to dynamic before pushing. Trigger and collision entries both look
 * up the tag in the shared handler table. When AutoDestroy is set, a collision also starts a timed
 * teardown: the object is hidden after 2 seconds, its particles play, and it is destroyed 1 second
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Runtime.CompilerServices;

public class RigidBodyBhv : MonoBehaviour {
    public bool AutoDestroy = true;
    public Vector2 Force;
    Rigidbody2D Rigidbody2D;
    bool IsActive;
    /// <summary>
    /// Handler table keyed by collider tag; created lazily on the first registration, so it stays
    /// null until then.
    /// </summary>
    Dictionary<string, CallBackFun> collEvents;
    Collider2D box;
    BoxCollider box3d;
    /// <summary>
    /// When set, Start turns this object's Collider2D into a trigger, so contacts arrive through
    /// OnTriggerEnter2D instead of OnCollisionEnter2D.
    /// </summary>
    public bool AutoTrigger;

    void Awake () {
        Rigidbody2D = transform.GetComponent<Rigidbody2D>();
    }

    void Start () {
        Rigidbody2D = transform.GetComponent<Rigidbody2D>();
        box = transform.GetComponent<Collider2D>();
        if (AutoTrigger && (box != null))
            box.isTrigger = true;
    }

    public void SetLifeTime (float time) {
        Destroy(gameObject, time);
    }

    public void AddForce (Vector2 force) {
        if (Rigidbody2D == null)
            return;
        // Switching to Dynamic first matters, since kinematic and static bodies do not respond to
        // AddForce.
        Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        IsActive = true;
        Rigidbody2D.AddForce(force);
    }

    public void ActiveForce () {
        if (Rigidbody2D == null)
            return;
        Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        IsActive = true;
        Rigidbody2D.AddForce(Force);
    }

    /// <summary>
    /// Registering replaces any handler already stored under the same tag; passing a null action
    /// only removes it.
    /// </summary>
    public void SetCollectionEvent (string name, UnityActionEx act, bool once = false) {
        if (collEvents == null) {
            collEvents = new Dictionary<string, CallBackFun>();
        }
        if (collEvents.Keys.Contains(name)) {
            collEvents.Remove(name);
        }
        if (act != null) {
            collEvents.Add(name, new CallBackFun(act, once));
        }
    }

    // Update is called once per frame
    void Update () {
    }

    void OnTriggerEnter2D (Collider2D collision) {
        var tag = collision.transform.tag;
        Debug.Log("OnTriggerEnter2D  " + transform.name + " >>>> " + collision.transform.tag + "|" + collision.transform.name);
        if (collEvents != null && collEvents.ContainsKey(tag)) {
            collEvents[tag].Call(collision.transform);
        }
    }

    void OnCollisionEnter2D (Collision2D collision) {
        // Without its own Rigidbody2D this object skips the handler and the auto-destroy teardown
        // for collisions.
        if (Rigidbody2D == null)
            return;

        var tag = collision.transform.tag;
        Debug.Log("OnCollisionEnter2D  " + transform.name + " >>>> " + collision.transform.tag + "|" + collision.transform.name);
        if (collEvents != null && collEvents.ContainsKey(tag)) {
            collEvents[tag].Call(collision.transform);
        }

        if (AutoDestroy) {
            Invoke("PlayParticle", 2.0f);
        }
    }

    void PlayParticle ()
    {
        // Disabling the collider first stops further contact callbacks while the particles play.
        GetComponent<Collider2D>().enabled = false;
        var spr = GetComponent<SpriteRenderer>();
        // An object with no SpriteRenderer of its own is hidden by clearing its children instead.
        if (spr)
            spr.enabled = false;
        else
            LuaCall.DestroyAllChildren(transform);
        var pr = GetComponent<ParticleSystem>();
        if (pr)
            pr.Play();
        Invoke("DestroySelf", 1.0f);
    }

    void DestroySelf ()
    {
        Destroy(gameObject);
    }
}
