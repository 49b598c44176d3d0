// Stands in for the platform sign-in (Google Play Games / iCloud): signs in as a local account.
using System;

namespace FenbeTec
{
    public class LocalPlatformLogin : PlatformLogin
    {
        public static bool failLogIn;
        private bool loggedIn;

        public override event Action OnLogInSuccess;
        public override event Action OnLogInFail;
        public override event Action<LoginStatus> OnConnectionChange;

        public override bool IsLoggedIn() { return loggedIn; }
        public override void Initialize() { }
        public override void LogOut() { loggedIn = false; }

        public override void LogIn()
        {
            if (failLogIn)
            {
                if (OnLogInFail != null) OnLogInFail();
                return;
            }
            loggedIn = true;
            if (OnLogInSuccess != null) OnLogInSuccess();
        }
    }
}
