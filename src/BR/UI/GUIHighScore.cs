/*
 * Shows a copy of the player's character at a pivot on the high score screen, and moves on to the
 * current mode's game-over screen on continue or cancel. OpenGUI spawns the selected character.
 * InstantiatePlayer parks it out of view with its motor off and its physics frozen. A coroutine
 * one frame later starts its animation and moves it onto the pivot. CloseGUI destroys that copy,
 * so each opening of the screen owns one instance.
 */
using UnityEngine;
using System.Collections;
using Language;
using UI;
using BR.Store;

namespace BR.UI
{
	public class GUIHighScore : GUIBase
	{
        [Header("Serializable Objects")]
        [SerializeField]
        Transform m_pivotCharacter;
        GameObject m_character;

        public void ContinueButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // When the mode is neither Endless nor Mission, -1 stays and is passed to ReplaceUI as
            // it is.
            int screenToGo = -1;
            switch (Configuration.currentGameMode)
            {
                case GameMode.Endless:
                    screenToGo = ConstGUI.gameoverEndless;
                    break;
                case GameMode.Mission:
                    screenToGo = ConstGUI.gameoverMissions;
                    break;
            }

            GUIManager.instance.ReplaceUI(screenToGo);
        }

        public void InstantiatePlayer(CharacterType type)
        {
            // A trySet of 0 shows the selected character; any other value shows the try character,
            // dressed by that set's customization string.
            if (GameRules.current.trySet == 0)
            {//Para personaje normal
                m_character = GameObject.Instantiate(GameObject.FindObjectOfType<PrefabManager>().GetCharacter(type).gameObject);
            }
            else
            {//Para personaje en Tryset
                m_character = GameObject.Instantiate(GameObject.FindObjectOfType<PrefabManager>().GetCharacter(GameRules.current.tryCharacter).gameObject);
                string customizationString = SetManager.Instance.GetCharacterCustomizationString(GameRules.current.trySet);
                m_character.GetComponent<BusRushCharacter>().customization.ChangeByCustomizationString(customizationString);
            }
            // Parked at x = 1000 until WaitPlayAnimation moves it onto the pivot a frame later.
            m_character.transform.position = new Vector3(1000f, 0f, 0f);
            m_character.transform.rotation = m_pivotCharacter.rotation;
            m_character.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
            m_character.GetComponent<Rigidbody>().isKinematic = true;
            StartCoroutine(WaitPlayAnimation());
            FixClothHair(m_character);
        }

        IEnumerator WaitPlayAnimation()
        {
            yield return null;
            // Runs one frame after spawning, so the armature starts its animation before the
            // character appears at the pivot.
            m_character.GetComponentInChildren<CharacterArmature>().PlayRecordAnimation();
            m_character.transform.position = m_pivotCharacter.position;
        }

        void FixClothHair(GameObject character)
        {
            // Only the first Cloth found in the hierarchy is toggled; characters without one are
            // left alone.
            Cloth cloth = character.GetComponentInChildren<Cloth>();
            if (cloth != null)
            {
                cloth.enabled = false;
                cloth.enabled = true;
            }
        }

        public override void OnCancel()
        {
            ContinueButtonOnClick();
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            InstantiatePlayer(BusInventory.Instance.selectedCharacter);
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            if (m_character != null)
            {
                Destroy(m_character);
            }
        }
	}
}
