// Stands in for Photon PUN's PhotonPlayer.
public class PhotonPlayer
{
    public string NickName;

    public PhotonPlayer(string nickName)
    {
        NickName = nickName;
    }

    public override string ToString()
    {
        return NickName;
    }
}
