/*
 * Fires shots from this object's position once its cooldown has run out, marking each shot's side
 * and setting its FlyMove direction and speed. Update counts the cooldown down by frame time, and
 * each Attack resets it to shootingRate.
 */
using UnityEngine;

public class FlyWeapon : MonoBehaviour {

    // shootingRate 射速
    public float shootingRate = 0.25f;
    // shootCooldown 射击冷却
    float shootCooldown;

    void Start () {
        shootCooldown = 0f;
    }

    void Update () {
        if (shootCooldown > 0)
        {
            shootCooldown -= Time.deltaTime;
        }
    }

    public bool CanAttack
    {
        get
        {
            return shootCooldown <= 0f;
        }
    }

    public void Attack(bool isEnemy)
    {
        if (CanAttack)
        {
            // With the default of 0.25 this allows at most four shots a second.
            shootCooldown = shootingRate;

            // Create a new shot
            var shotTransform = Instantiate(shotPrefab);

            // Assign position
            shotTransform.position = transform.position;

            // The is enemy property
            FlyShot shot = shotTransform.gameObject.GetComponent<FlyShot>();
            if (shot != null)
            {
                shot.isEnemyShot = isEnemy;
            }

            FlyMove move = shotTransform.gameObject.GetComponent<FlyMove>();
            if (move != null)
            {
                // Enemy shots head left at speed 15 and player shots head right at 10 along x;
                // SpeedConst is assigned from a Vector2, so its z becomes zero.
                if (shot.isEnemyShot)
                {
                    move.SpeedDir.x = -1f;
                    move.SpeedConst = new Vector2(15, 15);
                }
                else
                {
                    move.SpeedDir.x = 1f;
                    move.SpeedConst = new Vector2(10, 10);
                }
            }
        }
    }

    public Transform shotPrefab;
}
