/*
 * Mirrors the character's distance into the UI Text on the same GameObject, listening for distance
 * updates only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceLabel : MonoBehaviour {

    [SerializeField]private UnityEngine.UI.Text textField;

    void Awake()
    {
        textField = GetComponent<UnityEngine.UI.Text>();
    }

    void OnEnable()
    {
        Messenger.AddListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceChanged);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<float>((uint)BusEvent.CharacterEvents.DistanceUpdated, OnDistanceChanged);
    }

    void OnDistanceChanged(float distance)
    {
        if (textField != null)
        {
            // "n0" rounds to a whole number with the current culture's group separators, so 1234.6
            // becomes 1,235 under en-US.
            textField.text = distance.ToString("n0");
        }
    }
}
