/// <summary>
/// Firebase progress and outcome states, numbered from UnAvailable at 0.
/// </summary>
public enum FirebaseStatus
{
    UnAvailable = 0,
    Checking,
    Available,
    Initialing,
    Initialized,
    Getting,
    Completed,
    Faulted,
    Canceled,
    TimeOut,
    NoInternet,
    UnkownError
}
