/*
 * Shows the customization parts of a set handed in as the "products" extra, filling one
 * preconfigured slot per product with its icon and marking the parts already bought. Start matches
 * each product to a slot by the part letter that begins its id, through GetPart, so every
 * product's part needs a slot in m_objsToShowPart. Cancel returns to the previous screen, while
 * the levels button swaps in another screen and switches the game mode to Mission.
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
    /// Gestiona la UI del GUIBuyLoroSet.
    /// </summary>
    public class GUIBuyLoroSet : global::UI.GUIBase
    {                               

        [System.Serializable]
        public class SerializableObjShowPart
        {                        
            [SerializeField]
            public CustomizationPart customizationPart;              

            [SerializeField]
            public Image partIcon;        

            [SerializeField]
            public Image boughtImage;

            [SerializeField]
            public CanvasGroup canvasGroup;
            
        }  

        [SerializeField]
        protected ItemsIDforUI    m_itemsIcons; 

        [SerializeField]
        SerializableObjShowPart[] m_objsToShowPart;
              
        List<BusCharacterCustomizationPartProduct> m_products;
        
        protected override void Start()
        {                       
            base.Start();                                       
                                        
                // The only fallback is null, so this screen has to be opened with a "products"
                // extra.
                m_products = GetObjectExtra<List<BusCharacterCustomizationPartProduct>>("products", null);
                                               
                
                int yy = m_products.Count;
                for (int i = 0; i < yy; i++)
                {                                
                    BusCharacterCustomizationPartProduct product = m_products[i];

                    // Only the first character of the id picks the part, and it is parsed
                    // case-insensitively: an id starting with "b" or "B" maps to
                    // CustomizationPart.B, and a letter that names no member makes Enum.Parse
                    // throw.
                    CustomizationPart customizationPart = (CustomizationPart)Enum.Parse(typeof(CustomizationPart), product.id.Substring(0,1),true);

                    SerializableObjShowPart part =  GetPart(customizationPart);

                    // Icons are looked up by the full product id under the IconsUI/Custom folder
                    // of Resources.
                    Texture2D texture =  Resources.Load<Texture2D>("IconsUI/Custom/" + product.id);

                    part.partIcon.sprite = texture.Create();

                    bool isBought = product.IsBought();

                    part.boughtImage.gameObject.SetActive(isBought);
                    
                    // Only bought parts are faded to 0.4 alpha; unbought slots keep whatever alpha
                    // their canvas group already has.
                    if(isBought)
                        part.canvasGroup.alpha = .4f;
                }
           
        }
                                                   
                           
        public override void OnCancel()
        {
            base.OnCancel();

            global::UI.GUIManager.instance.BackUI();
        }

        public void ShowLevelsMenuButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIGradient.ShowGradient(0.25f,0f,0.25f);
            // The gradient started above is resumed from the first callback, and the second
            // callback sets the game mode to Mission.
            global::UI.GUIManager.instance.ReplaceUI(6,()=>{
                GUIGradient.ContinueGradient();
            },()=>
            {               
                Configuration.currentGameMode = GameMode.Mission;
            });
        }

    
        #region GUI Functions        
                       
        
        SerializableObjShowPart GetPart(CustomizationPart customizationPart)
        {
            int length = m_objsToShowPart.Length;
            for (int i = 0; i < length; i++)
            {
                // The first slot whose part matches wins, so a duplicated part hides later
                // entries; the result is null when no slot has the part.
                if(m_objsToShowPart[i].customizationPart == customizationPart)
                    return m_objsToShowPart[i];
            }

            return null;
        }

                
        #endregion

    }
}
