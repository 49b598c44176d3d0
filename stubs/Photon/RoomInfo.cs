// Stands in for Photon PUN's RoomInfo: a room as the lobby lists it.
public class RoomInfo
{
    public string Name { get; internal set; }
    public bool IsOpen { get; internal set; }
}
