/*
 * Reward screen with a character preview, a tickets-then-sets reveal animation and a button that
 * applies a fixed outfit. Awake spawns the character-camera copy, Start hides the use button and
 * caches the Animation, and Focus runs the reveal coroutine. That coroutine uses the cached
 * Animation, so Start must have run first. The use button writes the outfit to FilePlayerPrefs and
 * goes back, passing OnUseButtonClick so the local player's character is rebuilt. OnDestroy
 * removes the camera copy.
 */
using System.Collections;
using System.Collections.Generic;
using BR.Facebook;
using PrinoNex.UNet;
using UI;
using UnityEngine;
using BR.Multiplayer;
using BR.Store;

namespace BR.UI
{
    public class GUIConnected : GUIBase
    {
        [SerializeField]
        private GameObject m_characterCamera;

        [SerializeField]
        private GameObject m_ticketsContainer;
        [SerializeField]
        private GameObject m_setsContainer;

        [SerializeField]
        private ParticleSystem m_particles;

        [SerializeField]
        private GameObject m_buttonUse;

        private GameObject m_characterCameraInstance;

        private Animation m_animation;

        protected override void Awake()
        {
            base.Awake();
            // The copy is spawned without a parent at a fixed world point, so it is not destroyed
            // along with this screen, and OnDestroy has to remove it.
            this.m_characterCameraInstance = UnityEngine.Object.Instantiate<GameObject>(this.m_characterCamera, new Vector3(-200f, 1100f, 0f), Quaternion.identity);
            BusRushCharacter[] componentsInChildren = this.m_characterCameraInstance.GetComponentsInChildren<BusRushCharacter>();
            foreach (BusRushCharacter busRushCharacter in componentsInChildren)
            {
                busRushCharacter.transform.localRotation = Quaternion.identity;
                if(busRushCharacter.characterType == CharacterType.Roy)
                    busRushCharacter.armature.animator.Play("idle-tipito02");
            }
        }

        protected override void Start()
        {
            base.Start();
            this.m_buttonUse.SetActive(false);
            m_animation = this.GetComponent<Animation>();
        }

        public void UseButtonOnClick()
        {
            CharacterType currentCharacter = BR.Store.BusInventory.Instance.selectedCharacter;
            // The key is the enum name plus "Customization", e.g. CharacterType.Katie gives
            // "KatieCustomization". Characters outside the six listed cases leave their stored
            // value unchanged.
            string charKey = currentCharacter.ToString() + "Customization";

            switch (currentCharacter)
            {
                case CharacterType.Roy:
                case CharacterType.Darryl:
                case CharacterType.Shen:
                    FilePlayerPrefs.SetString(charKey, "H015C015L015B015");
                    break;
                case CharacterType.Katie:
                case CharacterType.Zoey:
                case CharacterType.Ada:
                    FilePlayerPrefs.SetString(charKey, "H016C016L016B016");
                    break;
                default:
                    break;
            }

            GUIManager.instance.BackUI(this.OnUseButtonClick, false);
        }

        private void OnUseButtonClick()
        {
            // Rebuilds only objects tagged Player that carry a BusRushCharacter and either have no
            // MultiplayerSpeedMultiplier or have one whose clientId is the local client's.
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {                
                BusRushCharacter pCharacter = players[i].GetComponent<BusRushCharacter>();
                if (players[i] != null && pCharacter != null)
                {
                    MultiplayerSpeedMultiplier pMspm = players[i].GetComponent<MultiplayerSpeedMultiplier>();
                    //Only local character should use the multiplayer customization
                    if (pMspm == null || pMspm.clientId == UNetwork.current.localClientId)
                    {
                        pCharacter.customization.BuildCharacter();
                    }
                }
            }
        }

        public override void Focus()
        {
            base.Focus();
            StartCoroutine(OpenAnimation());
        }

        private IEnumerator OpenAnimation()
        {
            this.ShowTickets();
            // The tickets play alone for 1.7 seconds before the sets transition begins, so the use
            // button appears about 1.95 seconds after Focus.
            yield return new WaitForSeconds(1.7f);
            StartCoroutine(this.ShowSets());
        }

        private void ShowTickets()
        {
            m_ticketsContainer.SetActive(true);

            string clipName = "GUI_facebook_connect_tickets_container_01_intro";
            m_animation.Play(clipName);
        }

        private IEnumerator ShowSets()
        {
            string clipName = "GUI_facebook_connect_tickets_container_02_trans";
            m_animation.Play(clipName);
            this.m_particles.Play();

            // The tickets container is hidden 0.25 seconds into the transition clip. The sets clip
            // then plays, and the use button hidden in Start is shown.
            yield return new WaitForSeconds(0.25f);
            this.m_ticketsContainer.SetActive(false);
            string clipNameSets = "GUI_facebook_connect_sets_container_01_in";
            m_animation.Play(clipNameSets);

            m_buttonUse.SetActive(true);
            m_buttonUse.GetComponent<Animator>().Play("Show");
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(null);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(this.m_characterCameraInstance != null)
                Destroy(m_characterCameraInstance);
        }
    }
}
