/*
 * Previews a customization set on a copy of a player character placed under its own camera, lists
 * the set's parts with their icons and, on equip, applies every part to the character already in
 * the scene. Start reads the set type, its products and a screen number from the object extras and
 * locates the scene character. It then builds the camera and the preview copy, and finally fills
 * the icons and the title.
 */
using UnityEngine;
using UnityEngine.UI;
using BR.Store;
using System.Collections.Generic;
using Language.Components;
using System;

namespace BR.UI
{

    /// <summary>
    /// Gestiona la UI del GUIEquipCustomSet.
    /// </summary>
    public class GUIEquipCustomSet : global::UI.GUIBase
    {                               

        [System.Serializable]
        public class SerializableObjShowPart
        {                        
            [SerializeField]
            public CustomizationPart customizationPart;              

            [SerializeField]
            public Image partIcon;        
            
        }              

        [SerializeField]
        GameObject m_characterCamera;

        private GameObject m_characterCameraInstance;

        private Transform m_characterParent;

        [SerializeField]
        protected ItemsIDforUI    m_itemsIcons;
        
        [SerializeField]
        SerializableObjShowPart[] m_objsToShowPart;                
              
        List<BusCharacterCustomizationPartProduct> m_products;

        [SerializeField]
        Language.Components.StringTMSettings m_titleText;
        
        public GameObject equipButton;

        CharacterCustomizationSet m_setType;

        BusRushCharacter m_busRushCharacter;

        SetManager m_setManager;
        
        protected override void Start()
        {                       
            base.Start();                            

            m_setManager = Singleton<SetManager>.Instance;

            // A missing "setType" extra falls back to CharacterCustomizationSet.None, which then
            // feeds the SetManager lookups in PrepareCharacter.
            m_setType = GetObjectExtra<CharacterCustomizationSet>("setType", CharacterCustomizationSet.None);

            m_products = GetObjectExtra<List<BusCharacterCustomizationPartProduct>>("products", null);

            // Its only use here is HideEquipButton, where 4 hides the equip button and the default
            // 0 leaves it shown.
            int currentGUI = GetObjectExtra<int>("currentGUI", 0);

            HideEquipButton(currentGUI);            
            
            // Equipping acts on the character found in the scene, so it is searched before
            // PrepareCharacter builds the preview copy.
            if(m_busRushCharacter == null)
                m_busRushCharacter = FindObjectOfType<BusRushCharacter>();

            // The camera has to come before the character, because PrepareCharacter parents the
            // copy under the Pivot that PrepareCamera looks up.
            InstantiateScene();                        
            
            int yy = m_products.Count;
            for (int i = 0; i < yy; i++)
            {                                
                BusCharacterCustomizationPartProduct product = m_products[i];
                    
                // The id's first character, read case-insensitively, selects the slot whose icon
                // is replaced.
                CustomizationPart customizationPart = (CustomizationPart)Enum.Parse(typeof(CustomizationPart), product.id.Substring(0,1),true);

                SerializableObjShowPart part =  GetPart(customizationPart);

                Texture2D texture =  Resources.Load<Texture2D>("IconsUI/Custom/" + product.id);

                part.partIcon.sprite = texture.Create();                 
            }

            // The title is built from the set of the first product, so the list must hold at least
            // one product; that set's name is fetched with the key "setname_<set>_lbl".
            m_titleText.SetIdString("guiequipcustomset_titlecomplete_lbl",Language.LanguageSettings.GetString("setname_"+m_products[0].set.ToString()+"_lbl"));            
            
        }
                                

        void InstantiateScene()
        {            
            PrepareCamera();

            PrepareCharacter();
        }
        
        void PrepareCamera()
        {
            // Spawned at a fixed world position; its "Pivot" child is kept as the parent for the
            // preview character.
            m_characterCameraInstance = Instantiate(m_characterCamera,new Vector3(-200,1100,0),Quaternion.identity);

            m_characterParent = m_characterCameraInstance.transform.Find("Pivot");
        }

