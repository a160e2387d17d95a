using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// Timer.
/// </summary>
public class Timers : MonoBehaviour
{
	#region Private fields
	/// <summary>
	/// Text showing minutes, seconds, and milliseconds values of the stopwatch.
	/// </summary>
	[SerializeField]
	private Text m_Timer;

	/// <summary>
	/// Text showing the lap time.
	/// </summary>
	[SerializeField]
	private Text m_PreviousTimer;

	/// <summary>
	/// The main timer.
	/// </summary>
	private Stopwatch m_StopWatch;

	/// <summary>
	/// The lap timer.
	/// </summary>
	private Stopwatch m_CurrentWatch;
	#endregion Private fields

	#region Public properties
	/// <summary>
	/// Getter of the elasped time of the lap timer.
	/// </summary>
	public TimeSpan elapsedTime => m_CurrentWatch.Elapsed;
	/// <summary>
	/// Getter of the value of the text elements showing the main timer.
	/// </summary>
	public string timer => m_Timer.text;
	/// <summary>
	/// Getter of the value of the text showing the lap timer.
	/// </summary>
	public string previousTimer => m_PreviousTimer.text;

	#endregion Public properties

	#region MoBehaviour
	private void Start()
	{
		GameManager.instance.SetScoreDisplay(this);
		m_StopWatch = new Stopwatch();
		m_CurrentWatch = new Stopwatch();
	}
	private void Update()
	{
		m_Timer.text = m_StopWatch.Elapsed.ToString(@"mm\:ss\.ff");
	}
	#endregion MonoBehaviour

	#region  Public internals

	/// <summary>
	/// Start the main timer and the lap timer.
	/// </summary>
	public void Lap()
	{
		m_StopWatch.Start();
		m_PreviousTimer.text = m_CurrentWatch.Elapsed.ToString(@"mm\:ss\.ff");
		m_CurrentWatch.Restart();
	}

	/// <summary>
	/// Stop the main timer and the lap timer.
	/// </summary>
	public void Stop()
	{
		m_StopWatch.Stop();
		m_CurrentWatch.Stop();
	}

	/// <summary>
	/// Stop the main timer and the lap timer and reset them.
	/// </summary>
	public void Clear()
	{
		m_StopWatch.Reset();
		m_CurrentWatch.Reset();
	}
	#endregion Public internals
}
