/*
 * Maps an environment type to the UI object used when sharing. GetUI returns the first envsShare
 * entry whose types contain the given type's style. For an entry marked vertical, GetUI first
 * tries a recShare entry whose types contain the whole type, and falls back to the general entry's
 * object. Both methods return null when nothing matches.
 */
#pragma warning disable 0649

namespace UI
{
    using UnityEngine;
    using System;

	public class PrefabsListShare : MonoBehaviour
	{
        [SerializeField]
        private GUIEnvsShare[] envsShare;

        [Header("Recorribles")]
        [SerializeField]
        private GUIEnvsShare[] recShare;

        public GameObject GetUI (EnviromentType type)
		{
			foreach(var env in envsShare)
			{
				if (env.m_type.Contains(type.style))
				{
					if (env.m_vertical)
					{
						var go = GetUIVerticalLanes(type);
						return (go != null) ? go : env.m_objEnv;
					}

					return env.m_objEnv;
				}
			}

			return null;
		}

		public GameObject GetUIVerticalLanes (EnviromentType type)
		{
			foreach(var env in recShare)
			{
				if (env.m_type.Contains(type))
				{
					return env.m_objEnv;
				}
			}

			return null;
		}

        [Serializable]
        class GUIEnvsShare
        {
            public EnviromentType m_type;
            public GameObject m_objEnv;
            public bool m_vertical;
        }

    }
}
