namespace SeldeTro.nWebservice
{
    /// <summary>
    /// What a data sent during a mission is: a state, an event or a choice (sent as "type").
    /// </summary>
    public enum eSendType
    {
        State,
        Event,
        Choice
    }

    /// <summary>
    /// How the value of a data is read (sent as "type_result").
    /// </summary>
    public enum eTypeResult
    {
        Value,
        Time,
        String,
        RateCalculatedByValueDivideByLimit,
        Percent,
        Bool,
        NoValue
    }

    /// <summary>
    /// Whether a higher value is a better result (sent as "mode_eval").
    /// </summary>
    public enum eModeEvaluationResult
    {
        ASCendant
    }

    /// <summary>
    /// How a mission is played (sent as "mode").
    /// </summary>
    public enum MissionMode
    {
        Formation,
        Evaluation
    }
}
