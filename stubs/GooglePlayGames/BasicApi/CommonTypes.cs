// Stand-in for Google Play Games' GooglePlayGames.BasicApi.CommonStatusCodes and UIStatus: the status codes of stats and of the platform's screens.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
    }

    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3,
    }
}
