/*
 * Pause screen for endless runs. On start it sets the sound and music toggles from SoundManager.
 * Resume and OnCancel broadcast GameResumed and switch the GUI back. Restart and Home broadcast
 * GameAborted and hand the GUI and scene switch to a callback passed to BxAds.OnLose. Once the
 * basic tutorial is completed, they also log an "endless" analytics event built from
 * EndlessGameRules.current. Opening the screen calls BxAds.OnExitIngame and plays the main-menu
 * music.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI {
    public class GUIPauseEndless : global::UI.GUIBase {

        [SerializeField]
        private Toggle m_sfx;
        [SerializeField]
        private Toggle m_music;

        private bool m_pressBtnRestart = false;

        protected override void Start() {
            base.Start();
            // With no SoundManager present, each toggle keeps its serialized state instead of
            // being overwritten.
            m_sfx.isOn = SoundManager.Instance != null ? SoundManager.Instance.sfxEnabled : m_sfx.isOn;
            m_music.isOn = SoundManager.Instance != null ? SoundManager.Instance.musicEnabled : m_music.isOn;
        }



        public void Resume() {
            SoundManager.Instance.PlayButtonGeneric();
            global::UI.GUIManager.instance.ChangeUI(33, "timeScale", 0f, "time", 1f);
            // Undoes the OnExitIngame call made in OpenGUI when the pause screen opened.
            AlbeTix.BxAds.instance.OnEnterIngame();
            Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameResumed);
        }

        public void Restart() {
            SoundManager.Instance.PlayButtonGeneric();
            Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameAborted);

            m_pressBtnRestart = true;
            // The GUI swap runs inside this callback, so its timing is up to OnLose; the analytics
            // code below does not wait for it.
            AlbeTix.BxAds.instance.OnLose(() => {
                // The scene name passed is the current game mode's scene rather than "Home", which
                // is what separates Restart from Home.
                global::UI.GUIManager.instance.ShowGUIIndependent(34
                    , () => {
                        global::UI.GUIManager.instance.DestroyGUI(12);
                        global::UI.GUIManager.instance.DestroyGUI(21);
                    }
                    , new Dictionary<object, object>() { { "gui", 21 }, { "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode) } });
            });

            // Analytics are skipped until the basic tutorial phase has reached Completed.
            if (Configuration.lastCompletedBasicTutorialPhase >= TutorialPhase.Completed) {
                EndlessGameRules egr = EndlessGameRules.current;

                // The (int) casts drop any fraction, so a floating distance of 152.9 is logged as
                // 152.
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    {"action", "restarted" },
                    {"score", (int)egr.character.currentDistance },
                    {"coins", (int)egr.coinValue },
                    {"gems", (int)egr.premiumCoin },
                    {"boads_used", (int)egr.boardsUsed },
                };

                // Only Coins and RewardedAd revives add a parameter; any other revive type leaves
                // parameterName empty and is skipped.
                foreach (var item in egr.reviveStats) {
                    string parameterName = string.Empty;
                    switch (item.reviveType) {
                        case ReviveType.Coins:
                            parameterName = "revive_virtualCurrency";
                            break;
                        case ReviveType.RewardedAd:
                            parameterName = "revive_rewardedAd";
                            break;
                        default:
                            break;
                    }
                    if (!string.IsNullOrEmpty(parameterName)) {
                        parameters.Add(parameterName, item.numberRevive);
                    }
                }

                // time_played is read only when the deferred callback runs after WaitAndCall's 0.1
                // delay, so it takes gameTimeFinal at that moment rather than at the button press.
                // The callback adds it to the captured parameters and then sends the event.
                this.WaitAndCall(() => {
                    parameters.Add("time_played", (int)egr.gameTimeFinal);
                    AnalyticsEventSender.Instance.LogEvent("endless", parameters);
                }, 0.1f, false);
            }

            AlbeTix.BxAds.instance.OnEnterIngame();
        }

        public void Home() {
            SoundManager.Instance.PlayButtonGeneric();
            Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameAborted);

            AlbeTix.BxAds.instance.OnLose(() => {
                // Home destroys the same two GUIs as Restart but passes "Home" as the scene name
                // and sets isReplaceBeforeChangeScene.
                global::UI.GUIManager.instance.ShowGUIIndependent(34
                    , () => {
                        global::UI.GUIManager.instance.DestroyGUI(12);
                        global::UI.GUIManager.instance.DestroyGUI(21);
                    }
                    , new Dictionary<object, object>() { { "gui", 1 }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
            });

            if (Configuration.lastCompletedBasicTutorialPhase >= TutorialPhase.Completed) {
                EndlessGameRules egr = EndlessGameRules.current;

                // Same event layout as Restart, with action "left" instead of "restarted".
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    {"action", "left" },
                    {"score", (int)egr.character.currentDistance },
                    {"coins", (int)egr.coinValue },
                    {"gems", (int)egr.premiumCoin },
                    {"boads_used", (int)egr.boardsUsed },
                };

                foreach (var item in egr.reviveStats) {
                    string parameterName = string.Empty;
                    switch (item.reviveType) {
                        case ReviveType.Coins:
                            parameterName = "revive_virtualCurrency";
                            break;
                        case ReviveType.RewardedAd:
                            parameterName = "revive_rewardedAd";
                            break;
                        default:
                            break;
                    }
                    if (!string.IsNullOrEmpty(parameterName)) {
                        parameters.Add(parameterName, item.numberRevive);
                    }
                }

                this.WaitAndCall(() => {
                    parameters.Add("time_played", (int)egr.gameTimeFinal);
                    AnalyticsEventSender.Instance.LogEvent("endless", parameters);
                }, 0.1f, false);
            }
        }

        /// <summary>
        /// Writes straight to SoundManager.musicEnabled, the same flag Start reads back into the
        /// toggle.
        /// </summary>
        public void OnToggleMusic(bool value) {
            SoundManager.Instance.PlayButtonGeneric();
            if (SoundManager.Instance != null) {
                SoundManager.Instance.musicEnabled = value;
            }
        }

        public void OnToggleSFX(bool value) {
            SoundManager.Instance.PlayButtonGeneric();
            if (SoundManager.Instance != null) {
                SoundManager.Instance.sfxEnabled = value;
            }
        }

        /// <summary>
        /// The cancel input behaves exactly like the Resume button.
        /// </summary>
        public override void OnCancel() {
            Resume();
        }

        /// <summary>
        /// Ad state leaves in-game mode while paused, and Resume or Restart switches it back
        /// through OnEnterIngame.
        /// </summary>
        public override void OpenGUI() {
            base.OpenGUI();
            
            AlbeTix.BxAds.instance.OnExitIngame();
            SoundManager.Instance.PlayMainMenu();
        }

        public override void CloseGUI() {
            base.CloseGUI();
        }
    }
}
