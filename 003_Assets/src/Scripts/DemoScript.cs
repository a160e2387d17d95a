/*
 * A test harness for the VulcanManager API, meant to be called from UI buttons or the Inspector:
 * each public method checks that an earlier step's result is present in VulcanManager's static
 * properties, then makes one request and logs the matching property from the callback. The
 * intended order is classes, then users, optionally a trainee check, then login, then learning
 * path or summary, then exercise, result send, result update, and exercise run or stop. The shared
 * static Loading flag is raised before most asynchronous calls and lowered in their callbacks.
 * Offline mode lets the learning-path calls run without a logged user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Vulcan.Objects.User;

public class DemoScript : MonoBehaviour
{
    /// <summary>
    /// Static, so any script can read it to know whether a demo request is in flight.
    /// CheckUserExists, RunExercise, StopExercise and the two mode switches leave it untouched.
    /// </summary>
    public static bool Loading = false;
    // Start is called before the first frame update
    void Start()
    {
         
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Passes 0 and 100, the same offset-then-size pattern VulcanUIClassesManager uses for its
    /// pages, so this asks for the first 100 classes.
    /// </summary>
    public void GetClassesList()
    {
        Loading = true;
        VulcanManager.GetClassesList(0, 100, () =>
        {
            Loading = false;
            Debug.Log(VulcanManager.Classes);
        });
    }

    public void GetUsersList()
    {
        // Users are fetched per class, so the class list must have been loaded first.
        if (VulcanManager.Classes == null)
        {
            Debug.LogError("You have to retrieve classes first");
            return;
        }
        Loading = true;
        // Always uses the first class in the list, with the same offset 0 and size 100.
        VulcanManager.GetUsersByClassId(VulcanManager.Classes.List[0].id, 0, 100, () =>
        {
            Loading = false;
            Debug.Log(VulcanManager.Users);
        });
    }

    public void GetAllUsersList()
    {
        Loading = true;
        VulcanManager.GetAllUsers(0, 100, () =>
        {
            Loading = false;
            Debug.Log(VulcanManager.Users);
        });
    }

    public void CheckUserExists()
    {
        // The null-conditional makes a missing user list fall into the same error branch as a list
        // holding only super admins. Find returns the first user with any other role.
        User l_UserToCheck = VulcanManager.Users?.List.Find(user => user.role != UserRoleEnum.ROLE_SUPER_ADMIN);
        if (l_UserToCheck == null)
        {
            Debug.LogError("You have to retrieve users other than super admins first");
            return;
        }
        Debug.Log("User email to check : " + l_UserToCheck.email);
        // The callback does not clear Loading, since this method never set it. LoginTrainee later
        // prefers the CheckedUser read here.
        VulcanManager.GetTrainee(l_UserToCheck.email, () =>
        {
            Debug.Log(VulcanManager.CheckedUser);
        });
    }

    public void LoginTrainee()
    {
        if (VulcanManager.Users == null)
        {
            Debug.LogError("You have to retrieve users first");
            return;
        }
        Loading = true;
        User l_DummyUserObject = new User();
        l_DummyUserObject.email = VulcanManager.Users.List[0].email;
        l_DummyUserObject.pin = VulcanManager.Users.List[0].pin;
        // A trainee found by CheckUserExists wins. Otherwise a fresh User is built carrying only
        // the email and pin of the first listed user.
        VulcanManager.LoginTrainee(VulcanManager.CheckedUser != null ? VulcanManager.CheckedUser : l_DummyUserObject, () =>
        {
            Loading = false;
            Debug.Log(VulcanManager.LoggedUser);
        });
    }

    public void LogoutTrainee()
    {
        if (VulcanManager.LoggedUser == null)
        {
            Debug.LogError("You have to sign in a user first");
            return;
        }
        Loading = true;
        VulcanManager.LogoutTrainee(() =>
        {
            Loading = false;
            Debug.Log(VulcanManager.LoggedUser);
        });
    }

    public void GetLoggedTraineeLearningPath()
    {
        // In offline mode no login is needed. Otherwise both learning-path calls require
        // LoggedUser.
        if (VulcanManager.LoggedUser == null && !VulcanManager.OfflineModeEnabled)
        {
            Debug.LogError("You have to sign in a user first");
            return;
        }
        Loading = true;
        VulcanManager.GetTraineeLearningPath(() => 
        {
            Loading = false;
            Debug.Log(VulcanManager.LearningPath);
        });
    }

    public void GetLoggedTraineeLearningPathSummary()
    {
        if (VulcanManager.LoggedUser == null && !VulcanManager.OfflineModeEnabled)
        {
            Debug.LogError("You have to sign in a user first");
            return;
        }
        Loading = true;
        VulcanManager.GetTraineeLearningPathSummary(() =>
        {
            Loading = false;
            Debug.Log(VulcanManager.LearningPathSummary);
        });
    }

    public void GetLearningPathExercise()
    {
        if (VulcanManager.LearningPathSummary == null)
        {
            Debug.LogError("You have to retrieve a logged user learning path summary first");
            return;
        }
        // Fetches the first exercise of the summary, so the summary must list at least one.
        ExerciseSummary l_ExerciseToBeRetreived = VulcanManager.LearningPathSummary.exercises[0];
        Loading = true;
        VulcanManager.GetLearningPathExercise(l_ExerciseToBeRetreived, () => 
        {
            Loading = false;
            Debug.Log(VulcanManager.SelectedExercise);
        });

    }

    public void SendSimpleResult()
    {
        // SendSimpleResult reads LearningPath, not LearningPathSummary, so
        // GetLoggedTraineeLearningPath must have run.
        if (VulcanManager.LearningPath == null)
        {
            Debug.LogError("You have to retrieve a learning path");
            return;
        }
        Loading = true;
        // Fixed sample values are sent as strings: duration "120", score "78", an empty failure
        // code and FINISHED status, tied to the path's first exercise and its order.
        Result l_DummyResult = new Result();
        l_DummyResult.exerciseId = VulcanManager.LearningPath.exercises[0].id;
        l_DummyResult.learningPathId = VulcanManager.LearningPath.id;
        l_DummyResult.pathExerciseOrder = VulcanManager.LearningPath.exercises[0].pathExerciseOrder;
        l_DummyResult.duration = "120";
        l_DummyResult.failureCode = "";
        l_DummyResult.score = "78";
        l_DummyResult.status = ExerciseStatusEnum.FINISHED;
        Debug.Log("Result objet to be send : " + l_DummyResult.ToString());
        VulcanManager.SendSimpleResult(l_DummyResult, () => 
        {
            Loading = false;
            Debug.Log("Send result done : " + VulcanManager.ResultId);
        });

    }

    public void UpdateResult()
    {
        // Only ResultId is checked here, but the body also reads LearningPath.exercises[0].
        if (VulcanManager.ResultId == null)
        {
            Debug.LogError("You have to retrieve a result id first");
            return;
        }
        Loading = true;
        Result l_DummyResult = new Result();
        l_DummyResult.exerciseId = VulcanManager.LearningPath.exercises[0].id;
        l_DummyResult.learningPathId = VulcanManager.LearningPath.id;
        l_DummyResult.pathExerciseOrder = VulcanManager.LearningPath.exercises[0].pathExerciseOrder;
        l_DummyResult.duration = "120000";
        l_DummyResult.failureCode = "";
        l_DummyResult.score = "90";
        l_DummyResult.status = ExerciseStatusEnum.IN_PROGRESS;
        l_DummyResult.sensors = new List<ResultSensor>();
        // Adds one ResultSensor for each sensor of the first exercise, copying its tag so results
        // match the exercise's sensors.
        foreach (Sensor l_SensorToBeAdded in VulcanManager.LearningPath.exercises[0].sensors)
        {
            ResultSensor lSensorToBeAssigned = new ResultSensor();
            lSensorToBeAssigned.tag = l_SensorToBeAdded.tag;
            // The int overload of Random.Range excludes the upper bound, so each sensor gets a
            // whole number from 0 to 99.
            lSensorToBeAssigned.result = Mathf.Round(UnityEngine.Random.Range(0, 100));
            l_DummyResult.sensors.Add(lSensorToBeAssigned);
        }
        Debug.Log("Result objet to be send : " + l_DummyResult.ToString());
        VulcanManager.UpdateResult(l_DummyResult, () =>
        {
            Loading = false;
            Debug.Log("Result update");
        });
    }

    public void RunExercise()
    {
        if (VulcanManager.LearningPath == null)
        {
            Debug.LogError("You have to retrieve a learning path first");
            return;
        }
        // Runs synchronously from the caller's view, with no callback and no Loading toggle.
        // StopExercise then depends on RunningExercise.
        VulcanManager.RunExercise(VulcanManager.LearningPath.exercises[0]);
        Debug.Log("Exercise running...");
    }

    public void StopExercise()
    {
        if (VulcanManager.RunningExercise == null)
        {
            Debug.LogError("You have to run an exercise first");
            return;
        }
        VulcanManager.StopExercise();
    }

    public void StartOfflineMode()
    {
        VulcanManager.InitOfflineMode();
    }

    public void StartOnlineMode()
    {
        // Calls LoginSimulator with a null argument.
        VulcanManager.LoginSimulator(null);
    }
    
}
