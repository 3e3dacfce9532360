/*
 * Wraps one background tile so it stays near the camera. Each UpdateMap call compares the tile's
 * offset from the scene camera with the offset from the previous call, and jumps the tile by twice
 * its size when it falls more than one size behind.
 */
using UnityEngine;

public class MapCell
{
    Transform trans;
  
    private float mapWidth = 0;
    private float mapHeight = 0;
    private float lastX = 0;
    private float lastY = 0;
    private Vector3 tempVec = Vector3.zero;
    public MapCell(Transform trans)
    {
        this.trans = trans;
        var spriteRenderer = trans.GetComponent<SpriteRenderer>();
        var spriteSize = spriteRenderer.sprite.bounds.size;
        // Tile size is the sprite's bounds times the local scale, so a 5-unit sprite at scale 2 is
        // 10 units wide.
        mapWidth = spriteSize.x * trans.localScale.x;
        mapHeight = spriteSize.y * trans.localScale.y;
    }
    private Vector2 CameraDistance
    {
        get
        {
            // Without a scene camera the offset is zero and no tile ever moves.
            if (RunEnv.SceneCamera != null)
            {
                return trans.position - RunEnv.SceneCamera.transform.position;  //背景跟要摄像机保持一致
            }
            return Vector2.zero;
        }
    }

   public void UpdateMap()
    {
        Vector3 dis = CameraDistance;
        float tx = 0;
        float ty = 0;
        // The tile jumps only while the offset is growing: with a width of 10, an offset going
        // from -9 to -11 shifts the tile right by 20.
        if (lastX > dis.x && dis.x < -mapWidth)
        {
            tx = 2 * mapWidth;
        }
        else if(lastX < dis.x && dis.x > mapWidth)
        {
            tx = -2 * mapWidth;
        }
        if (lastY > dis.y && dis.y < -mapHeight)
        {
            ty = 2 * mapHeight;
        }
        else if (lastY < dis.y && dis.y > mapHeight)
        {
            ty = -2 * mapHeight;
        }

        tempVec.Set(tx, ty, 0);
        trans.localPosition += tempVec;

        Vector3 disNew = CameraDistance;
        lastX = disNew.x;
        lastY = disNew.y;
    }
}
