/*
 * Swaps the character's input for a balance input while a collider is inside this trigger. On
 * enter it broadcasts BalanceStart, deactivates active sibling objects tagged Input, spawns the
 * balance input under the same parent and hands it the motor, armature and the name of the input
 * it replaced. On exit it ends balancing, reactivates that input by name and destroys the spawned
 * one. Exit relies on the fields set on enter.
 */
using UnityEngine;

public class BalanceStart : MonoBehaviour {
    public GameObject balanceInput;
    GameObject input;
    CharacterBalanceInput m_characterBalanceInput;
    string previousInput;

    void OnTriggerEnter (Collider col) 
    {
        Messenger.Broadcast(BusEvent.BalanceSectionEvents.BalanceStart);
        foreach(Transform child in col.gameObject.transform.parent)
        {
            if(child.tag == "Input" && child.gameObject.activeSelf)
            {
                // When several active Input children exist, all are deactivated, but only the last
                // one's name is kept and later restored.
                previousInput = child.name;
                child.gameObject.SetActive(false);
            }
        }

        input = Instantiate(balanceInput);
        input.name = "BalanceInput";

        m_characterBalanceInput = input.GetComponent<CharacterBalanceInput>();
        m_characterBalanceInput.SetPreviousInput(previousInput);
        m_characterBalanceInput.motorGO = col.gameObject;
        m_characterBalanceInput.motor = col.GetComponentInParent<BusRushCharacter>().motor;
        m_characterBalanceInput.armature = col.GetComponentInParent<BusRushCharacter>().armature;
        input.transform.parent = col.gameObject.transform.parent;
		ShowTutorialA();

    }

    void ShowTutorialA()
    {
    }

    void OnTriggerExit (Collider col)
    {
        Messenger.Broadcast(BusEvent.BalanceSectionEvents.BalanceEnd);
        Transform parent = col.gameObject.transform.parent;

        m_characterBalanceInput.EndBalance();
        
        string previousInput = m_characterBalanceInput.GetPreviousInput();
        parent.Find(previousInput).gameObject.SetActive(true);

        Destroy(input);
    }
}
