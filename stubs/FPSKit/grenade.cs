// Replacement for the first-person kit's grenade: after its fuse, or on impact, it explodes once and hurts and pushes what is near.
using UnityEngine;

public class grenade : MonoBehaviour
{
    public float fuse = 4f;
    public bool explodeOnImpact;
    public float radius = 5f;
    public float damage = 100f;
    public float force = 500f;
    public GameObject explosion;
    private bool _exploded;

    void Update()
    {
        if (explodeOnImpact) return;
        fuse -= Time.deltaTime;
        if (fuse <= 0) Explode();
    }

    void OnCollisionEnter()
    {
        if (explodeOnImpact) Explode();
    }

    /// Everything within the radius is hit as a shot hits it, pushed away from the blast.
    void Explode()
    {
        if (_exploded) return;
        _exploded = true;
        if (explosion) Instantiate(explosion, transform.position, Quaternion.identity);
        foreach (var c in Physics.OverlapSphere(transform.position, radius))
            if (c.gameObject != gameObject) raycastfire.Hit(c, damage, (c.bounds.center - transform.position).normalized * force, c.bounds.center);
        Destroy(gameObject);
    }
}
