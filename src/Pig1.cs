/*
 * Cracks a pig in stages on impact. Each collision's squared relative speed picks a damage band.
 * Past the fourth threshold the pig hides, loses its collider, bursts into particles and is
 * destroyed one second later.
 */
using UnityEngine;

public class Pig1 : MonoBehaviour
{
    /// <summary>
    /// Thresholds are squared speeds and must rise in order. To trigger at 5 units/s, a value must
    /// be below 25.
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
        // Band limits are strict, and the sprite guards stop it from returning to a lighter crack.
        // With thresholds 4, 9, 16 and 25, a hit at speed 3.5 (12.25) shows sprite2, and a later
        // hit at 2.5 (6.25) leaves it unchanged.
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
        if(colSpeed > damageImpactSpeedSqr4)
        {
            spriteRenderer.enabled = false;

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
