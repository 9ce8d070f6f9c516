/*
 * On Start, adds every street assigned in the inspector to the shared PathController path, in
 * array order.
 */
using UnityEngine;

namespace BR.Balance
{
    public class EnvironmentSpawnerTest : Spawner
    {
        [SerializeField]
        private StreetController[] m_streets;
        private void Start()
        {
            foreach (var street in m_streets)
            {
                PathController.Instance.AddToPath(street);
            }
        }
    }
}
