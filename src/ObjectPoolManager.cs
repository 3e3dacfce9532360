using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool of idle copies per prefab. Spawned copies remember their prefab so Unspawn puts them
/// back where they came from.
/// </summary>
public class ObjectPoolManager : DDOLSingleton<ObjectPoolManager>
{
    private readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();
    private readonly Dictionary<Transform, Transform> spawned = new Dictionary<Transform, Transform>();

    private List<Transform> Pool(Transform prefab)
    {
        if (!pools.TryGetValue(prefab, out var pool))
            pools[prefab] = pool = new List<Transform>();
        return pool;
    }

    /// <summary>
    /// Adds count inactive copies to the prefab's pool and returns how many idle copies it holds.
    /// </summary>
    public int New(Transform prefab, int count)
    {
        var pool = Pool(prefab);
        for (int i = 0; i < count; i++)
        {
            var copy = Instantiate(prefab, transform);
            copy.gameObject.SetActive(false);
            pool.Add(copy);
        }
        return pool.Count;
    }

    /// <summary>
    /// The copy takes the prefab's local position, rotation and scale under parent.
    /// </summary>
    public Transform Spawn(Transform prefab, Transform parent)
    {
        var copy = Take(prefab, parent);
        copy.gameObject.SetActive(true);
        return copy;
    }

    public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        var copy = Take(prefab, parent);
        copy.position = position;
        copy.rotation = rotation;
        copy.gameObject.SetActive(true);
        return copy;
    }

    private Transform Take(Transform prefab, Transform parent)
    {
        var pool = Pool(prefab);
        pool.RemoveAll(t => t == null);
        Transform copy;
        if (pool.Count > 0)
        {
            copy = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            copy = Instantiate(prefab);
            copy.gameObject.SetActive(false);
        }
        copy.SetParent(parent, false);
        copy.localPosition = prefab.localPosition;
        copy.localRotation = prefab.localRotation;
        copy.localScale = prefab.localScale;
        spawned[copy] = prefab;
        return copy;
    }

    /// <summary>
    /// A copy this pool did not spawn is only deactivated.
    /// </summary>
    public void Unspawn(Transform obj)
    {
        if (obj == null)
            return;
        obj.SendMessage("OnUnspawn", SendMessageOptions.DontRequireReceiver);
        obj.gameObject.SetActive(false);
        if (spawned.TryGetValue(obj, out var prefab))
        {
            spawned.Remove(obj);
            obj.SetParent(transform, false);
            Pool(prefab).Add(obj);
        }
    }

    public void UnspawnChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            var child = parent.GetChild(i);
            if (spawned.ContainsKey(child))
                Unspawn(child);
        }
    }

    public void ClearAll()
    {
        foreach (var pool in pools.Values)
            foreach (var copy in pool)
                if (copy != null)
                    Destroy(copy.gameObject);
        foreach (var copy in spawned.Keys)
            if (copy != null)
                Destroy(copy.gameObject);
        pools.Clear();
        spawned.Clear();
    }
}
