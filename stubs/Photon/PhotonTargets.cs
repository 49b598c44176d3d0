// Stands in for Photon PUN's PhotonTargets.
public enum PhotonTargets
{
    All,
    Others
}
