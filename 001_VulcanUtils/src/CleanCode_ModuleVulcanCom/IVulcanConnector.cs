/*
 * Declares the operations a backend connector offers to the rest of the program. They cover a
 * lifecycle pair, paged queries for classes and users, and trainee login and logout. They also
 * cover fetching learning paths and exercises, and uploading results and sample data.
 */
using Vulcan.Objects.User;
using Vulcan.Objects.Pedagogy;


namespace Vulcan.Com
{
    public interface IVulcanConnector
    {
        void initialize();

        void finalize();

        Classes getOrganization();

        KeycloakToken GetAuthToken();

        Users getUsersByClassId(string pClassId);

        /// <summary>
        /// The paged queries take a start position and a count, so a caller fetches large lists in
        /// pieces.
        /// </summary>
        Classes requestGetClasses(int pFirst, int pCount);
        Users requestGetUsersByClassId(string pClassId, int pFirst, int pCount);
        Users requestGetAllUsers(int pFirst, int pCount);
        User requestGetSpecificUser(string pEmail);

        User requestLoginTrainee(User pUser);
        bool requestLogoutTrainee(User pLoggedUser);

        LearningPath requestGetTraineeLearningPath(User pLoggedUser);
        /// <summary>
        /// Two summary variants coexist, each returning its own type, so callers pick the one
        /// matching the data shape they handle.
        /// </summary>
        LearningPathSummaryLegacy requestGetTraineeLearningPathSummary_old(User pLoggedUser);
        LearningPathSummary requestGetTraineeLearningPathSummary(User pLoggedUser);
        Exercise requestGetExercise(User pLoggedUser, ExerciseSummary pExerciseSummary);

        string requestSendSimpleResult(User pLoggedUser, Result pResult);
        string requestGetResultId(User pLoggedUser);
        bool requestUpdateResult(User pLoggedUser, string pResultId, Result pResult);
        /// <summary>
        /// These Task-returning members run asynchronously and identify their target by a result id
        /// and a simTag string rather than a logged user.
        /// </summary>
        System.Threading.Tasks.Task requestSendSamples(string resultId, string simTag);
        System.Threading.Tasks.Task requestSendEvents(string resultId, string simTag);
        System.Threading.Tasks.Task requestStopSamples(string resultId, string simTag);
        System.Threading.Tasks.Task requestStopEvents();
        /// <summary>
        /// These overloads share a name and differ only by the sample container type passed in.
        /// </summary>
        bool requestSendSamples(User pLoggedUser, string pResultId, Samplings pSamples);
        bool requestSendSamples(User pLoggedUser, string pResultId, LegacySamplingWrapper pSamples);
        bool requestSendResultWithSensors(User pLoggedUser, LegacyResult pResult);

    }

}
