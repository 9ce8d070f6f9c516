/*
 * A ScriptableObject asset holding a list of prefabs, creatable from the Assets menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BusRush.MiniGame
{
    [CreateAssetMenu]
	public class SerializablePrefabList : ScriptableObject
	{
		public List<GameObject> objectList;
	}
}
