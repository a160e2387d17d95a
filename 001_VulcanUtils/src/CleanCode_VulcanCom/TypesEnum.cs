/*
 * Groups the pedagogy enumerations: variable types, difficulty, sensor scoring methods,
 * learning-path settings, event severity, and exercise and progression states.
 */
namespace Vulcan.Objects.Pedagogy
{
    public enum SimulationVarTypeEnum
    {
        BOOL,
        FLOAT,
        STRING,
        TEXT
    }

    public enum DifficultyEnum
    {
        BEGINNER,
        ADVANCED,
        EXPERT
    }

    public enum SensorScoreMethodEnum
    {
        RANGE,
        TIME_OUTSIDE,
        TIME_INSIDE,
    }

    public enum LearningPathExercisesOrderEnum
    {
        FREE,
        IMPOSED
    }

    public enum LearningPathTypeEnum
    {
        CUSTOM,
        DEFAULT
    }

    public enum EventStatus
    {
        INFO,
        WARNING,
        ERROR
    }

    /// <summary>
    /// Members have no explicit values, so each takes its declaration position from 0. Reordering
    /// or inserting members changes any stored integer value.
    /// </summary>
    public enum ExerciseStatusEnum
    {
        SUCCEED,
        FAILED,
        FAILURE_ABORTED,
        FAILURE_TIME_OUT,
        FAILURE_FATAL,
        IN_PROGRESS,
        TODO,
        FINISHED
    }

    public enum ExerciseTypeEnum
    {
        DEFAULT,
        CUSTOM,
        Dpe,
        CATEGORY
    }

    public enum ProgressionStatusEnum
    {
        TODO,
        IN_PROGRESS,
        DONE
    }
}
