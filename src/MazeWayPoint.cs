using UnityEngine;

/// <summary>
/// A crossing of the maze, linked to its neighbours; its sprite shows once it has been passed.
/// </summary>
public class MazeWayPoint : MonoBehaviour
{
    public MazeWayPoint[] neighbours;

    /// <summary>
    /// The nearest neighbour lying in the direction of the offset's larger axis, or null.
    /// </summary>
    public MazeWayPoint GetPoint(float dx, float dy)
    {
        bool horizontal = Mathf.Abs(dx) >= Mathf.Abs(dy);
        float sign = Mathf.Sign(horizontal ? dx : dy);
        MazeWayPoint best = null;
        float bestDistance = float.MaxValue;
        foreach (var n in neighbours)
        {
            if (n == null)
                continue;
            Vector3 d = n.transform.position - transform.position;
            float along = horizontal ? d.x : d.y;
            float across = horizontal ? d.y : d.x;
            if (along * sign <= 0 || Mathf.Abs(across) > Mathf.Abs(along))
                continue;
            if (d.magnitude < bestDistance)
            {
                bestDistance = d.magnitude;
                best = n;
            }
        }
        return best;
    }

    public void ShowSprite()
    {
        var sprite = GetComponentInChildren<SpriteRenderer>(true);
        if (sprite != null)
        {
            sprite.gameObject.SetActive(true);
            sprite.enabled = true;
        }
    }
}
