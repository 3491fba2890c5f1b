/// <summary>
/// Serializable choice between star and circle movement, STAR 0, CIRCLE 1.
/// </summary>
[System.Serializable]
public enum ObjectMoveType
{
	STAR,
	CIRCLE
}
