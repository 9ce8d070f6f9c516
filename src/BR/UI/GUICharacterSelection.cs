/*
 * Character selection screen: a horizontal scroll with one button per character in BusInventory,
 * plus a 3D preview of a character under a camera rig instantiated at (0, 1100, 0). Start builds
 * the buttons, sets up the preview, marks the selected character and scrolls to its page.
 * Scrolling calls ItemShown, which changes the displayed name and replaces the preview when the
 * character type differs; ItemSelected writes the choice to BusInventory.selectedCharacter. The
 * preview character is destroyed on disable and rebuilt on the next enable, and LostFocus puts the
 * preview back to the selected character if another page was left showing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using System;
using System.Collections.Generic;
using BR.Store;
using Bus.DAO;

namespace BR.UI
{
    public class GUICharacterSelection : GUIBase, IGUICustomStore
    {
        //Character
        [SerializeField] private CharacterDataBase m_characterDataBase;
        [SerializeField] protected ButtonStoreCustomSprite m_buttonBasic;
        [SerializeField] private TextMeshProUGUI m_nameCharacterText;
        [SerializeField] protected HorizontalScrollSnap m_horizontal;
        [SerializeField] private GameObject m_goCamera;
        [SerializeField] private Material m_shadowMaterial;
        [SerializeField] private UIObjectRotator m_uiObjectRotator;
        
        private GameObject m_instanceGameObjectCamera;
        private BusRushCharacter m_busRushCharacter;
        private Transform m_pivotCharacter;
        /// <summary>
        /// The character whose name is shown. It follows the scroll page in ItemShown, so it can
        /// differ from BusInventory.selectedCharacter until ItemSelected is called.
        /// </summary>
        private BusCharacterProduct m_currentCharacterSelected;

        /// <summary>
        /// Filled in scroll order by LoadProducts. GetIdByIndex treats a scroll page index as a
        /// list index, and GetIndexbyId returns a sibling index, so both rely on the orders
        /// matching.
        /// </summary>
        protected List<ButtonStoreCustomSprite> m_buttonsInstances = new List<ButtonStoreCustomSprite>();

        public BusRushCharacter busRushCharacter => m_busRushCharacter;

        protected override void Start()
        {

            base.Start();
            LoadProducts();
            InitCharacter();
            m_currentCharacterSelected = BusInventory.Instance.GetCharacterProduct(BusInventory.Instance.selectedCharacter);
            m_nameCharacterText.text = m_currentCharacterSelected.name;
            // The highlight is applied only when buttons exist and a preview character was found
            // or created.
            if (m_buttonsInstances.Count > 0)
            {
                if(m_busRushCharacter != null)
                {
                    ItemSelected(m_currentCharacterSelected.id);
                }
            }
            var positionIndex = GetIndexbyId(m_currentCharacterSelected.id);
            // An index of -1 means no button has that id, and the scroll falls back to page 0.
            m_horizontal.GoToScreen(positionIndex == -1 ? 0 : positionIndex);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // On the first activation OnEnable runs before Start, while the list is still empty.
            // This block therefore rebuilds the preview only on later enables, after OnDisable has
            // destroyed it.
            if (m_buttonsInstances.Count > 0)
            {
                InitCharacter();
                var currentChar = BusInventory.Instance.GetCharacterProduct(BusInventory.Instance.selectedCharacter);
                var positionIndex = GetIndexbyId(currentChar.id);
                m_horizontal.GoToScreen(positionIndex == -1 ? 0 : positionIndex);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_busRushCharacter != null)
            {
                // After DestroyImmediate, Unity's null check on the field returns true at once,
                // which lets InitCharacter create a fresh character on the next enable.
                DestroyImmediate(m_busRushCharacter.gameObject);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_instanceGameObjectCamera != null)
            {
                Destroy(m_instanceGameObjectCamera);
            }
            // Releases the character database's loaded data when the screen is destroyed.
            m_characterDataBase.UnLoadAllData();
        }

        private void LoadProducts()
        {
            var characters = BusInventory.Instance.GetCharacters();

            foreach (var product in characters)
            {
                ButtonStoreCustomSprite instance = Instantiate(m_buttonBasic);
                instance.gameObject.SetActive(true);
                // Each button keeps its product id and the icon for the product's type, and is
                // then handed to the scroll as a page.
                instance.Setting(product.id, m_characterDataBase.GetCharacterIconByCharacterType(product.type));
                m_buttonsInstances.Add(instance);
                m_horizontal.AddChild(instance.gameObject);
            }
        }

        private void InitCharacter()
        {
            // Unity names instantiated copies with a "(Clone)" suffix, so a rig already
            // instantiated from this prefab is reused instead of creating a second one.
            m_instanceGameObjectCamera = GameObject.Find(m_goCamera.name + "(Clone)");
            if (m_instanceGameObjectCamera == null)
            {
                m_instanceGameObjectCamera = Instantiate(m_goCamera, new Vector3(0, 1100, 0), Quaternion.identity);
            }

            if (m_pivotCharacter == null)
            {
                m_pivotCharacter = m_instanceGameObjectCamera.transform.Find("Pivot");
            }

            if (m_busRushCharacter == null)
            {
                // A character already under the pivot is reused; otherwise the inventory's
                // selected character is created.
                m_busRushCharacter = m_pivotCharacter.GetComponentInChildren<BusRushCharacter>();
                if (m_busRushCharacter == null)
                {
                    InstantiatePlayer(BusInventory.Instance.selectedCharacter);
                }
            }

            // By this point m_busRushCharacter is expected to be set, and the shadow is made to
            // follow its hips bone.
            CharacterShadow shadow = FindObjectOfType<CharacterShadow>();

            if (shadow != null)
            {
                shadow.pivot = m_busRushCharacter.armature.animator.GetBoneTransform(HumanBodyBones.Hips);
            }
        }

        /// <summary>
        /// Called by the scroll as the page changes. It shows the name of a different character, and
        /// rebuilds the preview only when that character has a different type.
        /// </summary>
        public void ItemShown(int index)
        {
            string characterId = GetIdByIndex(index);

            // Nothing changes when the page shows the character already displayed. Products that
            // share a type share one preview, so for those only the name changes.
            if (m_currentCharacterSelected.id != characterId)
            {
                m_currentCharacterSelected = BusInventory.Instance.FindProduct<BusCharacterProduct>(characterId);
                if (m_busRushCharacter.characterType != m_currentCharacterSelected.type)
                {
                    InstantiatePlayer(m_currentCharacterSelected.type);
                }
                m_nameCharacterText.text = m_currentCharacterSelected.name;
            }
            
        }

        int GetIndexbyId(string id)
        {
            foreach (var item in m_buttonsInstances)
            {
                if(item.id == id)
                {
                    return item.transform.GetSiblingIndex();

                }
            }
            return -1;
        }

        string GetIdByIndex(int index)
        {
            // The button list is indexed directly, so an index outside it throws
            // ArgumentOutOfRangeException.
            return m_buttonsInstances[index].id;
        }

        public override void LostFocus()
        {
            base.LostFocus();

            // If the user scrolled to another character without selecting it, the preview is
            // rebuilt as the selected character when focus is lost.
            if (BusInventory.Instance.selectedCharacter != m_busRushCharacter.characterType)
            {
                InstantiatePlayer(BusInventory.Instance.selectedCharacter);
            }
        }

        public void ItemSelected(string id)
        {
            BusInventory.Instance.selectedCharacter = BusInventory.Instance.FindProduct<BusCharacterProduct>(id).type;
            for (int i = 0; i < m_buttonsInstances.Count; i++)
            {
                // Only the button whose id matches is shown as selected; all the others are reset.
                m_buttonsInstances[i].UpdateGui(m_buttonsInstances[i].id == id);
            }
        }

        public override void OnCancel() { }

        /// <summary>
        /// Replaces the preview with a fresh copy of the prefab for the given type, parented to the
        /// pivot with its position, scale and rotation reset.
        /// </summary>
        public void InstantiatePlayer(CharacterType type)
        {
            CharacterShadow shadow = FindObjectOfType<CharacterShadow>();
            if (shadow != null)
            {
                // The old shadow is destroyed immediately, so a later
                // FindObjectOfType<CharacterShadow> cannot return it.
                DestroyImmediate(shadow.gameObject);
            }
            var player = Instantiate(m_characterDataBase.GetBusRushCharacterById(type));
            player.transform.SetParent(m_pivotCharacter);
            player.transform.position = m_pivotCharacter.position;
            player.transform.localScale = Vector3.one;
            player.transform.localRotation = Quaternion.identity;
            // The motor object is deactivated and the rigidbody is made kinematic, so physics does
            // not move the preview; the "UI3D" layer is then set on the whole hierarchy.
            player.GetComponent<BusRushCharacter>().motor.gameObject.SetActive(false);
            player.GetComponent<Rigidbody>().isKinematic = true;
            player.gameObject.SetLayerRecursive("UI3D");

            CharacterShadow shadow2 = player.GetComponentInChildren<CharacterShadow>();

            // The prefab must have a CharacterShadow with a MeshRenderer on or below it, or this
            // line throws a NullReferenceException.
            shadow2.GetComponentInChildren<MeshRenderer>().sharedMaterial = m_shadowMaterial;

            if (m_busRushCharacter != null)
            {
                // The previous character is destroyed only after the new one is built, and then
                // the rotator is pointed at the new one.
                DestroyImmediate(m_busRushCharacter.gameObject);
            }
            m_busRushCharacter = player;
            m_uiObjectRotator.target = m_busRushCharacter.transform;
        }

        public override void Focus()
        {
            base.Focus();
            // When the screen regains focus, the rotator is re-targeted if a preview exists.
            if (m_busRushCharacter != null)
            {
                m_uiObjectRotator.target = m_busRushCharacter.transform;
            }
        }
    }
}
