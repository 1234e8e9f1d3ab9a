using UnityEngine;

namespace _Scripts.BuildingSystem
{
    /// <summary>
    /// Base of every placed building; a building does its work only while activated.
    /// </summary>
    public class Building : MonoBehaviour
    {
        public bool isActivated;
    }
}
