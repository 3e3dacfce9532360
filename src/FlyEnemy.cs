using UnityEngine;

/// <summary>
/// An enemy ship: every weapon under it fires an enemy shot whenever it is ready.
/// </summary>
public class FlyEnemy : MonoBehaviour
{
    private FlyWeapon[] weapons;

    void Awake()
    {
        weapons = GetComponentsInChildren<FlyWeapon>();
    }

    void Update()
    {
        foreach (var weapon in weapons)
        {
            if (weapon != null && weapon.CanAttack)
                weapon.Attack(true);
        }
    }
}
