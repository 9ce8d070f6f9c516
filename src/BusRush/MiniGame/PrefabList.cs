/*
 * Scene-wide catalogue of minigame prefabs, reached through a lazily found singleton. Characters
 * are stored with the customization indices they allow. They come back as fresh instances with a
 * customization string applied, either the player's saved look or a random one. Obstacles,
 * consumables and effects are read from SerializablePrefabList assets, while coins and
 * collectables come from lists on this component. Past the end of its list, each getter returns
 * null instead of an item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BR.Store;

namespace BusRush.MiniGame
{
	public class PrefabList : MonoBehaviour
	{
		static PrefabList _instance = null;

		public static PrefabList instance
		{
			get
			{
				// Searched only while the cached reference compares equal to null, so a destroyed
				// instance is looked up again on the next access.
				if (_instance == null)
				{
					_instance = FindObjectOfType<PrefabList>();
				}
				return _instance;
			}
		}

		[SerializeField]
		List<CharacterObj> _characters;

		List<CharacterObj> characters
		{
			get
			{
				return this._characters;
			}
		}

		[Serializable]
		public class CharacterObj
		{
			[SerializeField]
			public CharacterController character;

			/// <summary>
			/// Allowed customization indices for this character; GetCustomRandom draws every slot
			/// value from this array.
			/// </summary>
			[SerializeField]
			public int[] customIndex;
		}

		public CharacterObj GetCharacter(CharacterType characterType)
		{
			return this.characters.Find(x => x.character.characterType == characterType);
		}
			
		public GameObject GetCharacterUsableDefault()
		{
			GameObject character = null;
			// Roy is used whenever no BusInventory exists; otherwise the inventory's selected
			// character is used.
			CharacterType characterType = CharacterType.Roy;
			if (BusInventory.Instance != null)
			{
				characterType = BusInventory.Instance.selectedCharacter;
			}
			CharacterObj characterObj = this.GetCharacter(characterType);

			CharacterController clone = Instantiate(characterObj.character);
			character = clone.gameObject;
			// The saved customization for this character type is looked up and applied to the
			// clone, leaving the prefab untouched.
			string custom = CharacterCustomizationLite.GetCustomSetting(clone.characterType, clone.characterCustomization.customizationTemplate);
			clone.characterCustomization.ChangeByCustomizationString(custom);
			return character;
		}

		public GameObject GetRandomUsableCharacter(string lastFoodName)
		{
			GameObject character = null;

			CharacterObj characterObj = characters[UnityEngine.Random.Range(0, this.characters.Count)];
			CharacterController clone = Instantiate(characterObj.character);
			character = clone.gameObject;
			clone.characterCustomization.ChangeByCustomizationString(this.GetCustomRandom(characterObj));

			return character;
		}

		/// <summary>
		/// List of customizations per slot, example: H000C001L000B000
		/// </summary>
		/// <returns>string</returns>

		private string GetCustomRandom(CharacterObj characterObj)
		{
			List<int> numbers = new List<int>();

			// 60% Probabilidade de toda a skin ser monocromatica
			if (UnityEngine.Random.Range(0.0f, 100.0f) < 60.0f)
			{
				// One allowed index fills all four slots; for example, customIndex {3, 12} drawing
				// 12 gives H012C012L012B012. In the other branch each slot draws independently, so
				// values may repeat or differ.
				int seed = characterObj.customIndex[UnityEngine.Random.Range(0, characterObj.customIndex.Length)];
				for (int i = 0; i < 4; i++)
				{
					numbers.Add(seed);
				}
			}
			else
			{
				for (int i = 0; i < 4; i++)
				{
					numbers.Add(characterObj.customIndex[UnityEngine.Random.Range(0, characterObj.customIndex.Length)]);
				}
			}

			// Each value is zero-padded to three digits, in the slot order H, C, L, B.
			return string.Format("H{0}C{1}L{2}B{3}", numbers[0].ToString("000"),
				numbers[1].ToString("000"),
				numbers[2].ToString("000"),
				numbers[3].ToString("000"));
		}

		#region obstacles
		[SerializeField]
		SerializablePrefabList _obstacleList;

		public SerializablePrefabList obstacleList
		{
			get => this._obstacleList;
			set => this._obstacleList = value;
		}

		List<GameObject> obstacles
		{
			get => this._obstacleList.objectList;
		}

		public List<GameObject> GetObstacleList()
		{
			return this.obstacles;	
		}

		public GameObject GetObstacle(int index)
		{
			// Clamping to [0, Count] maps negatives to 0 and anything too large to Count, which
			// the check turns into null. With 5 obstacles, -3 gives item 0 and 10 gives null.
			index = Mathf.Clamp(index, 0, this.obstacles.Count);
			return index < this.obstacles.Count ? this.obstacles[index] : null;
		}

		public GameObject GetRandomObstacle()
		{
			// With an empty list, Range(0, 0) returns 0, which fails the check and yields null.
			int index = UnityEngine.Random.Range(0, this.obstacles.Count);
			return index < this.obstacles.Count ? this.obstacles[index] : null;
		}
		#endregion

		#region coin
		[SerializeField]
		List<GameObject> _coins;

		public GameObject GetCoin(int index)
		{
			return index < this._coins.Count ? this._coins[index] : null;
		}
		#endregion

		#region collectables
		[SerializeField]
		List<GameObject> m_collectable;

		public GameObject GetCollectableRandom()
		{
			return m_collectable.Count > 0 ? m_collectable[UnityEngine.Random.Range(0, m_collectable.Count)] : null;
		}
		#endregion

		#region consumables
		[SerializeField]
		SerializablePrefabList _consumableList;

		public SerializablePrefabList consumableList
		{
			get => this._consumableList;
			set => this._consumableList = value;
		}

		List<GameObject> consumable
		{
			get => this._consumableList.objectList;
		}

		public int consumableCount
		{
			get => this.consumable.Count;
		}

		public GameObject GetConsumable(int index)
		{
			return index < this.consumable.Count ? this.consumable[index] : null;
		}
		#endregion

		#region effects
		[SerializeField]
		SerializablePrefabList _effectList;

		public SerializablePrefabList effectList
		{
			get => this._effectList;
			set => this._effectList = value;
		}

		public GameObject GetEffect(int index)
		{
			return index < this._effectList.objectList.Count ? this._effectList.objectList[index] : null;
		}
		#endregion
	}
}
