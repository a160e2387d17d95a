/// <summary>
/// The game's texts, each read from the language files when asked, so that they follow the language.
/// </summary>
public static class LocalizationShortcuts
{
    /// <summary>
    /// These are properties, not constants, so every read asks the lookup again. A string a caller
    /// stores keeps the language that was active when it was read.
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// Every key goes through this single lookup, which decides what a key missing from the
        /// language files returns.
        /// </summary>
        static string Get(string key) => Quarevo.Localization.Localization.GetValue(key);

        /// <summary>
        /// Each property passes a key spelled like its own name; keep the two in step by hand when
        /// renaming either.
        /// </summary>
        public static string CHICKEN => Get("CHICKEN");
        public static string DUCK => Get("DUCK");
        public static string OPERATOR => Get("OPERATOR");
        public static string SKIRMISHER => Get("SKIRMISHER");
        public static string CHIEF => Get("CHIEF");
        public static string KNIFE_USE_ERROR => Get("KNIFE_USE_ERROR");
        public static string MEAT_FALL_ERROR => Get("MEAT_FALL_ERROR");
        public static string MEAT_FALL_ON_PLANK_ERROR => Get("MEAT_FALL_ON_PLANK_ERROR");
        public static string GO_TO_PC => Get("GO_TO_PC");
        public static string PREVIOUS => Get("PREVIOUS");
        public static string EVALUATION => Get("EVALUATION");
        public static string TRAINING => Get("TRAINING");
        public static string LEFT_HANDED => Get("LEFT_HANDED");
        public static string RIGHT_HANDED => Get("RIGHT_HANDED");
        public static string CUT_SCORE => Get("CUT_SCORE");
        public static string HEMATOMA_SCORE => Get("HEMATOMA_SCORE");
        public static string KNIFE_SCORE => Get("KNIFE_SCORE");
        public static string TIME_SCORE => Get("TIME_SCORE");
        public static string SUCCESS => Get("SUCCESS");
        public static string FAIL => Get("FAIL");
        public static string MISSION_ABORT => Get("MISSION_ABORT");

        /// <summary>
        /// The word written after a count of errors: singular or plural.
        /// </summary>
        public static string ERRORS(int count) => Get(count > 1 ? "ERRORS" : "ERROR");
    }
}
