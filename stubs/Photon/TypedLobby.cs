// Stands in for Photon PUN's TypedLobby.
public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
