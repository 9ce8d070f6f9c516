/*
 * Fades a named Animator layer on the character when the sibling CharacterAttachment attaches or
 * detaches. CharacterAttachment sends OnCharacterAttachmentAttached and
 * OnCharacterAttachmentDettached to its own GameObject with SendMessage, so this component
 * requires one beside it. Each handler looks up the layer by name. It then hands the fade to an
 * AnimatorLayerWeightChanger added to the armature's object, keeping a reference so a newer fade
 * can replace an older one.
 */
using UnityEngine;

namespace BR.Attachment
{
    [RequireComponent(typeof(CharacterAttachment))]
    public class AnimatedLayerAttachment : MonoBehaviour
    {

        /// <summary>
        /// Empty means the piece drives no layer, and both handlers then do nothing.
        /// </summary>
        [SerializeField]
        private string m_animatorLayerName = string.Empty;

        [SerializeField]
        private float m_animatorAttachLayerWeight = 1f;

        /// <summary>
        /// Target weight on detach; left at zero, detaching fades the layer out.
        /// </summary>
        [SerializeField]
        private float m_animatorDettachLayerWeight = default(float);

        /// <summary>
        /// Seconds for the fade; zero or less makes AnimatorLayerWeightChanger set the weight at
        /// once.
        /// </summary>
        [SerializeField]
        private float m_attachTransitionDuration = default(float);

        [SerializeField]
        private float m_dettachTransitionDuration = default(float);

        /// <summary>
        /// Changer created by the latest handler; it destroys itself when its fade ends, after
        /// which this reference compares equal to null.
        /// </summary>
        private AnimatorLayerWeightChanger m_layerWeightChanger;

        public string animatorLayerName
        {
            get
            {
                return m_animatorLayerName;
            }

            set
            {
                m_animatorLayerName = value;
            }
        }

        public float animatorAttachLayerWeight
        {
            get 
            {
                return m_animatorAttachLayerWeight;
            }

            set 
            {
                m_animatorAttachLayerWeight = value;
            }
        }

        public float animatorDettachLayerWeight
        {
            get 
            {
                return m_animatorDettachLayerWeight;
            }

            set 
            {
                m_animatorDettachLayerWeight = value;
            }
        }

        public float attachTransitionDuration
        {
            get 
            {
                return m_attachTransitionDuration;
            }

            set 
            {
                m_attachTransitionDuration = value;
            }
        }

        public float dettachTransitionDuration
        {
            get 
            {
                return m_dettachTransitionDuration;
            }

            set 
            {
                m_dettachTransitionDuration = value;
            }
        }

        private void OnCharacterAttachmentAttached(CharacterArmature armature)
        {
            if(animatorLayerName != string.Empty)
            {
                // GetLayerIndex returns -1 when the armature's Animator has no layer by that name,
                // so a piece used on a rig without the layer changes nothing.
                int layerIndex = armature.animator.GetLayerIndex(animatorLayerName);

                if(layerIndex != -1)
                {
                    // Each call adds a new changer that destroys itself when the fade ends; a changer
                    // still running from this piece is removed first, so only one fades the layer.
                    if(m_layerWeightChanger != null)
                    {
                        Destroy(m_layerWeightChanger);
                    }
                    // The changer lives on the armature rather than on this piece, so a fade
                    // started on detach keeps running after the piece is disabled or destroyed.
                    m_layerWeightChanger = armature.gameObject.AddComponent<AnimatorLayerWeightChanger>();
                    m_layerWeightChanger.ChangeWeightOverTime(armature.animator, layerIndex, animatorAttachLayerWeight, attachTransitionDuration, true);
                }
            }
        }

        /// <summary>
        /// Mirrors the attach handler but fades toward the detach weight over the detach duration;
        /// any running changer from this piece is destroyed first so two fades do not drive the
        /// same layer.
        /// </summary>
        private void OnCharacterAttachmentDettached(CharacterArmature armature)
        {
            if(animatorLayerName != string.Empty)
            {
                int layerIndex = armature.animator.GetLayerIndex(animatorLayerName);

                if(layerIndex != -1)
                {
                    if(m_layerWeightChanger != null)
                    {
                        Destroy(m_layerWeightChanger);
                    }
                    m_layerWeightChanger = armature.gameObject.AddComponent<AnimatorLayerWeightChanger>();
                    m_layerWeightChanger.ChangeWeightOverTime(armature.animator, layerIndex, m_animatorDettachLayerWeight, dettachTransitionDuration, true);
                }
            }
        }
    }
}
