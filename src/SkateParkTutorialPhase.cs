/// <summary>
/// Tutorial steps: Step0 is -1, numbered steps 0 to 10, Completed 11.
/// </summary>
public enum SkateParkTutorialPhase {
	Step0		= -1,
	JumpStep1 	= 0,
	CrouchStep2 = 1,
	JumpStep3	= 2,
	CrouchStep4	= 3,
	JumpStep5	= 4,
	MoveRightStep6 	= 5,
	JumpStep7 	= 6,
	MoveLeftStep8 	= 7,
	JumpStep9 	= 8,
	JumpStep10	= 9,
	MoveRightStep11	= 10,
	Completed	= 11
}
