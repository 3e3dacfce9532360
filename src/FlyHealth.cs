using UnityEngine;

/// <summary>
/// Holds hit points; side is set by isEnemy and only shots from the other side hurt it.
/// </summary>
public class FlyHealth : MonoBehaviour {

    public int hp = 1;
    public bool isEnemy = true;

    /// <summary>
    /// Damage may push hp below zero; any result at or under zero destroys the whole object.
    /// </summary>
    public void Damage(int damageCount)
    {
        hp -= damageCount;

        if (hp <= 0)
        {
            // Dead!
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D otherCollider)
    {
        // Is this a shot?
        FlyShot shot = otherCollider.gameObject.GetComponent<FlyShot>();
        if (shot != null)
        {
            // Avoid friendly fire
            if (shot.isEnemyShot != isEnemy)
            {
                Damage(shot.damage);

                // Destroy the shot
                Destroy(shot.gameObject); // Remember to always target the game object, otherwise you will just remove the script
            }
        }
    }
}
