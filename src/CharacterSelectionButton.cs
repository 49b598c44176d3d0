/*
 * One slot on the character wheel: SetCharacter gives it an id, a label and a thumbnail, and
 * OnClick loads that character and makes this slot the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionButton : MonoBehaviour {

	public Image buttonImage;
	public Image thumb;
	public Text textCharacterId;

	public int characterId;

	public void SetCharacter(int _characterId)
	{
		characterId = _characterId;
		textCharacterId.text = characterId.ToString ();

		LoadThumb ();
	}

	void LoadThumb()
	{
		Sprite _sprite;
		string path = "CharactersThumbs/" + characterId;
		_sprite = Resources.Load<Sprite>(path);
		// When no sprite exists at CharactersThumbs/<id>, the previous thumbnail stays.
		if(_sprite!= null)
		{
			thumb.sprite = _sprite;
		}
	}

	public void OnClick()
	{
		if (MenuManager.currentCharacterModelId != characterId)
		{
			MenuManager._main.LoadCharacter (characterId);
			CharacterSelectionScrollCircle._main.SelectButton (this);
			AudioManager.PlaySound ("selection_1");
		}
	}
}
