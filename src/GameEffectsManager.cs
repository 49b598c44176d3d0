using UnityEngine;

/// <summary>
/// The effects shown while a hold note is held, one per side.
/// </summary>
public class GameEffectsManager : MonoBehaviour
{
    public GameObject effectHoldLeft;
    public GameObject effectHoldRight;

    public void PlayNoteKeyHoldedLeft()
    {
        effectHoldLeft.SetActive(true);
    }

    public void StopNoteKeyHoldedLeft()
    {
        effectHoldLeft.SetActive(false);
    }

    public void PlayNoteKeyHoldedRight()
    {
        effectHoldRight.SetActive(true);
    }

    public void StopNoteKeyHoldedRight()
    {
        effectHoldRight.SetActive(false);
    }
}
