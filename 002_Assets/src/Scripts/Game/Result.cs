/*
 * Outcome of one cutting mission. The constructor fixes the error counts and times, which are
 * read-only afterwards. The five scores and the success flag are public fields that stay at 0 and
 * false until a connector sets them. IsMissionSuccess and GetGlobalScore only read those fields
 * back.
 */
using System;

namespace CutVR
{
    /// <summary>
    /// The result of a cutting mission: the errors counted, the times, and the scores a connector gives them.
    /// </summary>
    public class Result
    {
        public int cutError { get; }
        public int hematomaError { get; }
        public int knifeError { get; }
        public TimeSpan averageTime { get; }
        public TimeSpan totalTime { get; }
        public TimeSpan averageTimePerPiece { get; }

        public float cutScore;
        public float qualityScore;
        public float knifeScore;
        public float timeScore;
        public float globalScore;
        public bool isSuccess;

        public Result(int animalCutErrors, int boxCutErrors, int knifeCutError, TimeSpan animalCutAverageTime, TimeSpan cutBoardTime, TimeSpan partCutAverageTime)
        {
            cutError = animalCutErrors;
            // The box cut error count is what is stored as hematomaError.
            hematomaError = boxCutErrors;
            knifeError = knifeCutError;
            averageTime = animalCutAverageTime;
            // The cut board time becomes totalTime.
            totalTime = cutBoardTime;
            averageTimePerPiece = partCutAverageTime;
        }

        public bool IsMissionSuccess()
        {
            return isSuccess;
        }

        public float GetGlobalScore()
        {
            return globalScore;
        }
    }
}

namespace CutVR.Sound
{
}
