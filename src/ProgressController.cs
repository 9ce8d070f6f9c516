using System.Collections;
using UnityEngine;

/// <summary>
/// Controlador de progressión de las estrellas y del slider.
/// </summary>
public class ProgressController : MonoBehaviour {
    /// <summary>Referencia al controlador del slider.</summary>
    [SerializeField]
    private SliderController m_sliderController;
    /// <summary>Referencia al controlador delas estrellas.</summary>
    [SerializeField]
    private StarsController m_starsController;
    /// <summary>Número máximo de estrellas.</summary>
    private int m_quantityStars = 3;

    /// <summary>Actualiza la progressión sin utilizar callback.</summary>
    /// <param name="points">Valor alcanzado en la progressión de 0 a 3</param>
    public void SetPoints(float points)
    {
        StartCoroutine(ActiveProgress(points, null));
    }

    /// <summary>Actualiza la progressión con callback.</summary>
    /// <param name="points">Valor alcanzado en la progressión de 0 a 3</param>
    /// <param name="callback">Función de CALLBACK al terminar la actualización!</param>
    public void SetPoints(float points, System.Action callback)
    {
        StartCoroutine(ActiveProgress(points, callback));
    }

    /// <summary>
    /// Corutina que se encarga de actualizar el slider y las estrellas visualmente.
    /// </summary>
    /// <param name="points">Valor alcanzado en la progressión de 0 a 3</param>
    /// <param name="callback">Función de CALLBACK al terminar la actualización!</param>
    private IEnumerator ActiveProgress(float points, System.Action callback)
    {
        m_sliderController.LerpValue(points);
        // Star thresholds are whole numbers 1..m_quantityStars; star n is lit when the slider
        // reaches n, at index n - 1.
        int nextCheck = 1;
        // With points below 1 the loop keeps polling until the slider equals points.
        while (nextCheck <= m_quantityStars)
        {
            float value = m_sliderController.GetValue();
            if (value >= nextCheck)
            {
                m_starsController.AnimateActiveStar(nextCheck - 1);
                m_sliderController.AnimatePoint(nextCheck - 1);
                nextCheck++;
            }
            // Exact float equality: the callback fires only if the slider lands exactly on points;
            // otherwise the loop ends once all stars are lit, without calling it.
            if (value == points)
            {
                if (callback != null)
                    callback();
                break;
            }
            yield return null;
        }
    }
}
