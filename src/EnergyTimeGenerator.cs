/*
 * Regenerates lives over time and shows the countdown. Initialize first checks the 24-hour
 * unlimited-lives expiry stored on the user: while it lies ahead, lives are held at the maximum
 * and an infinity icon replaces the timer; once passed, it is cleared. Otherwise, with lives below
 * the maximum, it ensures a next-life time exists and runs CheckTime once a second, which grants a
 * life when that time arrives and schedules the next one 10 minutes later. Times are kept on
 * UserManager.user as DateTime.ToString text and read back with DateTime.Parse.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyTimeGenerator : MonoBehaviour {

	public Text textNextLife;
	public GameObject iconInfinity;
	public static EnergyTimeGenerator _main;

	int minutesForNewLife = 10;

	public static bool userHave24hLifes;

	public void Initialize()
	{
		_main = this;

		textNextLife.text = string.Empty;
		textNextLife.gameObject.SetActive (true);
		iconInfinity.SetActive (false);

		if (UserManager.user.life24HoursExpireTime != null && UserManager.user.life24HoursExpireTime != string.Empty)
		{
			System.DateTime _currentDate = System.DateTime.Now;
			System.DateTime _targetDate = System.DateTime.Parse (UserManager.user.life24HoursExpireTime);

			Debug.Log ("User have 24hours life: " + _currentDate.ToString() + " // " + _targetDate.ToString());

			if (_currentDate > _targetDate)
			{
				UserManager.user.life24HoursExpireTime = string.Empty;
				UserManager.SaveUserLocalData ();
				// RestartTimer clears nextLifeTime and calls Initialize again, which now takes the
				// no-expiry path and starts a fresh countdown if lives are short.
				RestartTimer ();
				userHave24hLifes = false;
			} else {
				userHave24hLifes = true;
				textNextLife.gameObject.SetActive (false);
				iconInfinity.SetActive (true);

				UserManager.user.lifes = AppConfig.numMaxLifes;
				MenuUIController._main.UpdateUserInfo ();
				MenuUIController._main.UpdateEnergyBar ();
				return;
			}

		} else {
			userHave24hLifes = false;
		}

		if (UserManager.user.lifes < AppConfig.numMaxLifes)
		{
			if (UserManager.user.nextLifeTime != null && UserManager.user.nextLifeTime == string.Empty)
			{
				SetNextLifeTime ();
			}

			StartCheckingEverySecond ();
		}
	}

	public static void Set24HoursWithLife()
	{
		System.DateTime _currentDate = System.DateTime.Now;
		_currentDate = _currentDate.AddDays (1);

		UserManager.user.life24HoursExpireTime = _currentDate.ToString();
		userHave24hLifes = true;
		// Needs _main set; Initialize then sees an unexpired date, fills lives and shows the
		// infinity icon.
		_main.Initialize ();
		UserManager.SaveUserLocalData ();
	}

	void SetNextLifeTime()
	{
		System.DateTime _currentDate = System.DateTime.Now;

		if (UserManager.user.nextLifeTime != null && UserManager.user.nextLifeTime != string.Empty)
		{
			// Chaining from the previous target rather than now grants lives missed while away,
			// one per tick: a target 25 minutes past gives lives at targets -25, -15 and -5, then
			// the next lands 5 minutes ahead.
			_currentDate = System.DateTime.Parse (UserManager.user.nextLifeTime);
		}


		_currentDate = _currentDate.AddMinutes (minutesForNewLife);

		UserManager.user.nextLifeTime = _currentDate.ToString();

		// With lives full, RestartTimer empties the stored next-life time again and the per-second
		// check stops.
		if (UserManager.user.lifes >= AppConfig.numMaxLifes)
		{
			RestartTimer ();
			textNextLife.text = string.Empty;
			CancelInvoke ("CheckTime");
		}
		UserManager.SaveUserLocalData ();
	}

	public void StartCheckingEverySecond()
	{
		CancelInvoke ("CheckTime");
		InvokeRepeating ("CheckTime", 1, 1);
	}

	void Update()
	{
		if (UserManager.user != null && UserManager.user.lifes >= AppConfig.numMaxLifes)
		{
			textNextLife.text = "FULL";
			// Destroys only this component, not its GameObject, leaving "FULL" as the last text.
			Destroy (this);
		}
	}

	void CheckTime()
	{
		if (UserManager.user.nextLifeTime == null || UserManager.user.nextLifeTime == string.Empty)
			return;

		System.DateTime _currentDate = System.DateTime.Now;
		System.DateTime _targetDate = System.DateTime.Parse (UserManager.user.nextLifeTime);
		System.TimeSpan _difference = _targetDate - _currentDate;

		// The one-second margin grants the life on the tick that reaches the target.
		if (_difference.TotalSeconds <= 1)
		{
			UserManager.AddLife (1);
			UserManager.SaveUserLocalData ();
			MenuUIController._main.UpdateEnergyBar ();
			SetNextLifeTime ();
		} else 
		{
			// Remaining time as minutes:seconds, e.g. 9 min 5 s shows 09:05; whole hours are not
			// shown.
			System.DateTime _dateDifference = new System.DateTime(_difference.Ticks);
			textNextLife.text = _dateDifference.ToString ("mm:ss");
		}
	}

	public static void RestartTimer()
	{
		UserManager.user.nextLifeTime = string.Empty;
		if (_main != null)
		{
			_main.Initialize ();
		}
	}
}
