/*
 * Picks a GameObject from a serialized list by weighted chance, after first passing a global
 * chance roll. GetElement and GetElementIndex share one cumulative weight table (m_chances) and
 * its total (m_maxChance). The table is built lazily on the first pick that passes the global roll
 * and is cleared by RemoveElement so it gets rebuilt. GetElementIndexIncremental instead cycles
 * through indices in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BR.Utils
{


	public class RandomGameObjectGetter : MonoBehaviour {

		[System.Serializable]
		public class GameObjectChanceElement{
			[SerializeField] GameObject m_gameObject;
			public GameObject gameObject{get{ return m_gameObject; } }
			[SerializeField, Range(0f, 1f)] float m_chance;
			/// <summary>
			/// Clamped again on read, so a serialized value outside 0..1 still counts as 0..1.
			/// </summary>
			public float chance{get{ return Mathf.Clamp01(m_chance); } }
		}


		[SerializeField, Range(0f, 1f)] float m_globalChance;
		[SerializeField] List<GameObjectChanceElement> m_elements;
		public List<GameObjectChanceElement> elements { get {return m_elements; } }

		[System.NonSerialized] float[] m_chances;
		[System.NonSerialized] float m_maxChance;

		public bool RemoveElement(int index){
			if(index< m_elements.Count){
				m_elements.RemoveAt(index);
				// Clearing the cache makes the next weighted pick rebuild the table from the
				// remaining elements.
				m_chances =  null;
				m_maxChance = 0;
				return true;
			}
			return false;
		}

		public GameObject GetElement(){
			// The global roll comes first: with m_globalChance 0.5, about half of calls return
			// null before any weight is looked at.
			if(m_elements!=null && m_elements.Count>0 && Random.value <= m_globalChance){
				
				if(m_chances == null || m_chances.Length<1){
					m_chances = new float[m_elements.Count];
					m_maxChance = 0;
					for(int i=0; i<m_elements.Count; i++){
						// Running sum: weights 0.2, 0.5, 0.3 give table [0.2, 0.7, 1.0] and
						// m_maxChance 1.0.
						m_chances [i] = m_maxChance + m_elements [i].chance;
						m_maxChance += m_elements [i].chance;
					}
				}

				// Scaling by the total means the weights need not sum to 1; with the table above a
				// roll of 0.6 falls at index 1.
				float rValue = Random.value * m_maxChance;
				for(int i=0; i<m_elements.Count; i++){
					if(rValue<= m_chances[i]){
						return m_elements [i].gameObject;
					}
				}
			}
			return null;
		}

		public GameObject GetElement(int index){
			if (m_elements != null && index >= 0 && (m_elements.Count > index)) {
				return m_elements [index].gameObject;
			}
			return null;
		}

		/// <summary>
		/// Same selection as GetElement but returns the index, or -1 when the global roll fails.
		/// </summary>
		public int GetElementIndex(){
			if(m_elements!=null && m_elements.Count>0 && Random.value <= m_globalChance){

				if(m_chances == null || m_chances.Length<1){
					m_chances = new float[m_elements.Count];
					m_maxChance = 0;
					for(int i=0; i<m_elements.Count; i++){
						m_chances [i] = m_maxChance + m_elements [i].chance;
						m_maxChance += m_elements [i].chance;
					}
				}

				float rValue = Random.value * m_maxChance;
				for(int i=0; i<m_elements.Count; i++){
					if(rValue<= m_chances[i]){
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Static, so one counter is shared by every instance, and it starts at -1.
		/// </summary>
		static int index = -1;

		public int GetElementIndexIncremental(){
			if(m_elements!=null && m_elements.Count>0 ){

				// Advances and wraps to 0 past the last element; with a null or empty list the
				// current value is returned unchanged.
				index++;
				if(index>=m_elements.Count){
					index = 0;
				}
			}
			return index;

		}



	}

}
