// Stands in for Photon PUN's RoomOptions.
public class RoomOptions
{
    public bool IsVisible = true;
    public byte MaxPlayers;
}
