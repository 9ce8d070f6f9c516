/*
 * Offers the player a trial of a randomly chosen set they have not bought, shown on a preview
 * character under its own camera. The random set and the character picked for it are kept in
 * fields, so that TryButtonOnClick can hand both to SetManager as the next trial before going
 * back. The try and cancel buttons both return through BackUI with the "callback" extra, but only
 * trying records a set.
 */
using UnityEngine;
using Language.Components;
using BR.Store;


namespace BR.UI
{
    /// <summary>
    /// Gestiona la UI del GUITrySet.
    /// </summary>
    public class GUITrySet : global::UI.GUIBase
    {                         
        [SerializeField]
        GameObject m_characterCamera;

        private GameObject m_characterCameraInstance;

        private BusRushCharacter m_characterInstance;        

        System.Action m_callback;
        
        CharacterCustomizationSet m_randomSet;

        CharacterType m_selectedCharacter;

        SetManager m_setManager;
        
        private Transform m_characterParent;

        private void Start()
        {
            m_callback = GetObjectExtra<System.Action>("callback", null);

            m_setManager = Singleton<SetManager>.Instance;

            // The camera comes before the character, because PrepareCharacter parents the copy
            // under the Pivot found by PrepareCamera.
            InstantiateScene();
        }                
        
        void InstantiateScene()
        {            
            PrepareCamera();

            PrepareCharacter();
        }
        
        void PrepareCamera()
        {
            m_characterCameraInstance = Instantiate(m_characterCamera, new Vector3(-200, 1100, 0), Quaternion.identity);

            m_characterParent = m_characterCameraInstance.transform.Find("Pivot");
        }

        void PrepareCharacter()
        {
            m_randomSet = m_setManager.GetRandomNotPurchasedSet();

            string customizationString = m_setManager.GetCharacterCustomizationString(m_randomSet);

            CharacterType characterType = m_setManager.GetCharacterTypeOfSet(m_randomSet);                        
            
            m_selectedCharacter = BusInventory.Instance.selectedCharacter;
            
            // A set flagged for Roy is shown on Roy or Darryl, and any other set on Katie or Zoey.
            // The selected character is kept when it is one of that pair; otherwise one of the two
            // is drawn at even odds. For example, with Zoey selected and a Roy set, the result is
            // Roy when Random.value exceeds 0.5 and Darryl otherwise.
            if(characterType.HasFlag(CharacterType.Roy))
            {
                //Si el char. actual no es del set ni tampoco le queda solo por comprar...                
                if(m_selectedCharacter != CharacterType.Roy && m_selectedCharacter != CharacterType.Darryl)
                {
                    m_selectedCharacter = UnityEngine.Random.value > .5f ? CharacterType.Roy : CharacterType.Darryl;
                }     
            }
            else
            {
                //Si el char. actual no es del set ni tampoco le queda solo por comprar...                                
                if(m_selectedCharacter != CharacterType.Katie && m_selectedCharacter != CharacterType.Zoey)
                {
                    m_selectedCharacter = UnityEngine.Random.value > .5f ? CharacterType.Katie : CharacterType.Zoey;
                }                               
            }            
                                    
            m_characterInstance = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(m_selectedCharacter));
                        
            m_characterInstance.transform.parent = m_characterParent;
            
            m_characterInstance.transform.ResetTransformation();

            // Disabling the script and making the rigidbody kinematic keeps the copy from running
            // its own logic or being moved by physics while it is shown.
            m_characterInstance.GetComponent<BusRushCharacter>().enabled = false;
                        
            
            m_characterInstance.transform.localRotation = Quaternion.identity;
                                    
            m_characterInstance.motor.rigidbody.isKinematic = true;
                        
            m_characterInstance.gameObject.SetLayerRecursive("UI3D");
            
            // Assigned before BuildCharacter runs, unlike the equip screen, which applies its
            // string after building.
            m_characterInstance.customization.customizationForce = customizationString;

            m_characterInstance.customization.BuildCharacter();

            m_characterInstance.armature.animator.Play("presentacion");

            CharacterShadow shadow = FindObjectOfType<CharacterShadow>();

            // DestroyImmediate removes the one shadow found at once, not at the end of the frame.
            if(shadow != null)
                DestroyImmediate(shadow.gameObject);

                                       
        }

        public void TryButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            m_setManager.SetNextTrySet(m_randomSet);

            m_setManager.SetNextTryCharacter(m_selectedCharacter);
                              
            // Both values are stored before BackUI is called, so whatever the callback does
            // afterwards finds them in SetManager.
            global::UI.GUIManager.instance.BackUI(m_callback);
        }                       
        
        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            // Cancelling runs the same callback but stores nothing, so the callback being called
            // does not by itself mean that a trial was chosen.
            global::UI.GUIManager.instance.BackUI(m_callback);
        }
        

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Destroying the camera instance also removes the preview character parented under its
            // Pivot.
            if(m_characterCameraInstance != null)
            {
                Destroy(m_characterCameraInstance);
            }
        }

    }
}
