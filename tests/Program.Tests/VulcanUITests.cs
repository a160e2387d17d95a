/*
 * Runs the Vulcan UI through Player's static helpers, imported with using static: Start boots the
 * program, Find and Text look up objects and their text by path, Click clicks them and Frames
 * advances time. With no licence the first screen is the licence panel. Screens behind it are
 * reached through offline mode, through methods called by StandIn.Console, or through Connect,
 * which installs a licence naming a VulcanServer and shows the classes panel. French is the
 * starting language, as the expected texts show.
 */
using System.Collections.Generic;
using System.IO;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Config;
using Vulcan.License;
using Xunit;
using static Program.Tests.Player;

namespace Program.Tests
{
    // The Vulcan build on its screens; what lies behind the licence check is started past it, never through it.
    public class VulcanUITests
    {
        /// <summary>
        /// Path prefix of the panels under the UI root.
        /// </summary>
        const string Layout = "VulcanUI/Layout/";

        /// <summary>
        /// The property is read on each use, so it returns the manager made by the current test's
        /// Start.
        /// </summary>
        static VulcanUIManager UI => VulcanUIManager.Instance;

        [Fact]
        public void Start_ShowsTheLicencePanel_AndTheLanguageSwitchRetranslatesIt()
        {
            // Without a licence the offline button is hidden, and the message stays French until
            // the English button retranslates it along with the left panel's labels.
            Start();

            Assert.True(Find(Layout + "LicensePanel").activeSelf);
            Assert.False(Find(Layout + "ClassesPanel").activeSelf);
            Assert.False(Find("VulcanUI/LeftPanel/OfflineButton").activeSelf);
            Assert.Equal("Aucune licence valide n'a été trouvée. Contactez votre administrateur.", Text(Layout + "LicensePanel/Text"));
            Click("VulcanUI/LeftPanel/EnglishButton");
            Assert.Equal("No valid licence was found. Please contact your administrator.", Text(Layout + "LicensePanel/Text"));
            Assert.Equal("Quit", Text("VulcanUI/LeftPanel/QuitButton/Text"));
        }

        [Fact]
        public void OfflineMode_ShowsTheMachines_AMachineItsOwnModules_AndAModuleItsExercisesGreyedWithoutRight()
        {
            Start();

            // Offline mode needs frames to fill its lists; the machines span three pages, and the
            // duck domain is on the second.
            UI.InitOfflineMode();
            Frames(5);
            Assert.Equal("1/3", Text(Layout + "MachinesPanel/Count"));
            Click(Layout + "MachinesPanel/NextPageButton");
            Click(Layout + "MachinesPanel/List/Domain#d-duck");
            Assert.True(Find(Layout + "ModulesPanel").activeSelf);
            Assert.Equal(1, Find(Layout + "ModulesPanel/List").transform.childCount);
            Assert.Equal("Offline TRAINEE", Text("VulcanUI/LeftPanel/Authentication/Text"));
            // The first click on a module shows its description in the details panel, and the
            // second click on the same module opens its exercises.
            Click(Layout + "ModulesPanel/List/Module#CUTVR.DUCK");
            Assert.Equal("Découpe d'un canard, entier ou en parties.", Text(Layout + "DetailsPanel/Description"));
            Click(Layout + "ModulesPanel/List/Module#CUTVR.DUCK");

            Assert.True(Find(Layout + "ExercisesPanel").activeSelf);
            Assert.Equal(5, Find(Layout + "ExercisesPanel/List").transform.childCount);
            // Exercise rows are named Exercise#tag#name; the thigh exercise is listed but not
            // interactable for the offline trainee.
            Assert.False(Find(Layout + "ExercisesPanel/List/Exercise#CUTVR.DUCK.THIGH#Duck thigh").GetComponent<Button>().interactable);
            Assert.Equal("Canard", Text("VulcanUI/LeftPanel/Module/Text"));
            Click("VulcanUI/LeftPanel/Module");
            Assert.True(Find(Layout + "ModulesPanel").activeSelf);
        }

        [Fact]
        public void ExercisesPanel_ShownBeforeAModuleIsChosen_ClearsTheDetailsAndListsNothing()
        {
            Start();
            UI.InitOfflineMode();
            Frames(5);
            Assert.Equal("Poulet", Text(Layout + "DetailsPanel/Title"));

            // The exercises panel is forced active through the console before any module was
            // chosen. It must clear the details title to a single space and list no rows.
            StandIn.Console.Execute("call VulcanUI/Layout/ExercisesPanel GameObject.SetActive [true]");
            Frames(2);

            Assert.True(Find(Layout + "ExercisesPanel").activeSelf);
            Assert.True(Find(Layout + "DetailsPanel").activeSelf);
            Assert.Equal(" ", Text(Layout + "DetailsPanel/Title"));
            Assert.Equal(0, Find(Layout + "ExercisesPanel/List").transform.childCount);
        }

