/// <summary>
/// Whether each note key's button (0 = fist, 1 = jump) is held down.
/// </summary>
public static class TouchManager
{
    public static bool[] isButtonHolded = new bool[2];
}
