using UnityEngine;

namespace _Scripts.BuildingSystem.MaterialSetterS
{
    /// <summary>
    /// Holds a building's default material and whether it can be placed where it stands.
    /// </summary>
    public class MaterialSetter : MonoBehaviour
    {
        public Material MatDefault;
        public bool CanBePlaced = true;

        public void SetMaterial(Material material)
        {
            GetComponent<Renderer>().material = material;
        }
    }
}
