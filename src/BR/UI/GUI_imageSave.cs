/*
 * Saves a screenshot passed in as the "texture" extra as a PNG, previews it, and lets the player
 * share it through the native share sheet or, when Facebook is active, through a Facebook popup.
 * Both share buttons consume inputActive, so repeat taps are ignored. After a native share,
 * m_pause arms OnApplicationPause to fade out and unwind the GUI stack back to a game-over screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BR.Facebook;
using Facebook;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using BR;
using AlbeTix;

namespace BR.UI
{
    public class GUI_imageSave : GUIBase
    {
        /// <summary>
        /// Localized text whose id is switched per game mode to build the share description.
        /// </summary>
        [SerializeField] private Language.Components.StringTMSettings text;
        [SerializeField] GameObject m_facebookShareButton;
        [SerializeField] RawImage m_image = null;
        /// <summary>
        /// Fixed file path, so each capture overwrites the previous Screenshot.png.
        /// </summary>
        string m_path;
        /// <summary>
        /// Set once the native share is launched and cleared in OnApplicationPause, so the return
        /// to the game-over screen happens once per share.
        /// </summary>
        bool m_pause;
        Texture2D m_texture;

        void Start()
        {
            m_pause = false;
            m_path = Application.persistentDataPath + "/Screenshot.png";

            // Without this extra, no file is written and the preview stays empty; the Facebook
            // button is still configured.
            if (datasExtra.ContainsKey("texture"))
            {
                m_texture = GetObjectExtra<Texture2D>("texture", null);
                System.IO.File.WriteAllBytes(m_path, m_texture.EncodeToPNG());
                Debug.Log(string.Format("Took screenshot to: {0}", m_path));
                m_image.texture = m_texture;
            }
            
            m_facebookShareButton.SetActive(BusFacebookManager.isFacebookActive);
        }

        public void ShareImage()
        {
            if (inputActive)
            {
                inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();
                StartCoroutine(CheckImage());
            }
        }

        IEnumerator CheckImage()
        {
            while (!System.IO.File.Exists(m_path)) yield return null;
            string descrip = string.Empty;
            // The mode is chosen by which rules singleton is live: missions first, then endless,
            // else multiplayer. Analytics logs mode 0 for the first two and 1 for multiplayer.
            if (MissionGameRules.current != null)
            {
                this.text.SetIdString("gui_gameovermissions_sharedescription");
                // Fills the format with the level number and the progress truncated to int (73.9
                // becomes 73), then turns literal backslash-n pairs from the localized text into
                // real line breaks.
                descrip = string.Format(this.text.textCached,
                                        MissionGameRules.current.currentLevel.levelNumber,
                                        (int)MissionGameRules.current.currentLevel.progress)
                                         .Replace("\\n", "\n");
                AnalyticsEventSender.Instance.LogEvent("share", "mode", 0);
            }
            else if (EndlessGameRules.current != null)
            {
                // Distance is truncated to int, so 1523.7 gives 1523.
                this.text.SetIdString("gui_gameoverendless_sharedescription", (int)GameRules.current.character.currentDistance);
                descrip = string.Format(this.text.textCached, (int)GameRules.current.character.currentDistance).Replace("\\n", "\n");
                AnalyticsEventSender.Instance.LogEvent("share", "mode", 0);
            }
            else
            {
                this.text.SetIdString("gui_gameovermultiplayer_sharedescription");
                descrip = this.text.textCached;
                AnalyticsEventSender.Instance.LogEvent("share", "mode", 1);
            }
            NativeShare.Share(descrip, m_path, string.Empty, string.Empty, "image/png", true, string.Empty);
            m_pause = true;
        }

        void OnApplicationPause()
        {
            if (m_pause)
            {
                // Fades out, then destroys the GUIs above the first game-over screen found, trying
                // ids 16, 17 and 18 in that order, and resumes the fade once done. If none is
                // present, it only logs an exception and ContinueGradient is not called.
                GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, () =>
                {
                    if (GUIManager.instance.Contains(16))
                    {
                        GUIManager.instance.DestroyUntilUI(16, () =>
                        {
                            GUIGradient.ContinueGradient();
                        }, false);
                    }
                    else if (GUIManager.instance.Contains(17))
                    {
                        GUIManager.instance.DestroyUntilUI(17, () =>
                        {
                            GUIGradient.ContinueGradient();
                        }, false);
                    }
                    else if (GUIManager.instance.Contains(18))
                    {
                        GUIManager.instance.DestroyUntilUI(18, () =>
                        {
                            GUIGradient.ContinueGradient();
                        }, false);
                    }
                    else
                    {
                        Debug.LogException(new Exception("There is no Game over gui to show"));
                    }
                });

                m_pause = false;
            }
        }

        public void BackUI()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(null, false);
        }

        public override void OnCancel()
        {
            base.OnCancel();
            BackUI();
        }

        public void ShareImageFBButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;
                // A logged-in player gets popup 36, and the captured texture is handed to it as an
                // extra.
                if (Singleton<FacebookManagerBase<BusUserData>>.Instance.isPlayerLogged)
                {
                    GUIManager.instance.ShowPopup(36, "index", 3);
                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "texture", m_texture);
                }
                else
                {
                    // If login succeeds and LoginOnce returned true, the click is replayed so the
                    // popup opens; otherwise input is only re-enabled.
                    bool m_isFirstFacebookLogin = !BusFacebookManager.LoginOnce();
                    Singleton<FacebookManagerBase<BusUserData>>.Instance.Login(success =>
                    {
                        inputActive = true;
                        if (success && !m_isFirstFacebookLogin)
                        {
                            ShareImageFBButtonOnClick();
                        }
                    });
                }
            }
        }
    }
}
