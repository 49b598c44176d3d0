// Stands in for Photon PUN's DisconnectCause (the stand-in server never refuses a connection).
public enum DisconnectCause
{
    ExceptionOnConnect
}
