/*
 * Shuffles the world positions of this object's direct children once at Start; each child takes
 * one of the original positions and no position is used twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutOfOrder : MonoBehaviour
{
    private List<Vector3> positions;
    private List<Transform> children;

    void Start()
    {
        positions = new List<Vector3>();
        children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var childTrans = transform.GetChild(i);
            children.Add(childTrans);
            positions.Add(childTrans.position);
        }

        var filled = new List<Vector3>();

        // Runs once per position, each time moving a random remaining entry into filled. The int
        // overload of Random.Range excludes its max, so r is always a valid index; with 3 children
        // it draws from 3, then 2, then 1.
        for (int i = positions.Count-1; i >= 0; i--)
        {
            var r=Random.Range(0, positions.Count);
            filled.Add(positions[r]);
            positions.RemoveAt(r);
        }
        
        for (int i = 0; i < children.Count; i++)
        {
            children[i].position = filled[i];
        }
    }
}
