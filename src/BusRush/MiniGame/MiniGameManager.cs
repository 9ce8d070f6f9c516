using UnityEngine;

namespace BusRush.MiniGame
{
	/// <summary>
	/// Delegado para el evento que se llama cuando cambia el estado del juego
	/// </summary>
	/// <param name="prevState">Previous game state.</param>
	/// <param name="newState">New game state.</param>
	public delegate void GameStateChangedDelegate(GameState prevState, GameState newState, System.Action callback = null);
}
