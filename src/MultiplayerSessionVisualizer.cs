/*
 * Draws a full-screen debug window for the current multiplayer session. It shows the game state,
 * the player count and each player's index, id, position and status, or a notice when no session
 * exists.
 */
using UnityEngine;
using BR.Multiplayer;

public class MultiplayerSessionVisualizer : MonoBehaviour {

	private void OnGUI()
	{
		var aspectRatio = Screen.height / Globals.SCREEN_HEIGHT;

		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width * 1.0f, Screen.height * 1.0f), 
		                    "GameSession", 
		                    GUI.skin.window);

		GUIStyle mystyle = new GUIStyle(GUI.skin.GetStyle ("Label"));
		// The font size scales with screen height relative to Globals.SCREEN_HEIGHT: a ratio of 2
		// gives 32.
		mystyle.fontSize = (int)(16f * aspectRatio);

		// Checked on every call, because OnGUI runs repeatedly and the session may appear or
		// disappear between frames.
		if(MultiplayerSessionManager.currentSession != null)
		{
			GUILayout.Label("Session Setted");
			GUILayout.Label("-------------------------");
			GUILayout.Label("GameInfo");
			GUILayout.Label(string.Format("State: {0}", MultiplayerSessionManager.currentSession.networkGameInfo.state));

			GUILayout.Label("-------------------------");

			GUILayout.Label(string.Format("Players: {0}", MultiplayerSessionManager.currentSession.playerList.Count));

			foreach (var player in MultiplayerSessionManager.currentSession.playerList) {
				GUILayout.Label("-------------------------");

				GUILayout.Label(string.Format("Player: {0}", player.playerIndex ));
				GUILayout.Label(string.Format("ID: {0}", player.id ));
				GUILayout.Label(string.Format("Position: {0}", player.playerPosition ));
				GUILayout.Label(string.Format("Status: {0}", player.status ));
			}
				
		}
		else
		{
			GUILayout.Label("Session Not Initialized");
		}
		GUILayout.EndArea();
	}

}
