// Replacement for the first-person kit's ray firer: shots and melee hits from this transform.
using UnityEngine;

public class raycastfire : MonoBehaviour
{
    public float inaccuracy = 0.02f;
    public float damage = 50f;
    public float range = 100f;
    public float force = 500f;
    public int projectilecount = 1;
    public float meleerange = 2f;
    public Transform currentmuzzle;

    /// Casts projectilecount rays, each spread by inaccuracy.
    public void fire()
    {
        for (var i = 0; i < projectilecount; i++)
            Shoot((transform.forward + Random.insideUnitSphere * inaccuracy).normalized, range);
    }

    public void fireMelee()
    {
        Shoot(transform.forward, Mathf.Min(range, meleerange));
    }

    void Shoot(Vector3 direction, float distance)
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction, out hit, distance)) Hit(hit.collider, damage, direction * force, hit.point);
    }

    /// A hit box takes the damage; otherwise the hit object, or when nothing there receives it its root. The body there is pushed.
    public static void Hit(Collider target, float damage, Vector3 push, Vector3 point)
    {
        var hitBox = target.GetComponent<TacticalAI.HitBox>();
        if (hitBox) hitBox.Damage(damage);
        else if (!Engine.Send(target.gameObject, "Damage", damage))
            target.transform.root.gameObject.SendMessage("Damage", damage, SendMessageOptions.DontRequireReceiver);
        if (target.attachedRigidbody) target.attachedRigidbody.AddForceAtPosition(push, point);
    }
}
