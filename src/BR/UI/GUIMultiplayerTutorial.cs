/*
 * Runs a three-tap multiplayer tutorial. Start spawns a scene prefab high above the origin, which
 * is destroyed along with the GUI, and triggers the first step. Each later tap advances
 * m_numberTaps. Input is switched off at every step and is switched back on only by the callback
 * passed to the animation coroutine.
 */
using UnityEngine;
using UI;


namespace BR.UI
{
    public class GUIMultiplayerTutorial : GUIBase
    {
        [SerializeField]
        GameObject m_prefabScene;

        [SerializeField]
        Animation m_interfaceAnimation;

        [SerializeField]
        Animation[] m_pickupsBoxsAnimation;

        [SerializeField]
        Animation m_pickupButtonAnimation;

        GameObject m_instancePrefabScene;
        int m_numberTaps;

        protected override void Start()
        {
            base.Start();
            m_instancePrefabScene = Instantiate(m_prefabScene, new Vector3(0, 1000, 0), Quaternion.identity);
            FinishTutorialOnClick();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Destroy(m_instancePrefabScene);
        }

        public void FinishTutorialOnClick()
        {
            inputActive = false;
            // Tap 0 plays the first clip and then the pickup box animations. Tap 1 plays the
            // second clip and then the pickup button. Tap 2 replaces the UI, and further taps do
            // nothing but still count.
            switch (m_numberTaps)
            {
                case 0:
                    StartCoroutine(m_interfaceAnimation.Play("MultiplayerTutorial01", false, () =>
                    {
                        inputActive = true;
                        foreach (Animation pickupBoxAnimation in m_pickupsBoxsAnimation)
                        {
                            pickupBoxAnimation.Play();
                        }
                    }));   
                    break;
                case 1:
                    StartCoroutine(m_interfaceAnimation.Play("MultiplayerTutorial02", false, () =>
                    {
                        m_pickupButtonAnimation.Play();
                        inputActive = true;
                    }));
                    break;
                case 2:
                    GUIManager.instance.ReplaceUI(24);
                    break;
                default:
                    break;
            }
            m_numberTaps++;
        }
    }
}
