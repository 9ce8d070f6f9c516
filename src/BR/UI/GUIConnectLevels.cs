/*
 * Screen that asks the player to log in through BusFacebookManager and plays its intro clip when
 * focused. Start reads an optional "callback" action from the screen's extras. Cancelling goes
 * back one UI and passes that callback along, while a failed login goes back without it.
 */
using BR.Facebook;
using BR.Multiplayer;
using UI;
using UnityEngine;
using Facebook;

namespace BR.UI
{
    public class GUIConnectLevels : GUIBase
    {
        private System.Action m_callback;
        private Animation m_animation;

        protected override void Awake()
        {
            base.Awake();
            m_animation = this.GetComponent<Animation>();
        }

        protected override void Start()
        {
            base.Start();

            this.m_callback = base.GetObjectExtra<System.Action>("callback");
        }

        public override void Focus()
        {
            base.Focus();
            m_animation.Play("GUI_facebook_connect_levels");
        }

        public void ConnectButtonOnClick()
        {
            // The first click clears inputActive, so later clicks do nothing while the login
            // request is pending.
            if (inputActive)
            {
                inputActive = false;
                BusFacebookManager.Instance.Login(delegate(bool success)
                {
                    if (!success)
                    {
                        GUIManager.instance.BackUI();
                    }
                });
            }
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(this.m_callback);
        }
    }
}
