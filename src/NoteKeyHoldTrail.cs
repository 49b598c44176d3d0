/*
 * Stretches a UI bar each frame from a hold's start key toward its end key and tracks whether the
 * player is holding it. InitializeTrail places it under the trail at the start key. StartHolding
 * and Desactivate switch the tint and the left or right hold effects. LateUpdate resizes the bar,
 * awards a point per frame while the matching button stays down, and disables the trail once its
 * keys are gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoteKeyHoldTrail : MonoBehaviour
{
	public int noteTypeId;
	public Transform noteKeyStart;
	public Transform noteKeyEnd;
	public Transform ringGO;
	public Transform ringGOTint;
	public RectTransform rectTransform;
	public int trailId;
	public GameView.Trail trail;
	private Vector3 initialPosition;
	private Vector3 initialRectScale = Vector3.zero;
	public bool isBeingHolded;
	private Camera camera;
	private Vector3 lastTrailHeight;

	public void InitializeTrail(Transform parent, int noteTrailId, int _noteTypeId, GameView.Trail trailTarget)
	{
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		this.noteKeyStart = parent;
		this.trailId = noteTrailId;
		this.noteKeyEnd = null;
		this.isBeingHolded = false;
		this.trail = trailTarget;
		base.transform.SetParent(this.trail.trailGO.transform);
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		base.transform.localPosition = Vector3.zero;
		base.transform.position = this.noteKeyStart.position;
		this.initialPosition = this.noteKeyStart.position;
		this.noteTypeId = _noteTypeId;
		// noteTypeId counts from 1, so it indexes both the colour list and
		// TouchManager.isButtonHolded at id minus 1.
		this.ringGOTint.GetComponent<Image>().color = GameManager.instanceRef.gameView.noteKeyColors[this.noteTypeId - 1];
		this.rectTransform = base.gameObject.GetComponent<RectTransform>();
		this.camera = Camera.main;
		base.gameObject.SetActive(true);
	}

	public void StartHolding()
	{
		this.isBeingHolded = true;
		this.ringGOTint.GetComponent<Image>().color = GameManager.instanceRef.gameView.colorTrailHolded;
		// Id 1 uses the left effects; every other id uses the right ones.
		if (this.noteTypeId == 1)
		{
			GameManager.instanceRef.gameEffectsManager.PlayNoteKeyHoldedLeft();
		}
		else
		{
			GameManager.instanceRef.gameEffectsManager.PlayNoteKeyHoldedRight();
		}
	}

	public void Desactivate()
	{
		this.isBeingHolded = false;
		this.ringGOTint.GetComponent<Image>().color = GameManager.instanceRef.gameView.colorTrailCanceled;
		if (this.noteTypeId == 1)
		{
			GameManager.instanceRef.gameEffectsManager.StopNoteKeyHoldedLeft();
		}
		else
		{
			GameManager.instanceRef.gameEffectsManager.StopNoteKeyHoldedRight();
		}
	}

	public void DisableKey()
	{
		this.noteKeyStart = null;
		this.noteKeyEnd = null;
		this.Desactivate();
		base.gameObject.SetActive(false);
	}

	private void LateUpdate()
	{
		// Both keys gone, or an inactive end key, disables the trail; the rest of this frame still
		// runs.
		if (this.noteKeyStart == null && this.noteKeyEnd == null)
		{
			Debug.LogWarning("ERROR DE PARENTS!");
			this.DisableKey();
		}
		if (this.noteKeyEnd != null && !this.noteKeyEnd.gameObject.activeSelf)
		{
			Debug.LogWarning("ERROR DE PARENTS!");
			this.DisableKey();
		}
		// The start point is taken before the bar moves this frame, and with no end key the end
		// point defaults to world (0, 15, 0).
		Vector3 startScreenPoint = this.camera.WorldToScreenPoint(base.transform.position);
		Vector3 endScreenPoint = this.camera.WorldToScreenPoint(new Vector3(0f, 15f, 0f));
		if (this.noteKeyStart != null && this.noteKeyStart.gameObject.activeSelf)
		{
			base.transform.position = this.noteKeyStart.position;
		}
		else
		{
			// Once the start key is gone or inactive, the bar's base sits on the trail's target
			// point.
			base.transform.position = this.trail.targetPoint.transform.position;
		}
		if (this.noteKeyEnd != null)
		{
			endScreenPoint = this.camera.WorldToScreenPoint(this.noteKeyEnd.position);
		}
		Vector3 trailSize = endScreenPoint - startScreenPoint;
		// The height loses 50 screen pixels and is clamped to 0..Screen.height. It is then eased
		// toward that value by deltaTime × 8, about 13% per frame at 60 fps.
		trailSize.y -= 50f;
		trailSize.y = Mathf.Clamp(trailSize.y, 0f, Screen.height);
		this.lastTrailHeight = Vector3.Lerp(this.lastTrailHeight, trailSize, Time.deltaTime * 8f);
		this.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.lastTrailHeight.y);
		if (this.isBeingHolded)
		{
			if (!TouchManager.isButtonHolded[this.noteTypeId - 1])
			{
				this.Desactivate();
			}
			else
			{
				// One point per frame held, so the gain depends on frame rate.
				GameManager.player_Mine.score++;
				GameManager.instanceRef.gameView.UpdatePlayersLife();
			}
		}
		this.ringGO.transform.position = Camera.main.transform.position;
		this.ringGO.transform.localPosition = new Vector3(this.ringGO.transform.localPosition.x, this.ringGO.transform.localPosition.y, 0f);
	}
}
