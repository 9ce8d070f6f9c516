/*
 * A clothing attachment that, besides the normal attach, can hide head, eye or eyelid objects
 * while worn and show them again on detach. Attach records the hidden objects in a list that
 * Dettach walks to reactivate them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BR.Attachment
{
    public class ClothCharacterAttachment : CharacterAttachment
    {
        /// <summary>
        /// Stored as an int and cast to ClothRemoveOnAttach; None skips the hiding in both Attach
        /// and Dettach.
        /// </summary>
        [SerializeField, HideInInspector]
        private int m_removeOnAttach = default(int);

        public string attachmentId;

        public int removeOnAttach
        {
            get 
            {
                return m_removeOnAttach;
            }

            set 
            {
                m_removeOnAttach = value;
            }
        }

        private List<GameObject> m_removeParts = new List<GameObject>();

        public override bool Attach(CharacterArmature armature)
        {
            bool success = base.Attach(armature);

            if(m_removeOnAttach == (int)ClothRemoveOnAttach.None){ return success; }

            GameObject eyelids, eyes, head;
            // The parent is the bone base.Attach just chose, and Find with a plain name searches
            // only its direct children.
            Transform root = transform.parent.gameObject.transform;
            // The presence of M_head_base selects the M_ set of names; otherwise the F_ set is
            // looked up.
            if (root.Find("M_head_base") != null)
            {
                eyelids = (GameObject) root.Find("M_eyelids").gameObject;    
                eyes = (GameObject) root.Find("M_eyes").gameObject;    
                head = (GameObject) root.Find("M_head_base").gameObject;
            }
            else
            {
                eyelids = (GameObject) root.Find("F_eyelids").gameObject;    
                eyes = (GameObject) root.Find("F_eyes").gameObject;    
                head = (GameObject) root.Find("F_head_base").gameObject;
            }

            // All queues the three parts; any value outside the listed cases queues nothing new.
            switch((ClothRemoveOnAttach)m_removeOnAttach)
            {
                case ClothRemoveOnAttach.All:
                    m_removeParts.Add(eyelids);
                    m_removeParts.Add(eyes);
                    m_removeParts.Add(head);
                    break;
                case ClothRemoveOnAttach.Eyelids:
                    m_removeParts.Add(eyelids);
                    eyelids.SetActive(false);
                    break;
                case ClothRemoveOnAttach.Eyes:
                    m_removeParts.Add(eyes);
                    break;
                case ClothRemoveOnAttach.Head:
                    m_removeParts.Add(head);
                    break;
            }

            foreach(GameObject part in m_removeParts)
            {
                part.SetActive(false);
            }

            // Rebind makes the Animator refresh its bindings after the objects were deactivated.
            armature.animator.Rebind();

            return success;
        }
        
        public override bool Dettach(CharacterArmature armature)
        {
            bool success = base.Dettach(armature);

            if(m_removeOnAttach == (int)ClothRemoveOnAttach.None){ return success; }
            
            foreach(GameObject part in m_removeParts)
            {
                part.SetActive(true);
            }

            return success;
        }
    }
}
