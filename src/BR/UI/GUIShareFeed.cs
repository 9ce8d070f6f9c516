/*
 * Share screen that posts the player's typed message, alone or with an image, through
 * BusFacebookManager. Start reads an optional callback and, when the extras hold a "texture",
 * shows it in front of a white background of the same size. Both share paths go back one UI once
 * the request finishes. From the BackUI callback they broadcast the Share result and open a
 * generic popup with a success or failure text. Cancel goes back and passes the stored callback.
 */
using BR.Facebook;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIShareFeed : GUIBase
    {
        private System.Action m_callback;
        private Animation m_animation;

        [SerializeField]
        private InputField m_message;

        [SerializeField]
        private Image image;

        [SerializeField]
        private Image m_bg;

        private Texture2D m_texture;

        protected override void Awake()
        {
            base.Awake();
            // The Animation is cached in Awake so that Focus can play the intro clip.
            m_animation = this.GetComponent<Animation>();
        }

        protected override void Start()
        {
            base.Start();

            m_callback = this.GetObjectExtra<System.Action>("callback");

            if (this.datasExtra.ContainsKey("texture"))
            {
                m_texture = this.GetObjectExtra<Texture2D>("texture");
                // The sprite covers the full texture rect with its pivot at (0,0), and
                // preserveAspect keeps the image's ratio.
                image.sprite = UnityEngine.Sprite.Create(m_texture, new Rect(0.0f, 0.0f, m_texture.width, m_texture.height), new Vector2(0.0f, 0.0f));
                image.preserveAspect = true;

                //Background
                Texture2D bg = new Texture2D(m_texture.width, m_texture.height);
                // Color.white is opaque. The background texture has exactly the image's size, so
                // with preserveAspect it takes the same shape as the image.
                Color whiteAlpha = Color.white;
                Color[] cols = bg.GetPixels();
                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i] = whiteAlpha;
                }

                bg.SetPixels(cols);
                bg.Apply();
                m_bg.sprite = UnityEngine.Sprite.Create(bg, new Rect(0.0f, 0.0f, bg.width, bg.height), new Vector2(0.0f, 0.0f));
                m_bg.preserveAspect = true;
            }
        }

        public override void Focus()
        {
            base.Focus();
            m_animation.Play("GUI_facebook_share_feed");
        }

        public void ShareButtonOnClick()
        {
            // Sends only the message text; the popup shown afterwards depends on the result passed
            // back.
            BusFacebookManager.Instance.PublishFeed(m_message.text, delegate(bool result)
            {
                GUIManager.instance.BackUI(delegate()
                {
                    if (result)
                    {
                        Messenger.Broadcast(BusEvent.FacebookEvents.Share, true);
                        this.ShowGUIShareFacebookSuccess();
                    }else
                    {
                        Messenger.Broadcast(BusEvent.FacebookEvents.Share, false);
                        this.ShowGUIShareFacebookFailed();
                    }
                });
            });
        }

        public void ShareImageButtonOnClick()
        {
            // Runs only when Start received a texture, and only once, because inputActive is
            // cleared before the request.
            if (m_texture != null)
            {
                if (inputActive) {
                    inputActive = false;

                    // Create byte array and send multipart form data
                    WWWForm form = new WWWForm();
                    // The texture is sent as PNG bytes in a multipart form field named "image".
                    byte[] dataBytes = this.m_texture.EncodeToPNG();
                    form.AddBinaryData("image", dataBytes, "BusRush2.png");

                    BusFacebookManager.Instance.PublishPhoto(m_message.text, form, delegate (bool result) {
                        GUIManager.instance.BackUI(delegate () {
                            if (result) {
                                // Mission and endless rules both log mode 0, and anything else
                                // logs mode 1. Each case also picks the UI index later passed to
                                // DestroyUntilUI.
                                int parentPopupIndex = -1;
                                if (MissionGameRules.current != null) {
                                    AnalyticsEventSender.Instance.LogEvent("share", "mode", 0);
                                    parentPopupIndex = 17;
                                } else if (EndlessGameRules.current != null) {
                                    AnalyticsEventSender.Instance.LogEvent("share", "mode", 0);
                                    parentPopupIndex = 16;
                                } else {
                                    AnalyticsEventSender.Instance.LogEvent("share", "mode", 1);
                                    parentPopupIndex = 18;
                                }

                                Messenger.Broadcast(BusEvent.FacebookEvents.Share, true);
                                // When the success popup's callback runs, a gradient is shown. Its
                                // callback calls DestroyUntilUI with parentPopupIndex, and
                                // ContinueGradient runs from that call's callback.
                                this.ShowGUIShareFacebookSuccess(delegate {
                                    if (parentPopupIndex > -1) {
                                        GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, delegate {
                                            GUIManager.instance.DestroyUntilUI(parentPopupIndex, delegate {
                                                GUIGradient.ContinueGradient();
                                            }, true);
                                        });
                                    }
                                });
                            } else {
                                Messenger.Broadcast(BusEvent.FacebookEvents.Share, false);
                                this.ShowGUIShareFacebookFailed();
                            }
                        });
                    });
                }
            }
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(m_callback);
        }

        private void ShowGUIShareFacebookSuccess(System.Action callback = null)
        {
            GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, new object[]
                    {
                        "index", ConstGUI.PopupGeneric.acceptNoTitleFacebook
                    });
            // PutExtra targets GUIManager.instance.currentGUI, so it relies on ShowPopup having
            // just made the popup current. The callback is passed even when it is null.
            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[]
                    {
                        "descriptionId", "shared_facebook_success_lbl",
                        "callback", callback
                    });
        }

        private void ShowGUIShareFacebookFailed()
        {
            GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, new object[]
                    {
                        "index", ConstGUI.PopupGeneric.acceptNoTitleFacebook
                    });
            // Uses the same popup as on success, but with the failure text and no callback.
            GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[]
                    {
                        "descriptionId", "shared_facebook_failed_lbl"
                    });
        }
    }
}
