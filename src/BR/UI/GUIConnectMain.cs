/*
 * Login screen that also shows a character preview. Start spawns a copy of the character-camera
 * prefab at a fixed world point, builds each character's customization and removes scene shadows,
 * and OnDestroy removes that copy again. The connect button starts a login only once and goes back
 * only if the login fails. Cancel plays the button sound and goes back.
 */
using BR.Facebook;
using BR.Multiplayer;
using UI;
using UnityEngine;
using Facebook;

namespace BR.UI
{
    public class GUIConnectMain : GUIBase
    {
        [SerializeField]
        private GameObject m_characterCamera;

        [SerializeField]
        private Material m_flatMaterial;

        private GameObject m_characterCameraInstance;

        protected override void Start()
        {
            base.Start();
            this.m_characterCameraInstance = UnityEngine.Object.Instantiate<GameObject>(this.m_characterCamera, new Vector3(-600f, 1100f, 0f), Quaternion.identity);
            BusRushCharacter[] componentsInChildren = this.m_characterCameraInstance.GetComponentsInChildren<BusRushCharacter>();
            foreach (BusRushCharacter busRushCharacter in componentsInChildren)
            {
                busRushCharacter.transform.localRotation = Quaternion.identity;
                busRushCharacter.customization.BuildCharacter();

                if(busRushCharacter.characterType == CharacterType.Roy)
                    busRushCharacter.armature.animator.Play("idle-tipito02");

                // FindObjectOfType searches the whole scene, not only the spawned copy, and runs
                // once per character. DestroyImmediate removes the shadow it finds at once, so the
                // next pass finds another shadow or none.
                CharacterShadow characterShadow = FindObjectOfType<CharacterShadow>();
                if (characterShadow != null)
                {
                    DestroyImmediate(characterShadow.gameObject);
                }
            }
        }

        public void ConnectButtonOnClick()
        {
            if (inputActive)
            {
                inputActive = false;

                BusFacebookManager.Instance.Login(delegate(bool success)
                {
                    if (!success)
                    {
                        GUIManager.instance.BackUI(null, false);
                    }
                });
            }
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
                GameObject.Destroy(m_characterCameraInstance);
        }
    }
}
