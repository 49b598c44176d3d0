/*
 * Runs a wheel of character buttons that rotate with pivotPoint. Each frame a drag in the left
 * quarter of the screen spins the pivot; otherwise the wheel either eases the selected button
 * toward centeredPoint or lets its spin decay. Buttons are kept upright and enlarged near the
 * centre, where an unselected one clicks itself once auto-scroll is off. SelectButton swaps
 * sprites, turns auto-scroll on and relabels the buttons around the selection, so 8 buttons cycle
 * through 10 characters. _main, selectedButton and autoScroll are static and shared with
 * CharacterSelectionButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionScrollCircle : MonoBehaviour {

	public static CharacterSelectionScrollCircle _main;

	public Transform pivotPoint;

	private float scrollFactor = 30;
	private float maxScrollSpeed = 10;

	private float slideValue;

	public CharacterSelectionButton[] buttons;
	public static CharacterSelectionButton selectedButton;

	public Transform centeredPoint;
	private Vector3 centeredPointPosition;

	public Sprite[] spriteButtons;

	public static bool autoScroll;

	private int numButtons = 8;
	private int numCharacters = 10;
	// Use this for initialization
	void Start () 
	{
		// _main must be set first, because SelectButton reads _main.buttons and
		// _main.spriteButtons.
		_main = this;

		// centeredPoint must carry a CharacterSelectionButton; the labels this sets are
		// overwritten by the loop and by UpdateButtonsOrder below.
		SelectButton (centeredPoint.gameObject.GetComponent<CharacterSelectionButton> ());

		centeredPointPosition = centeredPoint.position;

		autoScroll = false;
		int id = 1;
		foreach (var item in buttons)
		{
			item.SetCharacter (id);
			id += 1;
		}

		// Puts the last stored character (1 when none is stored) on button 0 and labels its
		// neighbours.
		UpdateButtonsOrder (PlayerPrefs.GetInt ("LAST_CHARACTER", 1), 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (pivotPoint != null)
		{
			if ( Input.GetMouseButton(0) )
			{
				if (Input.mousePosition.x < Screen.width / 4)
				{
					if (Application.platform == RuntimePlatform.OSXEditor)
					{
						slideValue = Time.deltaTime * Input.GetAxis ("Mouse Y") * scrollFactor;
					} else if (Input.touchCount > 0){ // Touch
						slideValue = Time.deltaTime * Input.GetTouch (0).deltaPosition.y * scrollFactor;
					}

					// Limits the spin to 10 degrees per frame in either direction.
					slideValue = Mathf.Clamp (slideValue, -maxScrollSpeed, maxScrollSpeed);

					autoScroll = false;
				} 
				else 
				{
					if (autoScroll)
					{
						float distance = selectedButton.transform.position.y - centeredPointPosition.y;
						// Proportional pull: the further the selected button sits above or below
						// the centre, the faster the wheel turns, slowing as it closes in.
						slideValue = -distance * Time.deltaTime;
					} else
					{
						slideValue = Mathf.Lerp (slideValue, 0, Time.deltaTime);
					}

				}
			} else 
			{
				if (autoScroll)
				{
					float distance = selectedButton.transform.position.y - centeredPointPosition.y;
					slideValue = -distance * Time.deltaTime;
				} else
				{
					slideValue = Mathf.Lerp (slideValue, 0, Time.deltaTime);
				}


			}


			pivotPoint.Rotate (0, 0, slideValue);

		} 

		foreach (var item in buttons)
		{
			if(item!=null)
			{
				// Cancels the rotation inherited from pivotPoint so the buttons stay upright.
				item.transform.rotation = Quaternion.identity;


				float distance = Vector3.Distance (item.transform.position, centeredPointPosition);
				if (distance < 50)
				{
					item.transform.localScale = Vector3.Lerp(item.transform.localScale, new Vector3(1.2f,1.2f,1.2f), Time.deltaTime*8);
					// A button reaching the centre during a manual spin selects itself; while
					// auto-scroll is on this is skipped, so the snap toward the chosen button is
					// not interrupted.
					if (selectedButton != item && !autoScroll)
					{
						item.OnClick ();
					}
				} 
				else 
				{
					item.transform.localScale = Vector3.Lerp(item.transform.localScale, new Vector3(1f,1f,1f), Time.deltaTime*8);
				}
			}
		}
	}

	public void UpdateButtonsOrder(int characterId, int buttonIndex)
	{
		Debug.Log ("Button Index:" + buttonIndex);
		// Relabels two buttons on each side; for characterId 1 at buttonIndex 0, button 1 gets 2,
		// button 2 gets 3, button 7 gets 10 and button 6 gets 9.
		UpdateButtonsIds (buttonIndex, characterId, 1);
		UpdateButtonsIds (buttonIndex, characterId, 2);
		UpdateButtonsIds (buttonIndex, characterId, -1);
		UpdateButtonsIds (buttonIndex, characterId, -2);
		buttons [buttonIndex].SetCharacter (characterId);
		// Moving the centre button last among its siblings draws it over the others.
		buttons [buttonIndex].transform.SetAsLastSibling ();
	}

	public void UpdateButtonsIds(int targetButtonIndex, int currentCharacterId, int value)
	{
		targetButtonIndex += value;
		// A single wrap suffices because value stays within the ring size here, and characters run
		// 1 to 10.
		if (targetButtonIndex < 0)
		{
			targetButtonIndex += numButtons;
		} else if (targetButtonIndex >= numButtons)
		{
			targetButtonIndex -= numButtons;
		}

		int newCharacterIndex = currentCharacterId + value;

		if (newCharacterIndex <= 0)
		{
			newCharacterIndex += numCharacters;
		}

		if (newCharacterIndex > numCharacters)
		{
			newCharacterIndex -= numCharacters;
		}

		buttons [targetButtonIndex].SetCharacter (newCharacterIndex);
	}

	public float GetClosestPoint(float currentAngle, int numSteps)
	{
		float dist = float.PositiveInfinity;
		float closest = 0;
		// Integer division: 8 steps give 45, 7 give 51, and 0 throws DivideByZeroException. Angles
		// do not wrap, so 350 with 8 steps returns 315.
		float step = 360 / numSteps;

		for (int i = 0; i < numSteps; i++)
		{
			float pointPosition = step * i;
			float pointDist = Mathf.Abs(currentAngle - pointPosition);
			if (pointDist < dist)
			{
				dist = pointDist;
				closest = pointPosition;
			}
		}

		return closest;
	}

	public CharacterSelectionButton GetFurthestPoint()
	{
		CharacterSelectionButton _element = null;
		// Starting at 0, only buttons at negative x qualify; the lowest x wins, or null is
		// returned if none.
		float dist = 0;
		foreach (var item in buttons)
		{
			float xPos = item.transform.position.x;
			if (xPos < dist)
			{
				dist = xPos;
				_element = item;
			}

		}
		return _element;
	}

	public void SelectButton (CharacterSelectionButton _button)
	{
		selectedButton = _button;
		autoScroll = true;

		int elementId = 0;
		int highlightedId = 0;
		// highlightedId ends as the index of _button in buttons, or 0 if it is not among them.
		foreach (var item in _main.buttons)
		{
			if (item == selectedButton)
			{
				item.buttonImage.sprite = _main.spriteButtons [1];
				highlightedId = elementId;
			}
			else if (item != selectedButton)
			{
				item.buttonImage.sprite = _main.spriteButtons [0];
			}
			elementId += 1;
		}

		UpdateButtonsOrder (_button.characterId, highlightedId);
	}
}
