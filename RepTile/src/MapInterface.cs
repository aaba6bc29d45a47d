/*
 * Gives other components a cached handle to the Map on the same GameObject, fetched on first
 * access.
 */
using UnityEngine;
namespace RepTile
{
    [HideInInspector]
    internal class MapInterface : MonoBehaviour
    {
        [System.NonSerialized, HideInInspector]
        private Map map;
        [HideInInspector]
        public Map Map
        {
            get
            {
                if (map == null)
                {
                    map = GetComponent<Map>();
                }
                return map;
            }
        }
    }
}
