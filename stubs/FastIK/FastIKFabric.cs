// Replacement for DitzelGames.FastIK.FastIKFabric (an inverse-kinematics asset): only what the project calls.
using UnityEngine;

namespace DitzelGames.FastIK
{
    public class FastIKFabric : MonoBehaviour
    {
        /// A dead soldier's limbs stop following their IK target.
        public void OnAIDeath()
        {
            enabled = false;
        }
    }
}
