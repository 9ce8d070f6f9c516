/*
 * Shows the icon of one set part passed as "partProduct" and offers either an accept button or a
 * button that jumps to the customization store with that part preselected. The "isGoToCustomStore"
 * extra, true by default, decides which of the two buttons is visible. Closing goes back to the
 * previous screen and then runs the optional "closeCallback" supplied by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using BR.Store;
using Language.Components;
using AlbeTix;
using System;

namespace BR.UI
{
    /// <summary>
    /// Gestiona la UI del GUIShowGUIToEquip.
    /// </summary>
    public class GUIShowGUIToEquip : global::UI.GUIBase
    {                               

        [SerializeField]
        Image m_setPartIcon;              

        [SerializeField]
        GameObject m_btnGoToCustomStore;
        
        [SerializeField]
        GameObject m_btnAccept;
        
        System.Action m_callbackToClose;
              
        BusCharacterCustomizationPartProduct m_product;
        
        protected override void Start()
        {                       
            base.Start();            

            m_product = GetObjectExtra<BusCharacterCustomizationPartProduct>("partProduct", null);

            m_callbackToClose = GetObjectExtra<System.Action>("closeCallback", null);
            
            Texture2D texture2D = Resources.Load<Texture2D>("IconsUI/Custom/" + m_product.id);

            m_setPartIcon.sprite = texture2D.Create();            

            if(GetBoolExtra("isGoToCustomStore", true))
            {
                m_btnAccept.SetActive(false);
                m_btnGoToCustomStore.SetActive(true);
            }
            else
            {
                m_btnAccept.SetActive(true);
                m_btnGoToCustomStore.SetActive(false);                
            }                           
        }
                

        public void ShowSetPartInCustomStore()
        {
            int index = 0;

            // The checks run in the order B, C, H, L against the whole id, and the first letter
            // found anywhere in it decides; an id with none of them keeps index 0. For example, an
            // id containing both "B" and "H" gives 2.
            if (m_product.id.Contains(CustomizationPart.B.ToString()))
            {
                index = 2; //Tope                
            }
            else if (m_product.id.Contains(CustomizationPart.C.ToString()))
            {
                index = 4; //Pantalon               
            }
            else if (m_product.id.Contains(CustomizationPart.H.ToString()))
            {
                index = 3; //Cabeza                
            }
            else if (m_product.id.Contains(CustomizationPart.L.ToString()))
            {
                index = 5; //LLave lateral                
            }

            GUIGradient.ShowGradient(0.25f, 0f, 0.25f);
            // The store screen receives its extras as a flat key/value array: "index" with the
            // chosen index and "forcePartSelected" with this part's id.
            global::UI.GUIManager.instance.ReplaceUI(4, () =>
            {
                GUIGradient.ContinueGradient();
            },
            null, new object[] { "index", index, "forcePartSelected", m_product.id});
        }
        

        #region GUI Required Methods

        public override void OnCancel()
        {
            base.OnCancel();


            // The close callback is handed to BackUI and is only invoked when one was supplied.
            global::UI.GUIManager.instance.BackUI(()=>{

                    if(m_callbackToClose != null)
                    {
                        m_callbackToClose();
                    }

                });           
        }
                
        #endregion
    }
}
