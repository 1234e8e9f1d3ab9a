using UnityEngine;

namespace _Scripts.VFX
{
    /// <summary>
    /// Sits on the projectile prefab; the tower fires it fireRate times a second.
    /// </summary>
    public class ProjectileController : MonoBehaviour
    {
        public float fireRate;
    }
}
