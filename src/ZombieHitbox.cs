/*
 * Forwards damage received by this hitbox to the ZombieScript on its root, scaled by multiplier.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ZombieHitbox : MonoBehaviour
{
    private ZombieScript _zombieScript;
    [FormerlySerializedAs("DamageMultiplier")] public int multiplier = 1;

    // Start is called before the first frame update
    void Start()
    {
        _zombieScript = transform.root.GetComponent<ZombieScript>();
    }

    /// <summary>
    /// Private, but SendMessage("Damage", ...) still reaches it; with multiplier 2, 30 damage
    /// becomes 60, and without a root ZombieScript the component removes itself.
    /// </summary>
    private void Damage(float damage)
    {
        if (_zombieScript)
            _zombieScript.Damage(damage * multiplier);
        else
            Destroy(this);
    }
}
