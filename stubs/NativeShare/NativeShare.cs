// Stands in for the NativeShare plug-in (the phone's share sheet): keeps the last shared text.
public class NativeShare
{
    public static NativeShare _sharer = new NativeShare();
    public string lastShared;

    public void Share(string body, string filePath, string url, string subject)
    {
        lastShared = body;
    }
}
