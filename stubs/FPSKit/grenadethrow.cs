// Replacement for the first-person kit's grenade thrower: the receiver of the "throwstuff" message.
using UnityEngine;

public class grenadethrow : MonoBehaviour
{
    public GameObject grenade;
    public float throwforce = 15f;

    /// Spends one of the inventory's grenades and throws the grenade prefab forward.
    void throwstuff()
    {
        var inventory = GetComponentInParent<weaponselector>();
        if (!inventory || inventory.grenade <= 0) return;
        inventory.grenade--;
        var animation = GetComponent<Animation>();
        if (animation) animation.Play();
        var thrown = Instantiate(grenade, transform.position, transform.rotation);
        var body = thrown.GetComponent<Rigidbody>();
        if (body) body.AddForce(transform.forward * throwforce, ForceMode.Impulse);
    }
}
