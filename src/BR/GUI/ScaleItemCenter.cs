using UnityEngine;
using UnityEngine.UI;

namespace BR.GUI
{
    /// <summary>
    /// Clase para escalar los items de un Scroll segun su posición con respecto al punto central.
    /// </summary>
    /// <remarks>
    /// La clase precisa una referencia a ScrollRect.
    /// </remarks>
    [RequireComponent(typeof(ScrollRect))]
    public class ScaleItemCenter : MonoBehaviour
    {
        /// <summary>Referencia al transform del objeto Content.</summary>
        [SerializeField]
        private RectTransform m_content;
        /// <summary>Referencia al transform del objeto objetivo.</summary>
        [SerializeField]
        private Transform m_pivotCenter;
        /// <summary>Nombre del pivote a usar en los items que se utilizarán para escalar usados en el botón del item.</summary>
        [SerializeField]
        private string nameObject;
        /// <summary>Objetivo máximo de escalar una vez en el centro.</summary>
        [SerializeField]
        private Vector3 m_scaleCenter;
        /// <summary>Objetivo mínimo de escalar.</summary>
        [SerializeField]
        private Vector3 m_scaleNormal;
        /// <summary>Referencias a los items que se escalaran.</summary>
        private Transform[] m_objectsToScale;
        /// <summary>distancia mínima antes de iniciar escalar antes de llegar al centro.</summary>
        [SerializeField]
        private float m_distanceStartScale = 10;

        private void Awake()
        {
            // With no pivot set, this object's own transform serves as the centre.
            if (m_pivotCenter == null)
            {
                m_pivotCenter = this.transform;
            }
        }

        void Start()
        {

            // Item list built before the first scale pass; call UpdateElements again whenever the
            // content's children change.
            UpdateElements();

            UpdateScale();
        }

        void Update()
        {
            UpdateScale();
        }

        /// <summary>
        /// Actualiza la escala de todos los items segun su posición.
        /// </summary>
        void UpdateScale()
        {
            // Only x is compared, so this works for horizontal scrolling in world units.
            float endDistance = m_pivotCenter.position.x + m_distanceStartScale;
            float startDistance = m_pivotCenter.position.x - m_distanceStartScale;

            for (int i = 0; i < m_objectsToScale.Length; i++)
            {
                Vector3 position = m_objectsToScale[i].position;
                float factor = 1;
                if (position.x < endDistance && position.x > startDistance)
                {
                    if (position.x < m_pivotCenter.position.x)
                    {
                        // Rises linearly from 0 at the left edge to 1 at the centre; e.g. with
                        // centre 100 and distance 10, x 95 gives 0.5.
                        factor = (position.x - startDistance) / (m_pivotCenter.position.x - startDistance);
                    }
                    else
                    {
                        // Mirror of the left side, both numerator and denominator negative: x 105
                        // gives (105-110)/(100-110) = 0.5.
                        factor = (position.x - endDistance) / (m_pivotCenter.position.x - endDistance);
                    }
                }
                else
                {
                    // Outside the window the item takes m_scaleNormal; a zero m_distanceStartScale
                    // puts every item here.
                    factor = 0;
                }
                m_objectsToScale[i].localScale = Vector3.Lerp(m_scaleNormal, m_scaleCenter, factor);
            }
        }

        /// <summary>
        /// Actualiza los items con sus respectivos pivotes usados para el escalamiento.
        /// </summary>
        public void UpdateElements()
        {
            m_objectsToScale = new Transform[m_content.childCount];
            int i = 0;
            // Iterating a Transform enumerates its direct children only, matching childCount.
            foreach (RectTransform item in m_content)
            {
                // Find returns null when a child lacks the named object, and UpdateScale would
                // then throw on that slot.
                m_objectsToScale[i] = item.Find(nameObject);
                i++;
            }
        }

    }
}
