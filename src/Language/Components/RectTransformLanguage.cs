/*
 * Stores one language's RectTransform layout and can capture it from a transform, write it back,
 * or compare it with another stored layout. RectTransformLanguageSettings picks which stored
 * layout to apply for each language.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Language.Components
{
    /// <summary>
    /// Add this component to a GameObject for set differents values by language.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("MultiLanguageTools/RectTransform")]
    public class RectTransformLanguageSettings : AComponentsLanguageSettings<RectTransform, RectTransformSettings>
    {

    }

    /// <summary>
    /// Class to save in the serializiable field the values 
    /// cointaint in <seealso cref="RectTransform"/>
    /// </summary>
    [Serializable]
    public class RectTransformSettings : Language.Components.AComponentLanguageSetting<RectTransform>
    {

        [SerializeField]
        public Vector2 anchorMin;
        [SerializeField]
        public Vector2 anchorMax;
        [SerializeField]
        public Vector2 anchoredPosition;
        [SerializeField]
        public Vector2 sizeDelta;
        [SerializeField]
        public Vector2 pivot;
        [SerializeField]
        public Vector3 localRotation;
        [SerializeField]
        public Vector3 localScale;

        /// <summary>
        /// Setting the component reference by the current scpecial settings.
        /// </summary>
        /// <param name="obj">Component reference.</param>
        public override void Setting(RectTransform obj)
        {
            anchorMin = obj.anchorMin;
            anchorMax = obj.anchorMax;
            anchoredPosition = obj.anchoredPosition;
            sizeDelta = obj.sizeDelta;
            pivot = obj.pivot;
            // Rotation is kept as Euler angles so it serializes as a Vector3; SetObject converts
            // it back with Quaternion.Euler, so the angles may come back in a different but
            // equivalent form.
            localRotation = obj.localRotation.eulerAngles;
            localScale = obj.localScale;
        }

        /// <summary>
        /// Setting the object by the especial settings.
        /// </summary>
        /// <param name="obj">Object reference to change.</param>
        public override void SetObject(ref RectTransform obj)
        {
            // Restores the seven values that Setting captured, so Setting followed by SetObject
            // leaves the layout as it was, up to the Euler round trip of the rotation.
            obj.anchorMin = anchorMin;
            obj.anchorMax = anchorMax;
            obj.anchoredPosition = anchoredPosition;
            obj.sizeDelta = sizeDelta;
            obj.pivot = pivot;
            obj.localRotation = Quaternion.Euler(localRotation);
            obj.localScale = localScale;
        }

        /// <summary>
        /// Compares the seven layout fields with Unity's approximate vector equality but not the
        /// language, so stored settings for two languages with the same layout count as equal. Any
        /// object whose type is not exactly RectTransformSettings gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() != typeof(RectTransformSettings))
            {
                return false;
            }
            RectTransformSettings item = (RectTransformSettings)obj;
            if (item.anchorMin != anchorMin)
            {
                return false;
            }
            if (item.anchorMax != anchorMax)
            {
                return false;
            }
            if (item.anchoredPosition != anchoredPosition)
            {
                return false;
            }
            if (item.sizeDelta != sizeDelta)
            {
                return false;
            }
            if (item.pivot != pivot)
            {
                return false;
            }
            if (item.localRotation != localRotation)
            {
                return false;
            }
            if (item.localScale != localScale)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the base object hash rather than one built from the fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
