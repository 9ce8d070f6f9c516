/*
 * Keeps a stack of game states in static fields, with the current state on top. ChangeGameState
 * pushes a new state and Back pops a Paused or Tutorial state, and each raises GameStateChanged
 * with the old and new state. Neither method does anything while the event has no subscribers.
 * Awake must run first because it creates and seeds the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BusRush.MiniGame
{
    public class GameStateManager : MonoBehaviour
    {
        private static GameStateManager _instance;
        [SerializeField]
        private GameState _currState;

        public static GameStateManager instance => _instance;
        /// <summary>
        /// Returns the second-from-top entry. With a single entry it returns that entry, and with
        /// no stack it falls back to MainMenu.
        /// </summary>
        public GameState previous => _stateStack != null ? (_stateStack.Count > 1 ? _stateStack[_stateStack.Count - 2] : (_stateStack.Count > 0 ? _stateStack[_stateStack.Count - 1] : GameState.MainMenu)) : GameState.MainMenu;
        public GameState state => _stateStack != null ? (_stateStack.Count > 0 ? _stateStack[_stateStack.Count - 1] : GameState.MainMenu) : GameState.MainMenu;

        public static event GameStateChangedDelegate GameStateChanged;

        private static List<GameState> _stateStack;

        private void Awake()
        {
            // A later copy removes only this component, not its GameObject, and leaves the shared
            // stack untouched.
            if (_instance)
            {
                Destroy(this);
                return;
            }
            _instance = this;

            // The stack is static, so it is rebuilt here. The seeded None gives the first
            // ChangeGameState an entry at Count - 2 to report as the old state.
            _stateStack = new List<GameState>();
            _stateStack.Add(GameState.None);
        }

        public static void Back()
        {
            if (GameStateChanged != null)
            {
                // Only these overlay states are popped; for any other top state the stack stays as
                // it is.
                if (_stateStack[_stateStack.Count - 1] == GameState.Paused
                   || _stateStack[_stateStack.Count - 1] == GameState.Tutorial)
                {
                    GameStateChanged(_stateStack[_stateStack.Count - 1], _stateStack[_stateStack.Count - 2], null);
                    _stateStack.RemoveAt(_stateStack.Count - 1);
                }
            }
        }

        /// <summary>
        /// Every rate seconds of unscaled time, averages frames per second, then picks quality
        /// level 0 below 30 FPS and level 1 otherwise. Example: 45 frames over 1.5 s gives 30,
        /// which keeps level 1.
        /// </summary>
        IEnumerator CheckFPS(float rate)
        {
            float elapsed = 0f, frames = 0;
            float avgFPS = 0;
            while (true)
            {
                yield return null;
                frames += 1;
                elapsed += Time.unscaledDeltaTime;

                if (elapsed >= rate)
                {
                    avgFPS = frames / elapsed;

                    if (avgFPS < 30)
                    {
                        if (QualitySettings.GetQualityLevel() != 0)
                            QualitySettings.SetQualityLevel(0);
                    }
                    else
                    {
                        if (QualitySettings.GetQualityLevel() != 1)
                            QualitySettings.SetQualityLevel(1);
                    }

                    elapsed = 0;
                    frames = 0;
                }
            }
        }

        public void ChangeGameState(GameState newState, Action callback = null)
        {
            if (GameStateChanged != null)
            {
                // A request for the state already on top is ignored, so repeated calls neither
                // grow the stack nor raise the event again.
                if (_stateStack[_stateStack.Count - 1] != newState)
                {
                    _currState = newState;
                    _stateStack.Add(newState);

                    GameStateChanged(_stateStack[_stateStack.Count - 2], newState, callback);
                }
            }
        }
    }
}
