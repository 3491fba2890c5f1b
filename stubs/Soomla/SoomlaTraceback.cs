// Stand-in for Soomla Traceback's Soomla.Traceback.SoomlaTraceback: Initialize records the app key, user id and test mode it starts with.
namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static bool initialized;
        public static string appKey;
        public static string userId;
        public static bool testMode;

        public static void Initialize(string appKey, string userId, bool testMode)
        {
            SoomlaTraceback.appKey = appKey;
            SoomlaTraceback.userId = userId;
            SoomlaTraceback.testMode = testMode;
            initialized = true;
        }
    }
}
