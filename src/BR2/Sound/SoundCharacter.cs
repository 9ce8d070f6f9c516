using System;
using Bus.DAO;
using UnityEngine;

namespace BR2.Sound
{
	/// <summary>
	/// The character's sounds, on its armature: its own copy of the sound database, which sets replace
	/// clip by clip like BR.SoundManager does with its databases, and the step, jump and crouch events
	/// that the armature's animation events raise for the boards and boots to play their sounds.
	/// </summary>
	public class SoundCharacter : MonoBehaviour
	{
		[SerializeField]
		private SoundDataBase m_defaultSoundDatabase;

		private SoundDataBase m_soundDatabase;

		public event Action onStep;
		public event Action onJump;
		public event Action onCrouch;

		public SoundDataBase soundDatabase
		{
			get { return m_soundDatabase; }
		}

		private void Awake()
		{
			m_soundDatabase = Instantiate(m_defaultSoundDatabase);
		}

		/// <summary>
		/// Clips are merged into the current database by id; ids that are not listed keep their clips.
		/// </summary>
		public void ReplaceSoundDataBase(SoundDataBase soundDataBase)
		{
			if (soundDataBase == null)
				return;

			for (int i = 0; i < soundDataBase.data.Count; i++)
			{
				BR.SoundManager.Instance.ReplaceAudioClip(m_soundDatabase, soundDataBase.data[i]);
			}
		}

		/// <summary>
		/// Rebuilds the database from the default, undoing earlier replacements, then merges soundDataBase.
		/// </summary>
		public void ReplaceDefaultSoundDataBase(SoundDataBase soundDataBase)
		{
			Destroy(m_soundDatabase);
			m_soundDatabase = Instantiate(m_defaultSoundDatabase);
			ReplaceSoundDataBase(soundDataBase);
		}

		// Animation events of the armature.
		public void OnStep()
		{
			if (onStep != null)
				onStep();
		}

		public void OnJump()
		{
			if (onJump != null)
				onJump();
		}

		public void OnCrouch()
		{
			if (onCrouch != null)
				onCrouch();
		}
	}
}
