/*
 * Gives a shot its damage and side, and destroys it after ten seconds.
 */
using UnityEngine;

public class FlyShot : MonoBehaviour {

    public int damage = 1;
    public bool isEnemyShot = false;

    void Start () {
        Destroy(gameObject, 10);
    }
}
