/*
 * On Awake, sets the render queue to queue for every material on this object's renderers and their
 * children, inactive ones included.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
	public class SetRenderQueue : MonoBehaviour
	{
		public int queue = 3020;

		protected void Awake()
		{
			Renderer[] rs = GetComponentsInChildren<Renderer>(true);
			foreach (Renderer r in rs)
			{
				Material[] mats = r.materials;
				for (int i = 0; i < mats.Length; ++i)
					mats[i].renderQueue = queue;
			}
		}
	}
}
