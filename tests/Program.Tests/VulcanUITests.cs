using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        const string Layout = "VulcanUI/Layout/";

        static VulcanUIManager UI => VulcanUIManager.Instance;

        [Fact]
        public void Start_ShowsTheLicencePanel_AndTheLanguageSwitchRetranslatesIt()
        {
            Start();

            Assert.True(Find(Layout + "LicensePanel").activeSelf);
            Assert.False(Find(Layout + "ClassesPanel").activeSelf);
            Assert.Equal("Aucune licence valide n'a été trouvée. Contactez votre administrateur.", Text(Layout + "LicensePanel/Text"));
            Click("VulcanUI/LeftPanel/EnglishButton");
            Assert.Equal("No valid licence was found. Please contact your administrator.", Text(Layout + "LicensePanel/Text"));
            Assert.Equal("Quit", Text("VulcanUI/LeftPanel/QuitButton/Text"));
        }

        [Fact]
        public void OfflineMode_ShowsTheModules_AndAModuleItsExercisesGreyedWithoutRight()
        {
            Start();

            UI.InitOfflineMode();
            Frames(5);
            Assert.True(Find(Layout + "ModulesPanel").activeSelf);
            Assert.Equal(3, Find(Layout + "ModulesPanel/List").transform.childCount);
            Assert.Equal("Offline TRAINEE", Text("VulcanUI/LeftPanel/Authentication/Text"));
            Click(Layout + "ModulesPanel/List/Module#CUTVR.DUCK");
            Assert.Equal("Découpe d'un canard, entier ou en parties.", Text(Layout + "DetailsPanel/Description"));
            Click(Layout + "ModulesPanel/List/Module#CUTVR.DUCK");

            Assert.True(Find(Layout + "ExercisesPanel").activeSelf);
            Assert.Equal(5, Find(Layout + "ExercisesPanel/List").transform.childCount);
            Assert.False(Find(Layout + "ExercisesPanel/List/Exercise#CUTVR.DUCK.THIGH#Duck thigh").GetComponent<Button>().interactable);
            Assert.Equal("Canard", Text("VulcanUI/LeftPanel/Module/Text"));
            Click("VulcanUI/LeftPanel/Module");
            Assert.True(Find(Layout + "ModulesPanel").activeSelf);
        }

        [Fact]
        public void PinPad_TakesDigitsBackspaceAndReset_AndShakesOnAWrongPin()
        {
            Start();
            UI.ShowPincodeModal(true);
            Find("VulcanUI/PincodeModal").GetComponent<VulcanUIPinCode>().setSelectedUser(new Vulcan.Objects.User.User { pin = "2468" });
            Frames(1);
            const string Pin = "VulcanUI/PincodeModal/PinPanel/";

            Click(Pin + "Digit1");
            Click(Pin + "Digit2");
            Assert.True(Find(Pin + "PinDisplay/Pin1/Fill").activeSelf);
            Click(Pin + "BackspaceButton");
            Assert.False(Find(Pin + "PinDisplay/Pin1/Fill").activeSelf);
            Assert.True(Find(Pin + "PinDisplay/Pin0/Fill").activeSelf);
            Click(Pin + "ResetButton");
            Assert.False(Find(Pin + "PinDisplay/Pin0/Fill").activeSelf);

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
            Click("VulcanUI/Modal/Buttons/ModalButton(Clone)");

            Assert.True(StandIn.Engine.QuitRequested);
            StandIn.Engine.QuitRequested = false;
        }

        [Fact]
        public void Results_ShowScoreStarsTimeAndSensorRows()
        {
            Start();
            UI.InitOfflineMode();
            Frames(5);
            var exercise = VulcanManager.LearningPath.exercises[0];
            var module = new Vulcan.Objects.Pedagogy.Module("CUTVR.CHICKEN");
            module.exercises.Add(exercise);
            UI.m_ExercisesPanel.GetComponent<VulcanUIExercisesManager>().SetModule(module);
            UI.m_LevelsPanel.GetComponent<VulcanUILevelsManager>().SetLevels(exercise);
            UI.LaunchExercise(exercise);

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
            Assert.Equal("30%", Text(Results + "/Sensors/Sensor#CUTVR._SENSORS_.KNIFE_UPKEEP#s-knife/Score"));
        }

        [Fact]
        public void ClassesUsersAndPinLogin_AgainstThePlatformStandIn()
        {
            using var server = new VulcanServer(HttpStandIn.FreePort());
            Start();
            VulcanConfig.SetConfigFilePath(Path.Combine(Application.dataPath, "VulcanConfig.ini"));
            VulcanConfig.ReadConfigFile();
            var connector = new Vulcan.Com.VulcanConnector(new VulcanLicense
            {
                host = server.Url, serialNumber = "CUTVR-SIM-0001", activationKey = "stand-in-activation-0001", organizationId = "org-1",
                product = new Product { id = "cutvr" }
            });
            connector.initialize();
            typeof(VulcanManager).GetField("s_Connector", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, connector);

            UI.showPanel(UI.m_ClassesPanel);
            Frames(3);
            Assert.Equal("Cutting line A", Text(Layout + "ClassesPanel/List/Class#class-1/Text"));
            Click(Layout + "ClassesPanel/List/Class#class-1");
            Assert.Equal("Bruno PETIT", Text(Layout + "UsersPanel/List/User#u-2/Text"));
            Click(Layout + "UsersPanel/List/User#u-2");
            Assert.True(Find("VulcanUI/PincodeModal").activeSelf);
            foreach (char digit in "2468")
                Click("VulcanUI/PincodeModal/PinPanel/Digit" + digit, 1);
            Frames(8);

            Assert.Equal("Bruno", VulcanManager.LoggedUser.firstName);
            Assert.True(Find(Layout + "ModulesPanel").activeSelf);
            Assert.Equal("Bruno PETIT", Text("VulcanUI/LeftPanel/Authentication/Text"));
            UI.ShowLogoutConfirmModal();
            Click("VulcanUI/Modal/Buttons/ModalButton(Clone)");
            Assert.Null(VulcanManager.LoggedUser);
            Assert.True(Find(Layout + "ClassesPanel").activeSelf);
            typeof(VulcanManager).GetField("s_Connector", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
