// Stands in for Photon PUN's Room: a room the stand-in server keeps.
public class Room : RoomInfo
{
    internal bool visible;
    internal int players = 1;

    internal Room(string name, bool visible)
    {
        Name = name;
        IsOpen = true;
        this.visible = visible;
    }
}
