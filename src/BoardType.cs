/// <summary>
/// Board kinds numbered 0 to 12; Max, valued 13, follows them.
/// </summary>
public enum BoardType{
	Tron,
	Tiki,
	Tape,
	Soda,
	Hover,
	HotRod,
	Gummy,
	Carpet,
	Skate00,
	Skate01,
	DefaultBoard,
	SuperBoard,
	SkateBoard,
	Max
}
