/*
 * Grid cell record pairing an object code with its scene object.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
	internal struct GameMatrixData
	{
		public GameObjectCode code;
		public GameObject gameObject;
	}
}
