using StandIn;
using UnityEngine;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Xunit;
using static Program.Tests.Player;

namespace Program.Tests
{
    // The cutting game, from the exercise confirmed in the Vulcan UI (started past the licence check) to the results panel.
    public class CutVRTests
    {
        const string Results = "VulcanUI/Layout/ResultsPanel/Sensors/Sensor#";

        static GameManager Game => GameManager.instance;

        static MeatPart Part(string name) => Game.currentAnimal.Find(name).GetComponent<MeatPart>();

        // The knife touches each link of the part's joint; a blunt knife is sharpened first when asked.
        static MeatPart Cut(string name, bool sharpen = true) => Cut(Part(name), sharpen);

        static MeatPart Cut(MeatPart part, bool sharpen = true)
        {
            GameObject knife = Find("Knife");
            if (sharpen && knife.GetComponent<Knife>().nbCuts >= 5)
            {
                Contacts.Touch(knife, Find("KnifeSharpener"));
                Contacts.Untouch(knife, Find("KnifeSharpener"));
            }
            foreach (Transform link in part.transform.Find("Joint"))
            {
                Contacts.Touch(knife, link.gameObject);
                Frames(1);
                Contacts.Untouch(knife, link.gameObject);
            }
            Frames(2);
            return part;
        }

        static void PutInBox(MeatPart part)
        {
            Contacts.Touch(part.gameObject, Find(part.isTrashPart ? "HematomaBox" : "ValidBox"));
            Frames(1);
        }

        static string Score(string sensor) => Text(Results + "CUTVR._SENSORS_." + sensor + "/Score");

        [Fact]
        public void ConfirmedExercise_StartsTheMissionWithItsSupplyAndHelpers()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");

            Assert.Equal(GameManager.GameState.Playing, Game.gameState);
            Assert.Equal(Animal.Chicken, Game.animal);
            Assert.Equal(2, Game.nbUnitsToCut);
            Assert.True(Game.nextMeatHelper);
            Assert.Equal(30, Game.conformityChance);
            Assert.True(Find("VulcanUI/InExercisePanel").activeSelf);
            Assert.False(Game.currentAnimal.Find("Thigh_Left/Joint").gameObject.activeSelf);
            Assert.True(Game.currentAnimal.Find("Wing_Left/Joint").gameObject.activeSelf);
        }

        [Fact]
        public void WholeChickenMission_CutInOrderAndBoxed_EndsOnAFullScore()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");

            for (int animal = 0; animal < 2; animal++)
            {
                foreach (string part in new[] { "Wing_Left", "Wing_Right", "Thigh_Left", "Thigh_Right", "Fillet_Left", "Fillet_Right" })
                {
                    MeatPart cut = Cut(part);
                    Assert.True(cut.isCut);
                    PutInBox(cut);
                }
                Click("ValidationButton");
            }

