/*
 * Holds the flag GameView checks to mark the tutorial as played.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	public static bool tutorialIsActive;
}
