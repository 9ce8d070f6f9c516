/*
 * Builds the 3D podium for the end of a multiplayer match. A coroutine copies the session's player
 * list and, each frame, spawns a character for every player whose status has reached GameOver. It
 * parents that character to the pivot at the player's position and fills the matching name label
 * and flag. Placed players are dropped from the working copy until none remain.
 */
using UnityEngine;
using BR.Multiplayer;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Bus.DAO;

namespace BR.Multiplayer
{
	public class PodiumController : MonoBehaviour 
	{
		[SerializeField]
		Transform[] m_characterPivots;

		[Header ("PlayersDescription")]
		[SerializeField]
		Text[] m_playerNames;
		[SerializeField]
		Image[] m_flagIcon;

		[SerializeField]
		FlagDataBase m_flagDataBase;

		IEnumerator Start () 
		{
			List<NetworkPlayerInfo> allPlayerInfo = new List<NetworkPlayerInfo> (MultiplayerSessionManager.currentSession.playerList);
			int playersToInitialize = allPlayerInfo.Count;
			do
			{
				// Iterates backwards so RemoveAt does not skip the next entry.
				for (int i = allPlayerInfo.Count - 1; i >= 0; i--)
				{
					// if a player is ready, remove it
					if (allPlayerInfo [i].status == NetworkPlayerStatus.GameOver)
					{
						BusRushCharacter newCharacter = Instantiate (GameRules.current.prefabList.GetCharacter (allPlayerInfo [i].characterType));
						newCharacter.transform.parent = m_characterPivots [allPlayerInfo [i].playerPosition];
						newCharacter.transform.ResetTransformation ();
						// Moved to the UI3D layer and made kinematic so physics does not move the
						// podium figure.
						newCharacter.gameObject.SetLayerRecursive ("UI3D");
						newCharacter.GetComponent<Rigidbody> ().isKinematic = true;

						m_playerNames [allPlayerInfo [i].playerPosition].text = allPlayerInfo [i].playerName;
						m_playerNames [allPlayerInfo [i].playerPosition].gameObject.SetActive (true);
						Image flag = m_flagIcon [allPlayerInfo [i].playerPosition]; 
						flag.transform.parent.gameObject.SetActive (true);
						flag.sprite = m_flagDataBase.GetFlagSprite (allPlayerInfo[i].country);

						if (!string.IsNullOrEmpty (allPlayerInfo [i].playerCustomizationSettings)) {
							newCharacter.customization.ChangeByCustomizationString (allPlayerInfo [i].playerCustomizationSettings);
						}

						// Positions are zero-based, so the animation gets the rank: position 0
						// plays rank 1.
						newCharacter.armature.PlayMultiplayerPositionAnimation(allPlayerInfo [i].playerPosition + 1);

						allPlayerInfo.RemoveAt (i);
						playersToInitialize--;				
					}
				}
				// Waits a frame between scans. With an empty player list the loop runs once and
				// ends, since 0 > 0 fails.
				yield return null;
			}while (playersToInitialize > 0);
		}
	}
}
