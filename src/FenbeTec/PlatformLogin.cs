/*
 * Abstract MonoBehaviour base for login providers. Subclasses implement IIdentityLogin's
 * initialization, login, logout and status query, along with the success, failure and
 * connection-change events.
 */
using UnityEngine;

namespace FenbeTec
{
    public abstract class PlatformLogin : MonoBehaviour, IIdentityLogin
    {


        #region IIdentityLogin implementation

        public abstract event System.Action OnLogInSuccess;

        public abstract event System.Action OnLogInFail;

        public abstract event System.Action<LoginStatus> OnConnectionChange;

        public abstract bool IsLoggedIn();

        public abstract void Initialize();

        public abstract void LogIn();

        public abstract void LogOut();

        #endregion
    }

}
