using UnityEngine;

namespace _Scripts.BuildingSystem.TowerShoots
{
    /// <summary>
    /// Sits on the tower's gun: turns the gun toward a target and keeps the rotation for the projectile.
    /// </summary>
    public class RotateProjectile : MonoBehaviour
    {
        private Quaternion rotation = Quaternion.identity;

        public void RotateGun(GameObject target)
        {
            transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);
        }

        // Keeps the rotation from the gun toward the target
        public void RotateToGameObject(GameObject target)
        {
            rotation = Quaternion.LookRotation(target.transform.position - transform.position);
        }

        public Quaternion GetRotation()
        {
            return rotation;
        }
    }
}
