/*
 * Runs the ninja game mode as a singleton. On mission start it resets score and timers and starts
 * coroutines for throwing, recycling and fading cut pieces. On mission end it stops them, may
 * spawn a reward pinata, and returns every live target and cut piece to its pool. Each throw picks
 * a random pattern whose difficulty follows the player's hit ratio, and each spawner throws the
 * target kind the pattern lists at its cell. NinjaBlade reports hits through TargetCut, and sliced
 * pieces come from GetCutBody.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class NinjaSpawnerManager : MonoBehaviour
{
	/// <summary>
	/// Pairs a value with a game difficulty for inspector lists such as the ambient clips and the
	/// reward cards.
	/// </summary>
	[System.Serializable]
	private class DifficultyPair<T>
	{
		public T value
		{
			get { return m_Value; }
		}

		public GameManager.NinjaDifficulty difficulty
		{
			get { return m_Difficulty; }
		}

		[SerializeField]
		private GameManager.NinjaDifficulty m_Difficulty;
		[SerializeField]
		private T m_Value;
	}

	[SerializeField]
	private List<NinjaTarget> m_Prefabs = new List<NinjaTarget>();
	[SerializeField]
	private List<NinjaMeatSpawner> m_MeatSpawners = new List<NinjaMeatSpawner>();
	[SerializeField]
	private List<PatternElem> m_Patterns = new List<PatternElem>();

	[SerializeField]
	private NinjaTarget m_Prefab = null;

	[SerializeField]
	private Text m_ScoreText = null;

	[SerializeField]
	private List<RewardCanvas> m_Rewards = null;

	[SerializeField]
	private CutBody m_CutBodyPrefab = null;

	[SerializeField]
	private LightAnim m_Alarm = null;

	[SerializeField]
	private int m_ScoreOneStar = 50000;

	[SerializeField]
	private int m_ScoreTwoStars = 125000;

	[SerializeField]
	private int m_ScoreThreeStars = 250000;

	[SerializeField]
	private int m_GameDurationSeconds = 60;


	[SerializeField]
	private AudioClip m_VictorySound = null;

	[SerializeField]
	private AudioClip m_AlarmSound = null;

	[SerializeField]
	private int m_OpeningEffectDuration = 5;

	[SerializeField]
	private List<DifficultyPair<AudioClip>> m_Ambiants = new List<DifficultyPair<AudioClip>>();

	[SerializeField]
	private PinataTarget m_PinataTarget = null;

	[SerializeField]
	private RewardGroupAnim m_RewardGroup = null;

	[SerializeField]
	private List<DifficultyPair<NinjaCard>> m_Cards = new List<DifficultyPair<NinjaCard>>();

	[SerializeField]
	private List<Image> m_Stars = new List<Image>();

	[SerializeField]
	private List<AudioClip> m_OpeningSounds = new List<AudioClip>();

	[SerializeField]
	private ParticleSystem m_PartyFX = null;

	[SerializeField]
	private StarGroup m_StarGroup = null;


	private static NinjaSpawnerManager s_Instance = null;

	private float m_TimerBeforeNextThrow = 1f;

	/// <summary>
	/// One pool per target kind, keyed by each prefab's key; pattern cells look up their pool here.
	/// </summary>
	private Dictionary<PatternElem.BladeToCutElem, ObjectPool<NinjaTarget>> m_TargetPools = new Dictionary<PatternElem.BladeToCutElem, ObjectPool<NinjaTarget>>();

	/// <summary>
	/// Targets that have been thrown and not yet recycled.
	/// </summary>
	private HashSet<NinjaTarget> m_Targets = new HashSet<NinjaTarget>();

	/// <summary>
	/// Cut pieces currently out of the pool; these get faded each frame and reclaimed once they
	/// expire.
	/// </summary>
	private HashSet<CutBody> m_CutBodies = new HashSet<CutBody>();

	private ObjectPool<CutBody> m_CutBodiesPool = null;

	private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

	/// <summary>
	/// Patterns grouped under each difficulty flag they carry; filled once in Start.
	/// </summary>
	Dictionary<PatternElem.Difficulty, List<PatternElem>> m_SortedPatterns = new Dictionary<PatternElem.Difficulty, List<PatternElem>>();

	private AudioSource m_AudioSource = null;

	public static NinjaSpawnerManager instance { get { return s_Instance; } }

	private float m_GameTimer = 0f;
	private float m_OpeningFXDuration = 0f;

	private Coroutine m_UpdateRoutine = null;
	private Coroutine m_RecycleRoutine = null;
	private Coroutine m_Opening = null;
	private Coroutine m_CutBodyRecycleRoutine = null;
	private Coroutine m_CutBodyUpdateRoutine = null;

	private int m_Score = 0;
	private int m_ThrowNumber = 0;
	private int m_NbTargetsCut = 0;
	private int m_TotalTargetThrown = 0;

	/// <summary>
	/// Per-throw count of thrown targets and score earned, keyed by throw number; both are
	/// recreated at every mission start.
	/// </summary>
	private Dictionary<int, int> m_ThrowElems = null;
	private Dictionary<int, int> m_ThrowScore = null;

	public string scoreText
	{
		get
		{
			// Pads to at least four digits, so a score of 50 shows as 0050.
			return m_Score.ToString("0000");
		}
	}

	private bool m_Playing = false;

	private int m_NbStars = 0;

	private PinataTarget m_Pinata = null;

	private void Start()
	{
		// The first instance becomes the singleton and survives scene loads; any later one
		// destroys its GameObject before doing any setup.
		if (s_Instance == null)
		{
			s_Instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Debug.LogWarning($"[{name}] : Two instance of {GetType()}, destroying gameObject");
			Destroy(gameObject);
			return;
		}

		m_AudioSource = GetComponent<AudioSource>();

		m_SortedPatterns.Add(PatternElem.Difficulty.EASY, new List<PatternElem>());
		m_SortedPatterns.Add(PatternElem.Difficulty.MEDIUM, new List<PatternElem>());
		m_SortedPatterns.Add(PatternElem.Difficulty.HARD, new List<PatternElem>());

		// A pattern flagged EASY | MEDIUM goes into both of those lists.
		foreach (PatternElem elem in m_Patterns)
		{
			if (elem.difficulty.HasFlag(PatternElem.Difficulty.EASY))
			{
				m_SortedPatterns[PatternElem.Difficulty.EASY].Add(elem);
			}
			if (elem.difficulty.HasFlag(PatternElem.Difficulty.MEDIUM))
			{
				m_SortedPatterns[PatternElem.Difficulty.MEDIUM].Add(elem);
			}
			if (elem.difficulty.HasFlag(PatternElem.Difficulty.HARD))
			{
				m_SortedPatterns[PatternElem.Difficulty.HARD].Add(elem);
			}
		}


		foreach (NinjaTarget target in m_Prefabs)
		{
			// Only the first prefab with a given key gets a pool; each pool creates 15 inactive
			// instances whenever it runs dry.
			if (!m_TargetPools.ContainsKey(target.key))
			{
				m_TargetPools.Add(target.key, new ObjectPool<NinjaTarget>(target, 15, true));
			}

		}


		// Cut pieces come from their own pool, which grows 30 inactive instances at a time.
		m_CutBodiesPool = new ObjectPool<CutBody>(m_CutBodyPrefab, 30, true);

		GameManager.instance.OnStartMission += OnStartMission;
		GameManager.instance.OnEndMission += OnEndMission;
	}

	public void PlayVictorySound()
	{
		m_AudioSource.PlayOneShot(m_VictorySound);
	}

	public void PlayVictorySFX()
	{
		m_PartyFX.Play();
	}

	private void OnEndMission()
	{
		// The coroutines are stopped whether or not a game was playing; the null checks cover the
		// case where no mission has started yet.
		if (m_UpdateRoutine != null)
		{
			StopCoroutine(m_UpdateRoutine);
		}

		if (m_RecycleRoutine != null)
		{
			StopCoroutine(m_RecycleRoutine);
		}

		if (m_Opening != null)
		{
			StopCoroutine(m_Opening);
		}
		if (m_CutBodyRecycleRoutine != null)
		{
			StopCoroutine(m_CutBodyRecycleRoutine);
		}
		if (m_CutBodyUpdateRoutine != null)
		{
			StopCoroutine(m_CutBodyUpdateRoutine);
		}

		m_AudioSource.Stop();

		// A pinata left from the previous result is destroyed before any new one is made.
		if (m_Pinata)
		{
			Destroy(m_Pinata.gameObject);
			m_Pinata = null;
		}

		// Nothing more to clean up unless a ninja game was running.
		if (!m_Playing)
		{
			return;
		}


		// A finished game above the one-star score gets a pinata. The card comes from m_Cards
		// indexed by star count minus one, so 2 stars picks m_Cards[1].
		if (
			GameManager.instance.gameState == GameManager.GameState.Finished &&
			this.m_Score > m_ScoreOneStar)
		{
			m_Pinata = Instantiate(m_PinataTarget);
			m_Pinata.SetRewardGroup(m_RewardGroup);
			m_RewardGroup.transform.localScale = Vector3.zero;
			if (m_NbStars > 0)
			{
				m_Rewards[0].SetCard(m_Cards[m_NbStars - 1].value);
			}			
		}

		// Every live cut piece and target goes back to its pool. The sets are cleared after the
		// loops because they cannot change while they are being enumerated.
		foreach (CutBody body in m_CutBodies)
		{
			body.gameObject.SetActive(false);
			m_CutBodiesPool.Dispose(body);
		}

		m_CutBodies.Clear();

		foreach (NinjaTarget target in m_Targets)
		{
			target.TargetDispose();
			m_TargetPools[target.key].Dispose(target);
		}
		m_Targets.Clear();
		m_Playing = false;
	}

	/// <summary>
	/// Waits for the opening voice lines, then starts the alarm light and sound, plays the ambient
	/// clip that matches the current difficulty, and starts the game manager's timers.
	/// </summary>
	private IEnumerator StartSFXDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		m_Alarm.Play(m_OpeningEffectDuration);
		m_AudioSource.PlayOneShot(m_AlarmSound);

		var ambiant = m_Ambiants.Find((p) => p.difficulty == GameManager.instance.ninjaDifficulty)?.value;
		m_AudioSource.PlayOneShot(ambiant);
		GameManager.instance.StartTimers();
	}

	private void OnStartMission()
	{
		if (GameManager.instance.gameMode == GameManager.GameMode.Ninja)
		{
			float opening = 0f;

			// Opening voice lines play only for English; SoundManager.PlayAll's return value
			// becomes the delay, which stays 0 otherwise.
			if (Quarevo.Localization.Localization.GetLanguage() == Quarevo.Localization.Language.ENG)
			{
				opening = SoundManager.PlayAll(m_OpeningSounds);
			}

			// Reseeds UnityEngine.Random from the difficulty, so the random draws that follow
			// repeat from game to game at the same difficulty.
			Random.InitState((int)GameManager.instance.ninjaDifficulty * 2048);
			m_Score = 0;
			m_ScoreText.text = scoreText;

			for (int i = 0; i < m_Rewards.Count; i++)
			{
				m_Rewards[i].Hide();
			}

			// Throwing waits for the opening lines plus the opening effect, and the game clock
			// counts down only after that.
			m_OpeningFXDuration = opening + m_OpeningEffectDuration;
			m_GameTimer = m_GameDurationSeconds;
			m_ThrowElems = new Dictionary<int, int>();
			m_ThrowScore = new Dictionary<int, int>();
			m_ThrowNumber = 0;
			m_NbTargetsCut = 0;
			m_TotalTargetThrown = 0;
			m_TimerBeforeNextThrow = 1f;

			m_NbStars = 0;
			m_StarGroup.Show(0);

			// OnEndMission stops the game through these handles.
			m_UpdateRoutine = StartCoroutine(MyUpdate());
			m_RecycleRoutine = StartCoroutine(Recycle());
			m_CutBodyRecycleRoutine = StartCoroutine(CutBodyRecycle());
			m_CutBodyUpdateRoutine = StartCoroutine(CutBodyUpdate());
			m_Opening = StartCoroutine(StartSFXDelayed(opening));

			m_Playing = true;
		}
	}

	private IEnumerator CutBodyUpdate()
	{
		while (true)
		{
			foreach (CutBody body in m_CutBodies)
			{
				body.UpdateMaterialValues();
			}

			yield return m_WaitForEndOfFrame;
		}
	}

	/// <summary>
	/// Per-frame game loop: it runs the opening countdown first, then the game clock, the throw
	/// timer and the end-of-game check.
	/// </summary>
	private IEnumerator MyUpdate()
	{
		while (true)
		{
			if (m_OpeningFXDuration > 0)
			{
				m_OpeningFXDuration -= Time.deltaTime;
				yield return m_WaitForEndOfFrame;
				continue;
			}

			m_GameTimer -= Time.deltaTime;
			bool finished = m_GameTimer <= 0f;

			// After time runs out, the mission ends once the throw timer drops below -1. Since
			// that timer is at most 1.5 when time expires, this leaves roughly 1 to 2.5 s for the
			// last targets to be cut.
			if (finished && m_TimerBeforeNextThrow < -1f)
			{
				GameManager.instance.EndMission();
			}

			m_TimerBeforeNextThrow -= Time.deltaTime;

			if (m_TimerBeforeNextThrow <= 0f && !finished)
			{
				// Adding rather than assigning keeps the frame overshoot, so throws come on
				// average 1 s apart.
				m_TimerBeforeNextThrow += Random.Range(0.5f, 1.5f);

				SpawnMeat();
			}

			yield return m_WaitForEndOfFrame;
		}
	}

	private IEnumerator Recycle()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);
		while (true)
		{
			DoRecycle();

			yield return wait;
		}
	}

	/// <summary>
	/// Once per second, returns expired cut pieces to their pool. Candidates are collected first
	/// because the set cannot be changed while it is being enumerated.
	/// </summary>
	private IEnumerator CutBodyRecycle()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);
		while (true)
		{

			if (m_CutBodies.Count > 0)
			{
				HashSet<CutBody> needToRecycle = new HashSet<CutBody>();
				foreach (CutBody body in m_CutBodies)
				{
					if (Time.time >= body.destruction)
					{
						needToRecycle.Add(body);
					}
				}

				foreach (CutBody body in needToRecycle)
				{
					m_CutBodies.Remove(body);
					m_CutBodiesPool.Dispose(body);
				}
			}

			yield return wait;
		}
	}

	private void DoRecycle()
	{

		if (m_Targets.Count > 0)
		{
			HashSet<NinjaTarget> needToRecycle = new HashSet<NinjaTarget>();
			foreach (NinjaTarget target in m_Targets)
			{
				// Targets that fell below y = -1 or were cut get disposed and returned to the pool
				// of their key.
				if (target.transform.position.y < -1f || target.dirty)
				{
					needToRecycle.Add(target);
				}
			}

			foreach (NinjaTarget target in needToRecycle)
			{
				m_Targets.Remove(target);
				target.TargetDispose();
				m_TargetPools[target.key].Dispose(target);
			}
		}
	}

	/// <summary>
	/// Picks a difficulty from the hit ratio: 2 cut of 10 thrown gives EASY, 4 of 10 gives MEDIUM,
	/// 7 of 10 gives HARD, and no throws yet gives EASY.
	/// </summary>
	private PatternElem.Difficulty GetDifficulty()
	{
		if (m_TotalTargetThrown <= 0)
		{
			return PatternElem.Difficulty.EASY;
		}

		float ratio = ((float)m_NbTargetsCut) / m_TotalTargetThrown;

		if (ratio < 0.3f)
		{
			return PatternElem.Difficulty.EASY;
		}
		else if (ratio < 0.6f)
		{
			return PatternElem.Difficulty.MEDIUM;
		}
		else
		{
			return PatternElem.Difficulty.HARD;
		}

	}

	public void SpawnMeat()
	{
		PatternElem.Difficulty difficulty = GetDifficulty();
		List<PatternElem> sortedPatterns = m_SortedPatterns[difficulty];
		// Each difficulty must have at least one pattern, or this index is out of range.
		PatternElem pattern = sortedPatterns[Random.Range(0, sortedPatterns.Count)];

		Debug.Log($"{difficulty} {pattern.Name}");

		// Each call opens a new throw number, starting at 1, with zero targets and zero score.
		m_ThrowNumber++;
		m_ThrowElems.Add(m_ThrowNumber, 0);
		m_ThrowScore.Add(m_ThrowNumber, 0);

		foreach (var spawner in m_MeatSpawners)
		{
			// Each spawner throws the pooled kind that its grid cell lists, and None cells stay
			// empty; every kind a pattern uses needs a prefab in m_Prefabs.
			var elem = pattern.GetElem(spawner.row, spawner.column);
			if (elem != PatternElem.BladeToCutElem.None)
			{
				var meat = m_TargetPools[elem].Peek();
				meat.TargetPeek();
				meat.SetThrowId(m_ThrowNumber);
				m_ThrowElems[m_ThrowNumber]++;
				spawner.ThrowMeat(meat);

				m_Targets.Add(meat);
				m_TotalTargetThrown++;
			}

		}
	}

	/// <summary>
	/// Adds deltaScore to m_Score gradually over delay seconds, then adds the remainder in one
	/// step, updating the text and stars each frame. For example, 500 over 0.5 s is 1000 per
	/// second, about 16 per frame at 60 fps. A delta of zero or less does nothing.
	/// </summary>
	private IEnumerator UpdateScoreDisplay(int deltaScore, float delay = 0.5f)
	{
		float timer = 0f;
		float delta = deltaScore / delay;
		int sum = 0;
		while (sum < deltaScore)
		{
			int thisFrame = (timer += Time.deltaTime) < delay ? (int)(delta * Time.deltaTime) : deltaScore - sum;
			sum += thisFrame;

			m_Score += thisFrame;
			m_ScoreText.text = scoreText;

			int currentStar = m_NbStars;
			// The else-if chain grants at most one new star per frame, in threshold order.
			if (m_NbStars < 1 && m_Score > m_ScoreOneStar)
			{
				m_NbStars = 1;
			}
			else if (m_NbStars < 2 && m_Score > m_ScoreTwoStars)
			{
				m_NbStars = 2;
			}
			else if (m_NbStars < 3 && m_Score > m_ScoreThreeStars)
			{
				m_NbStars = 3;
			}

			if (currentStar != m_NbStars)
			{
				m_StarGroup.Show(m_NbStars);
			}

			yield return m_WaitForEndOfFrame;
		}
	}

	private void AddScore(int score)
	{
		// Each call starts its own animation, so overlapping cuts add to m_Score concurrently.
		StartCoroutine(UpdateScoreDisplay(score, 0.5f));
	}

	public void TargetCut(NinjaTarget target)
	{

		if (target.throwId >= 0)
		{
			// Each cut in a throw earns the target's points plus half of what that throw has
			// already scored. Two 500-point targets give 500, then 500 + 250 = 750.
			int delta = target.point + m_ThrowScore[target.throwId] / 2;
			m_ThrowScore[target.throwId] += delta;
			AddScore(delta);
			m_NbTargetsCut++;
		}

		target.TargetCut();
	}

	public CutBody GetCutBody()
	{
		// A piece taken from the pool is activated, tracked for fading and recycling, and given a
		// fresh expiry time.
		var body = m_CutBodiesPool.Peek();
		body.gameObject.SetActive(true);
		m_CutBodies.Add(body);
		body.SetCreationTime();
		return body;
	}
}
