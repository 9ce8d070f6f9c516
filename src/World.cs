/*
 * Singleton holding the inspector-serialized list of cities.
 */
using System.Collections.Generic;
using UnityEngine;

public class World : Singleton<World>
{
    [SerializeField]
    private List<City> m_cities;
}
