/*
 * Tracks a score, a play timer and the current and total wave numbers, and rewrites three tagged
 * UI text labels from them every frame. Other code drives the state through Reset, the timer
 * switches, AddScore and the wave setters.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreHandler : MonoBehaviour {
	private int			score;
	private int			actWave;
	private int			maxWaves;
	private float		timeAcc;
	private	bool		timerActive;
	private Text		scoreLabel;
	private Text		timeLabel;
	private Text		waveLabel;

	// Use this for initialization
	void Start () {
		// Each tagged object must exist when Start runs, or the lookup fails.
		scoreLabel = GameObject.FindGameObjectWithTag("ScoreUI").GetComponentInChildren(typeof(Text)) as Text;
		timeLabel = GameObject.FindGameObjectWithTag("TimeUI").GetComponentInChildren(typeof(Text)) as Text;
		waveLabel = GameObject.FindGameObjectWithTag("WaveUI").GetComponentInChildren(typeof(Text)) as Text;
	}

	/// <summary>
	/// Wave values are kept, and the timer stays stopped until StartTimer is called.
	/// </summary>
	public void Reset () {
		score = 0;
		timeAcc = 0;
		timerActive = false;
	}

	public void StopTimer () {
		timerActive = false;
	}

	public void StartTimer () {
		timerActive = true;
	}

	public void AddScore(int extraScore) {
		score += extraScore;
	}

	public void SetActWave (int _actWave) {
		actWave = _actWave;
	}

	public void SetMaxWaves (int _maxWaves) {
		maxWaves = _maxWaves;
	}

	// Update is called once per frame
	void Update () {
		if (timerActive) {
			timeAcc += Time.deltaTime;
		}

		// The cast drops fractional seconds first, so 125.7 seconds shows as 02:05.
		int minutes = (int)timeAcc / 60;
		int seconds = (int)timeAcc % 60;

		scoreLabel.text = string.Format("SCORE: {0:00000000}", score);
		timeLabel.text = string.Format("TIME: {0:00}:{1:00}", minutes, seconds);
		waveLabel.text = string.Format("Wave: {0:00}/{1:00}", actWave, maxWaves);
	}
}
