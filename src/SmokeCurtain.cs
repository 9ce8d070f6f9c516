/*
 * Spawns the SmokeCurtain prefab from Resources at a given position and destroys that copy two
 * seconds later. Instance finds an existing SmokeCurtain in the scene, or creates one on a new
 * GameObject.
 */
using UnityEngine;

public class SmokeCurtain : MonoBehaviour {
	private static SmokeCurtain m_instance;

	private GameObject m_smokeCurtainPrefab;

	public static SmokeCurtain Instance {
		get { 
			if (m_instance == null) {
				m_instance = FindObjectOfType<SmokeCurtain> ();

				if (m_instance == null) {
					// AddComponent runs Awake at once on this new active object, so the prefab is
					// loaded before Play can be called.
					m_instance = new GameObject().AddComponent<SmokeCurtain>();
				}
			}

			return m_instance; 
		}
	}

	void Awake() {
		m_smokeCurtainPrefab = Resources.Load("Effects/SmokeCurtain") as GameObject;
	}

	public void Play(Vector3 position) {
		var smokeCurtain = GameObject.Instantiate(m_smokeCurtainPrefab);
		smokeCurtain.transform.position = position;

		Destroy(smokeCurtain, 2f);
	}
}