        [Fact]
        public void VulcanUIButton_HeldLongEnough_FillsItsGaugeAndCallsItsLongClick()
        {
            Start();
            var button = ((GameObject)UnityEngine.Object.Instantiate(VulcanUIManager.c_VulcanUICircularButton, Find("VulcanUI").transform)).GetComponent<VulcanUIButton>();
            int longClicks = 0;
            button.onLongClick.AddListener(() => longClicks++);

            // The pointer calls pass null event data. After 30 frames the gauge is half full, so
            // it fills at 60. Releasing then gives no long click, and a new press held for 61
            // frames gives exactly one.
            button.OnPointerEnter(null);
            button.OnPointerDown(null);
            Frames(30);
            Assert.Equal(0.5f, button.transform.Find("Gauge").GetComponent<Image>().fillAmount, 2);
            button.OnPointerUp(null);
            Assert.Equal(0, longClicks);
            button.OnPointerDown(null);
            Frames(61);
            button.OnPointerUp(null);
            Assert.Equal(1, longClicks);
        }

        [Fact]
        public void PinPad_TakesDigitsBackspaceAndReset_AndShakesOnAWrongPin()
        {
            Start();
            // The modal's user has PIN 2468, so the four 1s below are a wrong PIN.
            UI.ShowPincodeModal(true);
            Find("VulcanUI/PincodeModal").GetComponent<VulcanUIPinCode>().setSelectedUser(new Vulcan.Objects.User.User { pin = "2468" });
            Frames(1);
            const string Pin = "VulcanUI/PincodeModal/PinPanel/";

            // Each digit fills the next display dot, Pin0 then Pin1; backspace empties the last
            // filled dot, and reset empties the rest.
            Click(Pin + "Digit1");
            Click(Pin + "Digit2");
            Assert.True(Find(Pin + "PinDisplay/Pin1/Fill").activeSelf);
            Click(Pin + "BackspaceButton");
            Assert.False(Find(Pin + "PinDisplay/Pin1/Fill").activeSelf);
            Assert.True(Find(Pin + "PinDisplay/Pin0/Fill").activeSelf);
            Click(Pin + "ResetButton");
            Assert.False(Find(Pin + "PinDisplay/Pin0/Fill").activeSelf);

            // On the fourth wrong digit the shake animation plays with all four dots filled, and
            // 40 frames later the dots are emptied.
            foreach (string digit in new[] { "1", "1", "1", "1" })
                Click(Pin + "Digit" + digit, 1);
            Assert.True(Find(Pin + "PinAnimation").GetComponent<Animation>().isPlaying);
            Assert.True(Find(Pin + "PinDisplay/Pin3/Fill").activeSelf);
            Frames(40);
            Assert.False(Find(Pin + "PinDisplay/Pin3/Fill").activeSelf);
        }

        [Fact]
        public void QuitModal_QuitsTheProgramOnYes()
        {
            Start();

            UI.ShowQuitConfirmModal();
            Frames(1);
            Assert.Equal("Voulez-vous quitter l'application ?", Text("VulcanUI/Modal/Text"));
            // ModalButton(Clone) is the clone clicked as the yes answer.
            Click("VulcanUI/Modal/Buttons/ModalButton(Clone)");

            // QuitRequested is static, so it is set back to false to keep later tests from
            // starting with a quit request.
            Assert.True(StandIn.Engine.QuitRequested);
            StandIn.Engine.QuitRequested = false;
        }