        void PrepareCharacter()
        {
            string customizationString = m_setManager.GetCharacterCustomizationString(m_setType);
            CharacterType characterType = m_setManager.GetCharacterTypeOfSet(m_setType);
            CharacterType characterTypeSelected;

            // Picks the preview character: the selected one if the set's flags include it,
            // otherwise Roy if the set includes Roy, otherwise Katie. For example, a set flagged
            // for Roy and Darryl with Katie selected is shown on Roy.
            if(characterType.HasFlag(BusInventory.Instance.selectedCharacter))
            {
                characterTypeSelected = BusInventory.Instance.selectedCharacter;
            }
            else if(characterType.HasFlag(CharacterType.Roy))
            {
                characterTypeSelected = CharacterType.Roy;
            }
            else
            {
                characterTypeSelected = CharacterType.Katie;
            }                       
            
            // The copy comes from the PrefabManager found in the scene; the scene character found
            // in Start is not touched here.
            BusRushCharacter busRushCharacter = Instantiate(FindObjectOfType<PrefabManager>().GetCharacter(characterTypeSelected));

            busRushCharacter.transform.parent = m_characterParent;

            busRushCharacter.transform.ResetTransformation();

            busRushCharacter.GetComponent<BusRushCharacter>().enabled = false;                        
            
            busRushCharacter.transform.localRotation = Quaternion.identity;
                                    
            // With its BusRushCharacter component disabled and a kinematic rigidbody, the copy is
            // neither run by its own script nor moved by physics while on display.
            busRushCharacter.motor.rigidbody.isKinematic = true;
                        
            busRushCharacter.gameObject.SetLayerRecursive("UI3D");
            
            // The body is built before the animation starts, and the set's customization string is
            // applied last, over the built character.
            busRushCharacter.customization.BuildCharacter();

            busRushCharacter.armature.animator.Play("presentacion");

            busRushCharacter.customization.ChangeByCustomizationString(customizationString);
            
            CharacterShadow shadow = FindObjectOfType<CharacterShadow>();

            // Only the one shadow that FindObjectOfType returns is removed, and DestroyImmediate
            // removes it at once rather than at the end of the frame.
            if(shadow != null)
                DestroyImmediate(shadow.gameObject);
        }
        

        public override void OnCancel()
        {
            base.OnCancel();

            global::UI.GUIManager.instance.BackUI();
        }
                
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The preview character is a child of the camera instance, so this single Destroy also
            // removes it.
            if (m_characterCameraInstance != null)
            {
                Destroy(m_characterCameraInstance);
            }
        }

        private void HideEquipButton(int currentGUI)
        {
            // Only the value 4 hides the button; any other value leaves it as it was set in the
            // scene.
            switch (currentGUI)
            {
                case 4:
                    equipButton.SetActive(false);
                    break;
            }
        }

        #region GUI Functions

        public void EquipCustomSetButtonOnClick()
        {
            int length = m_products.Count;                                    
            // Parts are applied to the scene character, not the preview copy, and the list is
            // walked backwards: with three products, the ids at 2, 1 and 0 are set in that order.
            for(int i = length - 1; i >= 0; --i)
                m_busRushCharacter.customization.SetPart(m_products[i].id);                                      

           // Closing goes through OnCancel, so equipping ends on the previous screen just as
           // cancelling does.
           OnCancel();
        }
        
        SerializableObjShowPart GetPart(CustomizationPart customizationPart)
        {
            // A linear search that returns the first slot for the part, or null when none is
            // configured.
            int length = m_objsToShowPart.Length;
            for (int i = 0; i < length; i++)
            {
                if(m_objsToShowPart[i].customizationPart == customizationPart)
                    return m_objsToShowPart[i];
            }

            return null;
        }

                
        #endregion

    }
}
