using UnityEngine;

//Clase encargada de controlar cuando/como entra/salen del bonus, asi como también ejecutar accciones extras si se necesitaran en este tiempo
//Se asume que solo existira una coleccion de reglas de este tipo en el escenario.
public class ABonusRules : MonoBehaviour
{

	/// <summary>
	/// Called with the active game rules and the settings of the bonus before any phase starts;
	/// empty by default.
	/// </summary>
	public virtual void Initialize(GameRules gameRules, ABonusSetting bonusSetting) {  }
	//El flujo de estados del minijuego es: PrepareEntering -> StartBonus -> PrepareExit -> ExitBonus
	public virtual void OnPrepareEnter(){
		// Subclasses that override this must call the base method, or the PrepareEnter event is
		// never sent.
		Messenger.Broadcast(BusEvent.BonusEvents.PrepareEnter);
	}

	//Animacion de entrar, extras si se requiere se ejecutan aqui
	public virtual void OnStartBonus() {  }

	//Animacion de salir del bonus, las animaciones o ejecuciones que se requieran hacer desde que va a salir del bonus
	//Ocurre antes de ejecutarse el ExitBonus
	public virtual void OnPrepareExit(){
		// Subclasses that override this must call the base method, or the PrepareExit event is
		// never sent.
		Messenger.Broadcast(BusEvent.BonusEvents.PrepareExit);
	}
	//Animacion de salir del bonus, extras si se requiere se ejecutan aqui
	public virtual void OnExitBonus() {  }
}
