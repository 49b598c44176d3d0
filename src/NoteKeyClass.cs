/*
 * Drives one on-screen key of a chart. Initialize binds it to a trail and a MidiKeyEvent, syncs
 * its spawn animation to the music and picks its look. The destroy methods hide it; NOTE_OFF end
 * keys also shut their hold trail, and only start keys cost score on a miss.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;
using UnityEngine.UI;

public class NoteKeyClass : MonoBehaviour
{
	public enum NoteKeys
	{
		fist = 1,
		jump = 2
	}

	public enum NoteTypes
	{
		NORMAL,
		HOLD,
		NOTE_OFF
	}

	public NoteKeyClass.NoteKeys noteKey;
	public MidiParser.MidiKeyEvent keyEvent;
	public Image keyIcon;
	public bool isEnabled;
	public bool canBePlayed;
	public int keyLenght;
	public float keyMusicPosition;
	public GameView.Trail trail;
	public NoteKeyHoldTrail holdTrail;
	public Animator animator;
	public GameObject particleEmiter;

	public void Initialize(GameView.Trail _trail, NoteKeyClass.NoteKeys _noteKey, float _keyMusicPosition, MidiParser.MidiKeyEvent _keyEvent, int keyLength = 0)
	{
		// Switching the object off and on re-runs its enable step, so a key initialized again
		// starts its components fresh.
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		this.holdTrail = null;
		this.trail = _trail;
		this.noteKey = _noteKey;
		this.keyMusicPosition = _keyMusicPosition;
		this.canBePlayed = true;
		this.keyEvent = _keyEvent;
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		base.transform.localPosition = Vector3.zero;
		this.animator = base.gameObject.GetComponent<Animator>();
		if (this.animator != null)
		{
			this.animator.Play("Spawn");
			this.animator.speed = 1f;
			// Aligns the animation to the music: with music at 9.5 and the key at 10, Spawn starts
			// 0.5 into its timeline, one unit before the key's time.
			this.animator.SetTime(BaseRhythmGame.musicSource.time - (this.keyEvent.time - 1f));
		}
		if (this.keyEvent.noteType == NoteKeyClass.NoteTypes.NORMAL || this.keyEvent.noteType == NoteKeyClass.NoteTypes.HOLD)
		{
			this.keyIcon.sprite = Resources.Load<Sprite>("UI/Game/b_" + this.noteKey);
			this.keyIcon.color = Color.white;
			this.particleEmiter.SetActive(true);
		}
		else
		{
			// End keys of a hold get a fully transparent icon and no particles.
			this.keyIcon.sprite = Resources.Load<Sprite>("UI/Game/HoldKeyEnd");
			this.keyIcon.color = new Color(1f, 1f, 1f, 0f);
			this.particleEmiter.SetActive(false);
		}
		this.isEnabled = true;
	}

	public void DestroyKeyWithAnimation()
	{
		this.particleEmiter.SetActive(false);
		this.RemoveTrailInCase();
		// The object stays active and isEnabled stays true so the Destroy clip can play.
		this.animator.Play("Destroy");
	}

	public void DestroyFromMistake()
	{
		this.DestroyKey();
		// NOTE_OFF keys vanish on a miss without the 500-point penalty or a wrong-key count.
		if (this.keyEvent.noteType != NoteKeyClass.NoteTypes.NOTE_OFF)
		{
			AudioManager.PlaySound("noteWrong");
			GameManager.AddScoreToMe(-500);
			GameManager.player_Mine.keysWrong++;
			GameManager.MakeMistake();
		}
	}

	private void RemoveTrailInCase()
	{
		if (this.keyEvent.noteType == NoteKeyClass.NoteTypes.NOTE_OFF && this.holdTrail != null)
		{
			this.holdTrail.DisableKey();
		}
	}

	public void StartHoldingTrail()
	{
		if (this.holdTrail != null)
		{
			this.holdTrail.StartHolding();
		}
	}

	public void DestroyTrail()
	{
		if (this.holdTrail != null)
		{
			this.holdTrail.Desactivate();
		}
	}

	public void DestroyKey()
	{
		this.particleEmiter.SetActive(false);
		this.isEnabled = false;
		base.gameObject.SetActive(false);
		this.RemoveTrailInCase();
	}

	public void DesactivateKey()
	{
		this.canBePlayed = false;
	}
}
