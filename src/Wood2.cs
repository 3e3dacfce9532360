/*
 * Breaks a wooden piece in stages. Each collision's squared relative speed chooses a crack sprite,
 * and above the fourth threshold the piece vanishes into particles and is destroyed after one
 * second.
 */
using UnityEngine;

public class Wood2 : MonoBehaviour
{
    /// <summary>
    /// Thresholds are squared speeds and must increase from the first to the fourth.
    /// </summary>
    public float damageImpactSpeedSqr1;//第一个打破阶段所需的速度
    public float damageImpactSpeedSqr2;
    public float damageImpactSpeedSqr3;
    public float damageImpactSpeedSqr4;
    public Sprite sprite1;//裂纹1
    public Sprite sprite2;//裂纹2
    public Sprite sprite3;//裂纹3

    private SpriteRenderer spriteRenderer;
    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnCollisionEnter2D(Collision2D collision){
        float colSpeed = collision.relativeVelocity.sqrMagnitude;
        // Strict bounds and the sprite checks keep damage from going backward. With thresholds 4,
        // 9, 16 and 25, a hit at 2.5 (6.25) shows sprite1, a later 3.5 (12.25) shows sprite2, and
        // a later 2.5 keeps sprite2.
        if (colSpeed > damageImpactSpeedSqr1 && colSpeed < damageImpactSpeedSqr2 && spriteRenderer.sprite != sprite2 && spriteRenderer.sprite != sprite3)
        {
            spriteRenderer.sprite = sprite1;
        }
        if (colSpeed > damageImpactSpeedSqr2 && colSpeed < damageImpactSpeedSqr3 && spriteRenderer.sprite != sprite3)
        {
            spriteRenderer.sprite = sprite2;
        }
        if (colSpeed > damageImpactSpeedSqr3 && colSpeed < damageImpactSpeedSqr4)
        {
            spriteRenderer.sprite = sprite3;
        }
        if (colSpeed > damageImpactSpeedSqr4)
        {
            spriteRenderer.enabled = false;

            // Made kinematic with the collider off, so the hidden piece neither falls nor collides
            // while its particles play.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<ParticleSystem>().Play();
            Invoke("DestroyBird", 1);
        }
    }

    void DestroyBird(){
        Destroy(gameObject);
    }
}
