/// <summary>
/// Serializable stage values, from NOTAvailabe (-1) through Failed (7).
/// </summary>
[System.Serializable]
public enum IronSourceStage
{
  NOTAvailabe = -1,
  Checking = 0,
  Availabe = 1,
  Opened = 2,
  Closed = 3,
  Started = 4,
  Ended = 5,
  Rewarded = 6,
  Failed = 7,
}
