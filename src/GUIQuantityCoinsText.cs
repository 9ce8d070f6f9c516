/*
 * Writes the configured coin count into the attached Text on Awake.
 */
using BR.Store;
using UnityEngine;
using UnityEngine.UI;

public class GUIQuantityCoinsText : MonoBehaviour {

    private void Awake(){
        Text text = GetComponent<Text>();
        text.text = Configuration.numberCoins.ToString();
    }

}