            Assert.Equal(GameManager.GameState.Finished, Game.gameState);
            Assert.True(Find("VulcanUI/Layout/ResultsPanel").activeSelf);
            Assert.Equal("100%", Score("CUT_PROCESS#s-cut"));
            Assert.Equal("100%", Score("QUALITY_CONTROL#s-quality"));
            Assert.Equal("100%", Score("KNIFE_UPKEEP#s-knife"));
            Assert.Equal(0, Find("ValidBox").GetComponent<Box>().fail + Find("HematomaBox").GetComponent<Box>().fail);
        }

        [Fact]
        public void Mission_CountsOrderBoxKnifeAndFallErrors()
        {
            Launch("CUTVR.DUCK.THIGH", exercise =>
            {
                exercise.variables.Find(v => v.tag.EndsWith("NEXT_PART_HELPER")).value = "false";
                exercise.variables.Find(v => v.tag.EndsWith("SUPPLY")).value = "1";
            });
            Find("Knife").GetComponent<Knife>().ApplyWorn(5f);

            MeatPart left = Cut("Thigh_Left", false);
            Assert.False(left.isCut);
            Cut(left);
            MeatPart right = Cut("Thigh_Right");
            Contacts.Touch(right.gameObject, Find("Floor"));
            Frames(1);
            PutInBox(left);
            Contacts.Touch(right.gameObject, Find("ValidBox"));
            Click("ValidationButton");

            Assert.True(right.falled);
            Assert.Equal("90%", Score("CUT_PROCESS#s-cut"));
            Assert.Equal("80%", Score("QUALITY_CONTROL#s-quality"));
            Assert.Equal("80%", Score("KNIFE_UPKEEP#s-knife"));
        }

        [Fact]
        public void KnifeSharpenedBeforeItsFirstCut_IsBluntAfterItsMaximumOfCuts()
        {
            Launch("CUTVR.CHICKEN.FULLCUT", exercise => exercise.variables.Find(v => v.tag.EndsWith("NEXT_PART_HELPER")).value = "false");
            for (int stroke = 0; stroke < 4; stroke++)
            {
                Contacts.Touch(Find("Knife"), Find("KnifeSharpener"));
                Contacts.Untouch(Find("Knife"), Find("KnifeSharpener"));
            }

            foreach (string part in new[] { "Wing_Left", "Wing_Right", "Thigh_Left", "Thigh_Right", "Fillet_Left" })
                Assert.True(Cut(part, false).isCut);
            Assert.False(Cut("Fillet_Right", false).isCut);
        }

        [Fact]
        public void PartInTheWrongBox_IsHighlightedOverItsMeshesAtTheEnd()
        {
            Launch("CUTVR.DUCK.THIGH", exercise => exercise.variables.Find(v => v.tag.EndsWith("SUPPLY")).value = "1");
            MeatPart thigh = Part("Thigh_Left");
            Transform mesh = new GameObject("Skin", typeof(MeshFilter), typeof(MeshRenderer)).transform;
            mesh.SetParent(thigh.transform, false);
            mesh.localPosition = new Vector3(0.04f, 0f, 0.02f);
            mesh.localRotation = Quaternion.Euler(0f, 90f, 0f);

            Cut(thigh);
            Contacts.Touch(thigh.gameObject, Find(thigh.isTrashPart ? "ValidBox" : "HematomaBox"));
            Frames(1);
            Click("ValidationButton");

            Transform highlight = thigh.transform.Find("Highlighter/FilterHolder");
            Assert.True(Vector3.Distance(mesh.position, highlight.position) < 0.0001f);
            Assert.True(Vector3.Distance(mesh.forward, highlight.forward) < 0.0001f);
        }

        static GameObject LeftHand => Find("HandManager/LeftHand");

        static GameObject Disk => Find("RotationDisk");

        // The left hand on the disk's edge touches it and holds its use button.
        static void UseTheDisk()
        {
            LeftHand.transform.position = Disk.transform.position + new Vector3(0.3f, 0f, 0f);
            Contacts.Touch(LeftHand, Disk);
            Controllers.Press("LeftUse");
        }

        // The left hand goes round the disk's edge, 3 degrees every two frames.
        static void GoRoundTheDisk()
        {
            for (int step = 1; step <= 10; step++)
            {
                LeftHand.transform.position = Disk.transform.position + Quaternion.Euler(0f, step * 3f, 0f) * new Vector3(0.3f, 0f, 0f);
                Frames(2);
            }
        }

        [Fact]
        public void RotationDisk_TurnsWithTheHandWhileTheUseButtonIsHeld()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");
            UseTheDisk();
            GoRoundTheDisk();
            float turned = Disk.transform.eulerAngles.y;
            Controllers.Release("LeftUse");
            LeftHand.transform.position = Disk.transform.position + new Vector3(0f, 0f, 0.3f);
            Frames(5);

            Assert.InRange(turned, 20f, 40f);
            Assert.Equal(turned, Disk.transform.eulerAngles.y);
            Assert.Equal(turned, Game.currentAnimal.eulerAngles.y, 2);
        }

        [Fact]
        public void RotationDisk_StopsWhenTheHandUsingItLeavesIt_ThoughTheHandTouchesAnObjectUsedOnLeaving()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");
            GameObject wing = Game.currentAnimal.Find("Wing_Left").gameObject;
            wing.GetComponent<Meat>().Set("m_HandExitBehaviour", Quarevo.SDK.GenericTellaNexObject.OnHandExitBehaviour.ContinueToUse);
            UseTheDisk();
            Contacts.Touch(LeftHand, wing);

            Contacts.Untouch(LeftHand, Disk);
            GoRoundTheDisk();
            Controllers.Release("LeftUse");

            Assert.Equal(0f, Disk.transform.eulerAngles.y);
        }

        [Fact]
        public void DebugTools_NewChickenButtonAnalysesTheCutAndBringsAnotherChicken_AndTheConsoleZoomsAndUnzooms()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");
            Transform first = Game.currentAnimal;

            Click("DebugCanvas/NewChickenButton");
            Assert.True(Find("VulcanUI/Layout/ResultsPanel").activeSelf);
            Assert.True(first);
            Assert.NotSame(first, Game.currentAnimal);
            Assert.Equal(Animal.Chicken, Game.currentAnimal.GetComponent<Body>().animal);

            var zoom = Find("PlayerRoot/Main Camera/ConsoleCanvas/DebugConsole").GetComponent<ConsoleZoom>();
            zoom.Zoom();
            Assert.Equal(Vector3.one * 2f, zoom.transform.localScale);
            zoom.Unzoom();
            Assert.Equal(Vector3.one, zoom.transform.localScale);
        }

        [Fact]
        public void CutThigh_GrabbedAndReleasedOnThePlank_IsReplacedByItsPieces_WhichTheHandTakesAndLetsGo()
        {
            Launch("CUTVR.CHICKEN.FULLCUT", exercise => exercise.variables.Find(v => v.tag.EndsWith("NEXT_PART_HELPER")).value = "false");
            GameObject thigh = Cut("Thigh_Left").gameObject;
            GameObject hand = Find("HandManager/LeftHand");

            Contacts.Touch(hand, thigh);
            Controllers.Press("LeftGrab");
            Frames(1);
            Assert.Same(hand.GetComponent<Quarevo.SDK.Hand>(), thigh.GetComponent<MeatPart>().AttachedHand);
            Vector3 held = thigh.transform.position - hand.transform.position;
            hand.transform.position = Find("CutPlank").transform.position;
            Frames(2);
            Assert.Equal(hand.transform.position + held, thigh.transform.position);
            Contacts.Touch(thigh, Find("CutPlank"));
            Assert.True(Find("CutPlank/ThighGhost").activeSelf);
            Controllers.Release("LeftGrab");
            Frames(3);

            Assert.False(thigh);
            Assert.False(Find("CutPlank/ThighGhost").activeSelf);
            Assert.NotNull(Find("ChickenThighPrecut(Clone)/Drumette"));
            GameObject piece = Find("ChickenThighPrecut(Clone)/Thigh");
            Assert.True(piece.GetComponent<MeatPart>().isCut);

            // A piece, which has no arc line, is taken and let go away from the hand: its outline goes.
            Contacts.Touch(hand, piece);
            Controllers.Press("LeftGrab");
            Frames(1);
            hand.transform.position += Vector3.up;
            Contacts.Untouch(hand, piece);
            Controllers.Release("LeftGrab");
            Frames(1);
            Assert.False(piece.transform.Find("Outline").GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void PartWithAKinematicBody_GrabbedAndReleased_KeepsItsMass()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");
            Rigidbody wing = Game.currentAnimal.Find("Wing_Left").GetComponent<Rigidbody>();
            wing.isKinematic = true;
            float mass = wing.mass;

            Contacts.Touch(LeftHand, wing.gameObject);
            Controllers.Press("LeftGrab");
            Frames(1);
            Controllers.Release("LeftGrab");
            Frames(1);

            Assert.Equal(mass, wing.mass);
        }

        [Fact]
        public void QuitButtonOfTheInExercisePanel_AbortsTheMission_AndShowsTheLeftPanelAndTheAbortedResult()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");
            Cut("Wing_Left");
            Assert.False(Find("VulcanUI/LeftPanel").activeSelf);

            Click("VulcanUI/InExercisePanel/QuitButton", 2);

            Assert.Equal(GameManager.GameState.Aborted, Game.gameState);
            Assert.True(Find("VulcanUI/LeftPanel").activeSelf);
            Assert.False(Find("VulcanUI/InExercisePanel").activeSelf);
            Assert.Null(Game.currentAnimal);
            Assert.True(Find("VulcanUI/Layout/ResultsPanel").activeSelf);
            Assert.Equal("Échec", Text("VulcanUI/Layout/ResultsPanel/ResultScore"));
            Find("VulcanConnector").GetComponent<VulcanConnector>().SetEnglish();
            Assert.Equal("Failure", Text("VulcanUI/Layout/ResultsPanel/ResultScore"));
        }

        [Fact]
        public void LoggedUser_LeftHanded_TakesTheKnifeInTheLeftHand()
        {
            Launch("CUTVR.CHICKEN.FULLCUT");

            Quarevo.SDK.QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Quarevo.SDK.Constants.C_EVENT_VULCAN_UI_USER_LOGGED_IN,
                new Vulcan.Objects.User.User { laterality = Vulcan.Objects.User.UserLateralityEnum.LEFT_HANDED });
            Frames(2);

            Assert.Equal(UserLaterality.Left, HandManager.instance.userLaterality);
            Assert.True(HandManager.IsKnifeHand(HandManager.GetLeftHand()));
            Assert.Same(HandManager.GetLeftHand(), HandManager.GetCurrentKnifeHand());
            Assert.Same(HandManager.GetRightHand(), HandManager.GetFreeHand());
            Assert.True(Find("HandManager/LeftHand/Knife").activeSelf);
            Assert.False(Find("HandManager/RightHand/Knife").activeSelf);
        }
    }
}