        [Fact]
        public void Volume_TurnedOffThenOnWithoutMovingTheSlider_PlaysAgain()
        {
            Start();

            // ToggleVolume is called through the console without moving any slider; the listener
            // volume goes to 0 and back to 1.
            StandIn.Console.Execute("call VulcanUIManager VulcanUIManager.ToggleVolume [false]");
            Assert.Equal(0f, AudioListener.volume);
            StandIn.Console.Execute("call VulcanUIManager VulcanUIManager.ToggleVolume [true]");
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void RangeSensor_ScoresFromOneOnTheTargetToZeroAtTheEdge()
        {
            // The expected scores fit a straight fall from 1 at the target to 0 at the bound on
            // the value's side. 5 is 1 of 4 above the target, giving 0.75; 1 is 3 of 4 below it,
            // giving 0.25; 8 is the bound, giving 0.
            var sensor = new Vulcan.Objects.Pedagogy.Sensor { min = 0, target = 4, max = 8 };
            float Score(float value) => sensor.Compute(value, VulcanExtensions.ComputeMethod.RangeComputation);

            Assert.Equal(1f, Score(4));
            Assert.Equal(0.75f, Score(5));
            Assert.Equal(0.25f, Score(1));
            Assert.Equal(0f, Score(8));
        }

        [Fact]
        public void Results_ShowScoreStarsTimeAndSensorRows()
        {
            Start();
            UI.InitOfflineMode();
            Frames(5);
            // The result screen follows a launched exercise: the first offline exercise becomes
            // the only one of a chicken module and its levels before it is launched.
            var exercise = VulcanManager.LearningPath.exercises[0];
            var module = new Vulcan.Objects.Pedagogy.Module("CUTVR.CHICKEN");
            module.exercises.Add(exercise);
            UI.m_ExercisesPanel.GetComponent<VulcanUIExercisesManager>().SetModule(module);
            UI.m_LevelsPanel.GetComponent<VulcanUILevelsManager>().SetLevels(exercise);
            UI.LaunchExercise(exercise);

            // The scores 100, 80, 30 and 100, weighted by the exercise's sensor coefs, give 78%: a
            // weighted sum of 390 over coefs totalling 5. The 95 seconds are shown as 01:35.
            UI.SetDisplayAndSendResults(new VulcanUIResult(new Dictionary<string, float>
            {
                { "CUTVR._SENSORS_.AVERAGE_TIME", 100 }, { "CUTVR._SENSORS_.CUT_PROCESS", 80 },
                { "CUTVR._SENSORS_.KNIFE_UPKEEP", 30 }, { "CUTVR._SENSORS_.QUALITY_CONTROL", 100 }
            }, 95f, string.Empty, null, false));
            Frames(2);

            const string Results = Layout + "ResultsPanel";
            Assert.True(Find(Results).activeSelf);
            Assert.Equal("78%", Text(Results + "/LeftSide/Body/Score"));
            Assert.Equal("01:35", Text(Results + "/LeftSide/Body/Duration"));
            Assert.Equal("Réussite", Text(Results + "/ResultScore"));
            Assert.Equal(Color.white, Find(Results + "/LeftSide/Body/Star3").GetComponent<Image>().color);
            Assert.Equal(4, Find(Results + "/Sensors").transform.childCount);
            // Sensor rows are named Sensor#tag#id, and each shows its own score as a percentage.
            Assert.Equal("30%", Text(Results + "/Sensors/Sensor#CUTVR._SENSORS_.KNIFE_UPKEEP#s-knife/Score"));

            // A sensor the exercise lacks counts with the default coef, 1: (390 + 48) / 6.
            UI.SetDisplayAndSendResults(new VulcanUIResult(new Dictionary<string, float>
            {
                { "CUTVR._SENSORS_.AVERAGE_TIME", 100 }, { "CUTVR._SENSORS_.CUT_PROCESS", 80 },
                { "CUTVR._SENSORS_.KNIFE_UPKEEP", 30 }, { "CUTVR._SENSORS_.QUALITY_CONTROL", 100 }, { "CUTVR._SENSORS_.GLOVES", 48 }
            }, 95f, string.Empty, null, false));
            Frames(2);
            Assert.Equal("73%", Text(Results + "/LeftSide/Body/Score"));
        }

        // Past the licence check: the connector of a licence that names the stand-in, then the classes panel.
        static void Connect(VulcanServer server)
        {
            // The licence goes in as JSON with the server's URL as host. showPanel then opens the
            // classes panel, and three frames let it fill its list.
            StandIn.Console.Execute("call Vulcan.VulcanManager.Connect [{\"host\":\"" + server.Url + "\",\"serialNumber\":\"CUTVR-SIM-0001\","
                                    + "\"activationKey\":\"stand-in-activation-0001\",\"organizationId\":\"org-1\",\"product\":{\"id\":\"cutvr\"}}]");
            StandIn.Console.Execute("call VulcanUIManager VulcanUIManager.showPanel [\"VulcanUI/Layout/ClassesPanel\"]");
            Frames(3);
        }

        static void LogIn(string user, string pin)
        {
            // Clicking the user row opens the PIN modal, each digit is clicked in turn, and eight
            // frames let the login answer arrive.
            Click(Layout + "UsersPanel/List/User#" + user);
            foreach (char digit in pin)
                Click("VulcanUI/PincodeModal/PinPanel/Digit" + digit, 1);
            Frames(8);
        }

        [Fact]
        public void ClassesUsersAndPinLogin_AgainstThePlatformStandIn()
        {
            using var server = new VulcanServer(HttpStandIn.FreePort());
            Start();
            Connect(server);

            Assert.Equal("Cutting line A", Text(Layout + "ClassesPanel/List/Class#class-1/Text"));
            Click(Layout + "ClassesPanel/List/Class#class-1");
            Assert.Equal("Bruno PETIT", Text(Layout + "UsersPanel/List/User#u-2/Text"));
            // A wrong PIN leaves nobody logged in; the 40 frames let the wrong-PIN shake finish
            // and empty the dots before the right PIN is typed.
            LogIn("u-2", "1111");
            Assert.Null(VulcanManager.LoggedUser);
            Frames(40);
            LogIn("u-2", "2468");

            Assert.Equal("Bruno", VulcanManager.LoggedUser.firstName);
            Assert.False(Find("VulcanUI/PincodeModal").activeSelf);
            Assert.True(Find(Layout + "MachinesPanel").activeSelf);
            Assert.Equal("Bruno PETIT", Text("VulcanUI/LeftPanel/Authentication/Text"));
            // Confirming the logout modal clears the logged user and returns to the classes panel.
            UI.ShowLogoutConfirmModal();
            Click("VulcanUI/Modal/Buttons/ModalButton(Clone)");
            Assert.Null(VulcanManager.LoggedUser);
            Assert.True(Find(Layout + "ClassesPanel").activeSelf);
        }

        [Fact]
        public void ClassesAndUsersPages_WithoutAConnector_SayThereAreNoClassesAndListNoUsers()
        {
            Start();
            // Console output is captured to check that the empty pages raise no
            // NullReferenceException, and it is restored before the assertions.
            var output = new StringWriter();
            TextWriter console = System.Console.Out;
            System.Console.SetOut(output);

            // Started without a connector, the start button's path ends in the modal saying no
            // classes were found; the users page of a class then shows 1/0 and no rows.
            UI.OnStartButtonClick();
            Frames(3);
            UI.m_UsersPanel.GetComponent<VulcanUIUsersManager>().SetClass(new Vulcan.Objects.User.Class { id = "class-1" });
            UI.showPanel(UI.m_UsersPanel);
            Frames(3);
            System.Console.SetOut(console);

            Assert.DoesNotContain("NullReferenceException", output.ToString());
            Assert.Equal("Aucune classe n'a été trouvée pour votre organisation.", Text("VulcanUI/Modal/Text"));
            Assert.Equal("1/0", Text(Layout + "UsersPanel/Count"));
            Assert.Equal(0, Find(Layout + "UsersPanel/List").transform.childCount);
        }

        [Fact]
        public void ImposedLearningPath_MovesToItsNextExerciseOnceASucceededResultIsHeldByThePlatform()
        {
            using var server = new VulcanServer(HttpStandIn.FreePort());
            Start();
            Connect(server);
            Click(Layout + "ClassesPanel/List/Class#class-2");
            LogIn("u-3", "1357");
            Assert.Equal("Duck thigh", Text(Layout + "DetailsPanel/Title"));

            UI.LaunchExercise(VulcanManager.LearningPath.exercises[0]);
            // The server holds the result sent through the VulcanConnector object as r-1 with
            // status SUCCEED. Showing the panel again moves the details to the next exercise, at
            // 50% progress.
            Find("VulcanConnector").GetComponent<VulcanConnector>().SendResults(new CutVR.Result(0, 0, 0, default, System.TimeSpan.FromSeconds(60), default));
            Assert.Equal("SUCCEED", (string)server.Results["r-1"]["status"]);
            UI.showPanel(UI.m_ImposedLearningPathPanel);
            Frames(8);

            Assert.Equal("Duck fillet", Text(Layout + "DetailsPanel/Title"));
            Assert.Equal("50%", Text(Layout + "ImposedLearningPathPanel/ProgressText"));
            Assert.Equal(0.5f, Find(Layout + "ImposedLearningPathPanel/Progress").GetComponent<Image>().fillAmount);
        }
    }
}
