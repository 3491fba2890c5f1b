/// <summary>
/// Game lifecycle states; ERROR is -1, WAIT 0, and LOADING onward count up from 1.
/// </summary>
public enum GameStatus
{
    ERROR = -1,
    WAIT = 0,

	LOADING,
	INIT,
	START,
	PLAY,
    PAUSE,
    RESUME,
	RESTART,
    REBORN,
    GAMEOVER
}
