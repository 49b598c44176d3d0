/*
 * Fills one player's result panel with thumbnail, win or loss text and score, and shows correct
 * keys out of MidiParser.numKeys plus wrong keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPlayerStats : MonoBehaviour
{
	public Text textPlayerName;
	public Text textWinLoose;
	public Text textStat1;
	public Text textStat2;
	public Image thumb;
	public Image bgPanel;
	public Sprite spriteBgLoose;

	public void Initialize(Player player)
	{
		this.thumb.sprite = Resources.Load<Sprite>("CharactersThumbs/" + player.characterModel);
		if (player.isWinner)
		{
			this.textWinLoose.text = LanguageManager.GetString("victory");
		}
		else
		{
			this.textWinLoose.text = LanguageManager.GetString("defeated");
			// Only losers change background; winners keep the panel's current sprite.
			this.bgPanel.sprite = this.spriteBgLoose;
		}
		this.textPlayerName.text = player.user.name;
		// Writes the clamp back into the player, so correct keys never exceed the parsed key
		// count.
		player.keysCorrect = Mathf.Clamp(player.keysCorrect, 0, MidiParser.numKeys);
		this.textStat1.text = Utils.GetIntFormated(player.score);
		this.textStat2.text = LanguageManager.GetString("key_correct") + ": " + player.keysCorrect + "/" + MidiParser.numKeys + "\n" + LanguageManager.GetString("key_wrong") + ": " + player.keysWrong;
	}
}
