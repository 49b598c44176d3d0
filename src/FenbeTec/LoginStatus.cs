/*
 * The two connection states OnConnectionChange reports: signed out or signed in.
 */
namespace FenbeTec
{
    public enum LoginStatus
    {
        LoggedOut,
        LoggedIn
    }
}
