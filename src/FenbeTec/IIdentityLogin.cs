/*
 * Platform sign-in contract: log in and out, ask whether signed in, and hear results and
 * connection changes.
 */
using System;

namespace FenbeTec
{
    public interface IIdentityLogin
    {
        event Action OnLogInSuccess;
        event Action OnLogInFail;
        event Action<LoginStatus> OnConnectionChange;
        bool IsLoggedIn();
        void Initialize();
        void LogIn();
        void LogOut();
    }
}
