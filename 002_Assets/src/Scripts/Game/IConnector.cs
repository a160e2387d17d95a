/// <summary>
/// What the game asks of the platform it reports to (Vulcan or EnVi).
/// </summary>
public interface IConnector
{
    bool NextMeatHelperActive();
    bool MeatArcHelperActive();
    bool KnifeArcHelperActive();
    bool ValidBoxAudioHelper();
    bool AmbiantSoundActive();
    int NonConformChance();
    bool IsUserLogged();
    void AskUserConnection();
    void Logout();
    void ExerciseSelection();
    void SetGameMode(GameManager.GameMode gameMode);
    void SetRemaingMeats(int units);
    void SetMeat(Animal animal);
    void StartExercise();
    void AbortExercise();
    void QuitMission();
    void ReportEvent(float timeSec, string title, string desc, bool isSuccess, string value);
    void SendResults(CutVR.Result result);
}

/// <summary>
/// The screen that shows the results at the end of a mission.
/// </summary>
public interface IResultsUI
{
    void Show();
    void Hide();
}
