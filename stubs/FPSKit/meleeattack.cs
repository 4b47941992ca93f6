// Replacement for the first-person kit's quick melee weapon: the receiver of the "melee" message.
using UnityEngine;

public class meleeattack : MonoBehaviour
{
    public raycastfire firer;

    void melee()
    {
        var animation = GetComponent<Animation>();
        if (animation) animation.Play();
        firer.fireMelee();
    }
}
