/// <summary>
/// Groups two nested enums: tile kinds with off and on states, and game selection modes.
/// </summary>
public class BelrafenTilesConstants {
	
	public enum TileTypes
	{
		LShape,
		TShape,
		CrossShape,
		StraightLine,
		ThreeOutlet,
		TwoOutlet,
		OneOutlet,
		OneInlet,
		Off,
		On
	}
	
	public enum GameSelectionType{
		OnePlayerEasy,
		OnePlayerHard,
		TwoPlayerOneBelrafen,
		TwoPlayerTwoBelrafen
		
	}
}
