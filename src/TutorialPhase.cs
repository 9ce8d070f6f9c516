public enum TutorialPhase
{	
	Crouch 		= 0,
	Jump 		= 1,
	MoveLeft 	= 2,
	MoveRight 	= 3,
	Board 		= 4,
	/// <summary>
	/// MovementTutorial is implicitly 5, continuing after Board's explicit 4.
	/// </summary>
	MovementTutorial,
	/// <summary>
	/// The basic tutorial is complete once its last phase, MovementTutorial, is.
	/// </summary>
	Completed = MovementTutorial,
}
