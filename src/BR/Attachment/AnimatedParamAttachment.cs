/*
 * Sets an integer Animator parameter on the character while the sibling CharacterAttachment is
 * attached, and resets it to zero on detach; both handlers are reached through the SendMessage
 * calls CharacterAttachment makes on its own GameObject.
 */
using UnityEngine;

namespace BR.Attachment
{
    [RequireComponent(typeof(CharacterAttachment))]
    public class AnimatedParamAttachment : MonoBehaviour
    {

        /// <summary>
        /// Hash passed straight to Animator.SetInteger; zero means no parameter and turns both
        /// handlers off.
        /// </summary>
        [SerializeField]
        private int m_animatorParameterHash = default(int);

        [SerializeField]
        private int m_animatorParameterValue = default(int);

        public int animatorParameterHash
        {
            get 
            {
                return m_animatorParameterHash;
            }

            set 
            {
                m_animatorParameterHash = value;
            }
        }

        public int animatorParameterValue
        {
            get 
            {
                return m_animatorParameterValue;
            }

            set 
            {
                m_animatorParameterValue = value;
            }
        }

        private void OnCharacterAttachmentAttached(CharacterArmature armature)
        {
            if(animatorParameterHash != 0)
            {
                armature.animator.SetInteger(animatorParameterHash, animatorParameterValue);
            }
        }

        private void OnCharacterAttachmentDettached(CharacterArmature armature)
        {
            if(animatorParameterHash != 0)
            {
                // Detaching always writes zero, not the value the parameter held before attaching.
                armature.animator.SetInteger(animatorParameterHash, default(int));
            }
        }
    }
}
