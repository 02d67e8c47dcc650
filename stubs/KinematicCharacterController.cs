// Plain stand-in for KinematicCharacterController (the motor under RoR2's CharacterMotor), written from Lash's calls; not its code.
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        internal float ungroundTime; // CharacterMotor neither lands nor snaps to ground while this runs
        public void ForceUnground(float time = .1f) => ungroundTime = Mathf.Max(ungroundTime, time);
        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;
    }
}
