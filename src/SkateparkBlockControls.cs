using UnityEngine;
using BR;

//Debido a que en tu personaje se cambia de carril mediante la curva,
//esta script solo esta puesto como objeto en los finales de skatepark para mandar a mover ReadControls de los Finales 
//a que registren el cambio de carril, es pequeño el trigger (0.1 de tamaño aprox) pero no afecta en la logica del juego
public class SkateparkBlockControls : MonoBehaviour
{
    private BusRushCharacter m_character;
    private void OnTriggerEnter(Collider col)
    {
        // Only the player's collider counts; any other collider entering the trigger is ignored.
        if (col.tag.Equals("Player"))
        {
            m_character = GameRules.current.character;
            // Clears pending lane input and puts the character back in lane 0, so lane reading
            // starts fresh after the skatepark ending.
            ReadControls.InputCheck = ReadControls.InputFlag.None;
            m_character.currentLane = 0;
        }
    }
}
