using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quarevo;
using Quarevo.SDK;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;
using static Host.Build;
using static Program.Tests.Player;
using Hand = Quarevo.SDK.Hand;
using Object = UnityEngine.Object;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Program.Tests
{
    // The rest of the Quarevo SDK, in the started program: teleport, hand animation, XR grab objects, toolbox, bot, outline,
    // followers, refresh rate and the scene loader. What no CutVR scene holds is laid by the test, as a scene file would.
    public class QuarevoTests
    {
        /// <summary>
        /// Tags given to the loader's scene configs; SceneLoader_LoadsAndUnloadsScenesByTag gives
        /// Kitchen to two scenes so that one call loads or unloads both.
        /// </summary>
        public enum Part
        {
            Hall,
            Kitchen
        }

        // What a project would derive from the scene loader: its tags, and when to load and unload them.
        class PartScenes : SceneManager<Part>
        {
            /// <summary>
            /// Lets the test call the loader's tag-based loading from outside the class.
            /// </summary>
            public void Load(Part part) => LoadScenesWithTag(part);

            public void Unload(Part part) => UnloadScenesWithTag(part);
        }

        // The objects are built as a scene is: they wake once all are laid and their fields set.
        static void Lay(Action build)
        {
            // The build delegate is registered under one scene name and runs when that scene
            // loads.
            Engine.RegisterScene("QuarevoTest", build);
            // Loading additively keeps the program's own scenes, such as the player rig found by
            // path, alongside the laid objects.
            USceneManager.LoadScene("QuarevoTest", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        /// <summary>
        /// The distance must be strictly below the tolerance; the failure message shows both
        /// vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
            => Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);

        /// <summary>
        /// Only queues the request, so the fade and the move happen in the frames the caller plays
        /// afterwards.
        /// </summary>
        static void Teleport(Vector3 destination)
            => Find("PlayerRoot/TeleportController").GetComponent<QuarevoTeleportationProvider>().QueueTeleportRequest(new TeleportRequest { destinationPosition = destination });

        static List<string> Events(params string[] keys)
        {
            var raised = new List<string>();
            // Each key gets its own handler, so the list records the events in the order they are
            // raised and keeps repeats.
            foreach (string key in keys)
                QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(key, () => raised.Add(key));
            return raised;
        }

        // An XR grab object of the id "Cube" with its grab outline, a drop zone of the id given, and a controller's direct interactor.
        static void GrabScene<T>(string zoneId) where T : ObjectBaseScript
        {
            // Start comes first so that the laid objects join a freshly started program.
            Start();
            Lay(() =>
            {
                GameObject cube = Node("Cube", null, typeof(Rigidbody), typeof(BoxCollider));
                GameObject outline = Node("Outline", cube.transform, typeof(MeshRenderer));
                // The outline child is found through this tag and uses an outline shader; the test
                // expects it hidden until the hand touches the cube.
                outline.tag = Constants.C_GRAB_OUTLINE_TAG;
                outline.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Valve/VR/Outline"));
                // The component type is a parameter, so the same setup serves both the plain grab
                // object and the light saber.
                cube.AddComponent<T>().Set("m_objectID", "Cube");
                GameObject zone = Node("DropZone", null, typeof(Rigidbody), typeof(BoxCollider), typeof(ObjectDropZone));
                // The zone sits at (1, 1, 0); a snapped cube is expected to end up at that
                // position.
                zone.transform.position = new Vector3(1f, 1f, 0f);
                zone.GetComponent<BoxCollider>().isTrigger = true;
                // The zone's id decides whether the cube can snap into it: "Cube" matches and
                // "Other" does not.
                zone.GetComponent<ObjectDropZone>().Set("m_objectID", zoneId);
                zone.GetComponent<ObjectDropZone>().Set("m_root", Node("Ghost", zone.transform));
                // The hand is a trigger sphere carrying an action-based controller and a direct
                // interactor, which the Select and Activate presses drive.
                Node("XRHand", null, typeof(SphereCollider), typeof(ActionBasedController), typeof(XRDirectInteractor)).GetComponent<SphereCollider>().isTrigger = true;
            });
            // One frame lets the laid scene load and its objects wake.
            Frames(1);
        }

        // A toolbox with its latch, its trigger and the prefab of its slots' UI, and a wrench to put in it.
        static void ToolboxScene()
        {
            Start();
            Lay(() =>
            {
                // The tests later find this UI as "ToolboxUI(Clone)", the copy made from this
                // prefab, which starts inactive.
                GameObject ui = Prefab("ToolboxUI", root =>
                {
                    root.AddComponent<InventoryUI>();
                    GameObject slot = Node("Slot", root.transform, typeof(BoxCollider), typeof(ToolboxSlot));
                    slot.GetComponent<BoxCollider>().isTrigger = true;
                    slot.GetComponent<ToolboxSlot>().Set("m_Label", Label("Label", slot.transform));
                });
                GameObject box = Node("Toolbox", null, typeof(Animator), typeof(Quarevo.SDK.Inventory));
                box.AddComponent<Toolbox>().Set("m_UIPrefab", ui.GetComponent<InventoryUI>());
                // The latch points back at its toolbox; using it is what opens the box.
                Node("Latch", box.transform, typeof(BoxCollider)).AddComponent<ToolboxLatch>().Set("m_Toolbox", box.GetComponent<Toolbox>());
                // An item that touches this trigger while no hand holds it is stored in the box.
                Node("Trigger", box.transform, typeof(BoxCollider), typeof(ToolboxTrigger)).GetComponent<BoxCollider>().isTrigger = true;
                GameObject wrench = Node("Wrench", null, typeof(Rigidbody), typeof(BoxCollider));
                wrench.AddComponent<InventoryItem>().Set("m_Rigidbody", wrench.GetComponent<Rigidbody>());
            });
            Frames(1);
        }

        [Fact]
        public void TeleportButton_ShowsTheRay_AndARequestMovesTheRigWithAFade()
        {
            Start();
            // The ray shows as soon as the button is pressed, before any frame, and is hidden
            // within ten frames of release.
            GameObject ray = Find("PlayerRoot/TeleportController/TeleportRay");
            Controllers.Press("Teleport");
            Assert.True(ray.activeSelf);
            Controllers.Release("Teleport");
            Frames(10);
            Assert.False(ray.activeSelf);

            List<string> raised = Events(Constants.C_EVENT_END_TELEPORT);
            Teleport(new Vector3(2f, 0f, 3f));
            // After one frame, the fade canvas is shown and fading in, and the end-of-teleport
            // event has not been raised yet.
            Frames(1);
            GameObject fade = Find("PlayerRoot/Main Camera/FadeCanvas");
            Assert.True(fade.activeSelf);
            Assert.True(fade.GetComponent<Animator>().GetBool("FadeIn"));
            Assert.Empty(raised);
            Frames(15);
            // After 15 more frames, the camera is over the destination at a height of 1.7, the
            // event has been raised exactly once and the fade is going out.
            Near(new Vector3(2f, 1.7f, 3f), Find("PlayerRoot/Main Camera").transform.position);
            Assert.Equal(new[] { Constants.C_EVENT_END_TELEPORT }, raised);
            Assert.True(fade.GetComponent<Animator>().GetBool("FadeOut"));
            // Another 90 frames is enough for the fade canvas to hide itself.
            Frames(90);
            Assert.False(fade.activeSelf);
        }

        // The actions outlive the hand and the teleport controller, as an input action asset does.
        [Fact]
        public void HandAndTeleportController_OnceDestroyed_NoLongerAnswerTheirButtons()
        {
            ToolboxScene();
            GameObject hand = Find("HandManager/RightHand");
            // The hand touches the latch before it is destroyed, so only the destruction stops
            // RightUse from opening the box.
            Contacts.Touch(hand, Find("Toolbox/Latch"));
            var teleport = Find("PlayerRoot/TeleportController").GetComponent<TeleportController>();
            int activations = 0;
            teleport.onTeleportActivate.AddListener(() => activations++);
            Object.Destroy(hand);
            Object.Destroy(teleport);
            Frames(1);

            // The actions themselves still exist, so these presses reach any handler still
            // subscribed; none may act.
            Controllers.Press("RightUse");
            Controllers.Press("Teleport");
            Assert.False(Find("Toolbox").GetComponent<Toolbox>().open);
            Assert.Equal(0, activations);
            Assert.False(Find("PlayerRoot/TeleportController/TeleportRay").activeSelf);
            Controllers.Release("RightUse");
            Controllers.Release("Teleport");
        }

        [Fact]
        public void Bot_WalksToThePlayerAfterATeleport()
        {
            Start();
            Lay(() =>
            {
                // The player's head is the rig's main camera, so after a teleport the bot's goal
                // moves with the camera.
                Node("Player", null, typeof(Quarevo.SDK.Player)).GetComponent<Quarevo.SDK.Player>().Set("m_headTransform", Find("PlayerRoot/Main Camera").transform);
                Node("MimBot", null, typeof(NavMeshAgent), typeof(MimBot)).GetComponent<MimBot>().target = Find("PlayerRoot").transform;
            });
            Frames(1);

            // The bot should be partway, with x between 0.5 and 1.5, after 31 frames, and should
            // reach (4, 1.7, 0) after 90 more.
            Teleport(new Vector3(4f, 0f, 0f));
            Frames(31);
            Transform bot = Find("MimBot").transform;
            Assert.InRange(bot.position.x, 0.5f, 1.5f);
            Frames(90);
            Near(new Vector3(4f, 1.7f, 0f), bot.position);
        }

        [Fact]
        public void FingerValues_FromTheController_DriveTheHandAnimator()
        {
            Start();
            Animator animator = Find("HandManager/RightHand").GetComponent<Animator>();

            Controllers.Press("RightIndex", 0.5f);
            Frames(1);
            // One frame after a 0.5 press, Index must read 5/60, about 0.0833. By eleven frames it
            // must hold at 0.5, while Thumb stays at 0.
            Assert.Equal(5f / 60f, animator.GetFloat("Index"), 4);
            Frames(10);
            Assert.Equal(0.5f, animator.GetFloat("Index"), 4);
            Assert.Equal(0f, animator.GetFloat("Thumb"));
            Controllers.Release("RightIndex");
            // Six frames after release, Index must be back at exactly 0.
            Frames(6);
            Assert.Equal(0f, animator.GetFloat("Index"));
        }

        [Fact]
        public void GrabObject_Outlines_RaisesGrabAndRelease_AndSnapsIntoADropZoneOfItsId()
        {
            GrabScene<ObjectBaseScript>("Cube");
            GameObject hand = Find("XRHand"), cube = Find("Cube"), outline = Find("Cube/Outline"), ghost = Find("DropZone/Ghost");
            List<string> raised = Events("GRAB_Cube", "RELEASE_Cube");
            Assert.False(outline.activeSelf);

            // Touching the cube shows its outline; grabbing it hides the outline and shows the
            // ghost of the zone with the same id.
            Contacts.Touch(hand, cube);
            Assert.True(outline.activeSelf);
            Controllers.Press("Select");
            Assert.False(outline.activeSelf);
            Assert.True(ghost.activeSelf);
            // One frame after the hand moves to (0.5, 1, 0), the cube must follow it there.
            hand.transform.position = new Vector3(0.5f, 1f, 0f);
            Frames(1);
            Near(hand.transform.position, cube.transform.position);

            // Releasing while the cube touches its zone snaps it to the zone's (1, 1, 0) and makes
            // it kinematic, before any frame passes.
            Contacts.Touch(cube, Find("DropZone"));
            Controllers.Release("Select");
            Near(new Vector3(1f, 1f, 0f), cube.transform.position);
            Assert.True(cube.GetComponent<Rigidbody>().isKinematic);
            Assert.False(ghost.activeSelf);
            // Grab and release must each be raised exactly once, in that order.
            Assert.Equal(new[] { "GRAB_Cube", "RELEASE_Cube" }, raised);
        }

        [Fact]
        public void GrabObject_ReleasedOverADropZoneOfAnotherId_FallsFree()
        {
            GrabScene<ObjectBaseScript>("Other");
            GameObject cube = Find("Cube");
            // The cube starts kinematic and without gravity, so the asserts below show that a
            // release outside a matching zone switches both back on.
            cube.GetComponent<Rigidbody>().isKinematic = true;
            cube.GetComponent<Rigidbody>().useGravity = false;

            Contacts.Touch(Find("XRHand"), cube);
            Controllers.Press("Select");
            // No ghost shows, because the zone's id does not match the cube's.
            Assert.False(Find("DropZone/Ghost").activeSelf);
            Contacts.Touch(cube, Find("DropZone"));
            Controllers.Release("Select");

            // No frame passes after the release, so the cube is still at the origin where it was
            // laid.
            Near(Vector3.zero, cube.transform.position);
            Assert.False(cube.GetComponent<Rigidbody>().isKinematic);
            Assert.True(cube.GetComponent<Rigidbody>().useGravity);
        }

        [Fact]
        public void DropZone_OnceDestroyed_NoLongerShowsItsGhostWhenItsObjectIsGrabbed()
        {
            GrabScene<ObjectBaseScript>("Cube");
            // Only the component is destroyed; the Ghost child still exists, so its staying hidden
            // shows that the zone no longer reacts.
            Object.Destroy(Find("DropZone").GetComponent<ObjectDropZone>());
            Frames(1);

            Contacts.Touch(Find("XRHand"), Find("Cube"));
            Controllers.Press("Select");
            Assert.False(Find("DropZone/Ghost").activeSelf);
            Controllers.Release("Select");
        }

        [Fact]
        public void LightSaber_GrowsWithTheTrigger()
        {
            GrabScene<LightSaberObject>("Cube");
            Contacts.Touch(Find("XRHand"), Find("Cube"));
            Controllers.Press("Select");

            Controllers.Press("Activate", 0.4f);
            Frames(1);
            // The saber's z scale follows the trigger value, 0.4 and then 1, while x and y stay at
            // 0.3.
            Near(new Vector3(0.3f, 0.3f, 0.4f), Find("Cube").transform.localScale);
            Controllers.Press("Activate", 1f);
            Frames(1);
            Near(new Vector3(0.3f, 0.3f, 1f), Find("Cube").transform.localScale);
            Controllers.Release("Activate");
            Controllers.Release("Select");
        }

        [Fact]
        public void HapticImpulse_GoesToTheControllerOfItsHand_OnceThatControllerIsUsed()
        {
            Start();
            var right = Find("HandManager/RightHand").GetComponent<HandController>();
            // Before its controller has been used, the hand's impulse call returns false.
            Assert.False(right.SendHapticImpulse(0.5f, 0.2f));
            // A press and release of the right grab is enough to mark the right controller as
            // used.
            Controllers.Press("RightGrab");
            Controllers.Release("RightGrab");

            Assert.True(right.SendHapticImpulse(0.5f, 0.2f));
            // The haptic action's text records the channel, amplitude and duration of the last
            // impulse.
            Assert.Equal("RightHaptic on XRController {RightHand} (last haptic impulse: channel 0, amplitude 0.5, duration 0.2)", right.hapticDeviceAction.ToString());
            // The left controller has not been used, so its hand still gets false.
            Assert.False(Find("HandManager/LeftHand").GetComponent<HandController>().SendHapticImpulse(0.5f, 0.2f));
        }

        [Fact]
        public void Toolbox_OpensByItsLatch_StoresAnItem_AndGivesItBackToAHand()
        {
            ToolboxScene();
            GameObject hand = Find("HandManager/RightHand"), wrench = Find("Wrench"), ui = Find("ToolboxUI(Clone)");
            Assert.False(ui.activeSelf);

            Contacts.Touch(hand, Find("Toolbox/Latch"));
            // Opening happens on the press and release, without any frame, and sets the Animator's
            // Open flag and shows the UI.
            Controllers.Press("RightUse");
            Controllers.Release("RightUse");
            Contacts.Untouch(hand, Find("Toolbox/Latch"));
            Assert.True(Find("Toolbox").GetComponent<Toolbox>().open);
            Assert.True(Find("Toolbox").GetComponent<Animator>().GetBool("Open"));
            Assert.True(ui.activeSelf);
            Frames(1);

            // A free item touching the trigger is stored at once: it is deactivated and its name
            // fills the slot label.
            Contacts.Touch(wrench, Find("Toolbox/Trigger"));
            Assert.False(wrench.activeSelf);
            Assert.Equal("Wrench", Text("ToolboxUI(Clone)/Slot/Label"));

            // Grabbing at the slot brings the wrench back within two frames as the hand's grabbed
            // object, and clears the label.
            Contacts.Touch(hand, Find("ToolboxUI(Clone)/Slot"));
            Controllers.Press("RightGrab");
            Frames(2);
            Assert.True(wrench.activeSelf);
            Assert.Same(wrench.GetComponent<InventoryItem>(), hand.GetComponent<Hand>().grabbedObject);
            Assert.Equal("", Text("ToolboxUI(Clone)/Slot/Label"));
            Controllers.Release("RightGrab");
        }

        [Fact]
        public void Toolbox_StoresAnItemHeldInIt_OnlyOnceItIsLetGo()
        {
            ToolboxScene();
            GameObject hand = Find("HandManager/RightHand"), wrench = Find("Wrench");
            Contacts.Touch(hand, wrench);
            Controllers.Press("RightGrab");

            // While the hand holds the wrench, touching the trigger does not store it; only after
            // release, within two frames, is it stored and hidden.
            Contacts.Touch(wrench, Find("Toolbox/Trigger"));
            Frames(2);
            Assert.True(wrench.activeSelf);
            Controllers.Release("RightGrab");
            Frames(2);
            Assert.False(wrench.activeSelf);
            Assert.Equal("Wrench", Text("ToolboxUI(Clone)/Slot/Label"));
        }

        // Held in velocity mode, the object is pushed each physics step by the hand's move over that step: 0.1 in 0.02 s is 5 m/s.
        [Fact]
        public void VelocityGrab_AHandMovingUnderTheMaximumVelocity_KeepsItsObject()
        {
            Start();
            Lay(() =>
            {
                GameObject wrench = Node("Wrench", null, typeof(Rigidbody), typeof(BoxCollider));
                var item = wrench.AddComponent<InventoryItem>();
                item.Set("m_Rigidbody", wrench.GetComponent<Rigidbody>());
                // The limit applies to the squared speed: 5 m/s squared is 25, which is below 30,
                // so the grab holds. A speed above about 5.48 m/s would go over it.
                item.Set("m_MaximumVelocitySqrMagnitude", 30f);
            });
            Frames(1);
            GameObject hand = Find("HandManager/RightHand"), wrench = Find("Wrench");
            Contacts.Touch(hand, wrench);
            Controllers.Press("RightGrab");
            Frames(3);
            Assert.Same(wrench.GetComponent<InventoryItem>(), hand.GetComponent<Hand>().grabbedObject);

            hand.transform.position += new Vector3(0.1f, 0f, 0f);
            Frames(3);
            Assert.Same(wrench.GetComponent<InventoryItem>(), hand.GetComponent<Hand>().grabbedObject);
            Assert.True(wrench.GetComponent<Rigidbody>().velocity.x >= 5f);
            Controllers.Release("RightGrab");
        }

        [Fact]
        public void OutlineMesh_ShowsAndHides_UnlessBlocked()
        {
            Start();
            Lay(() =>
            {
                GameObject tool = Node("Tool", null, typeof(MeshFilter), typeof(MeshRenderer));
                tool.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                var mesh = tool.AddComponent<OutlineMesh>();
                // The outline is built from the tool's own mesh, as a Highlighter child that
                // starts inactive and uses the hover-highlight material.
                mesh.Set("m_outlineMeshAsset", tool);
                mesh.hideHighlight = new GameObject[0];
            });
            Frames(1);
            var outline = Find("Tool").GetComponent<OutlineMesh>();
            GameObject highlighter = Find("Tool/Highlighter");
            Assert.False(highlighter.activeSelf);
            Assert.Equal("SteamVR_HoverHighlight", highlighter.GetComponentsInChildren<MeshRenderer>(true).Single().sharedMaterials[0].name);

            outline.showOutline(true);
            Assert.True(highlighter.activeSelf);
            outline.showOutline(false);
            // Once outlining is blocked, a show request neither activates the highlighter nor
            // reports the outline as active.
            outline.SetBlockOutlining(true);
            outline.showOutline(true);
            Assert.False(highlighter.activeSelf);
            Assert.False(outline.OutlineActive);
        }

        [Fact]
        public void Followers_FollowTheirTargets()
        {
            Start();
            Lay(() =>
            {
                Transform target = Node("Target", null).transform;
                Node("Follower", null, typeof(FollowTargetBasic)).GetComponent<FollowTargetBasic>().target = target;
                var watcher = Node("Watcher", null, typeof(LookAtTransform)).GetComponent<LookAtTransform>();
                watcher.Set("m_lookAtTransform", target);
                watcher.Set("m_speed", 10f);
                GameObject tracker = Node("Tracker", null, typeof(HandCollisionTracker));
                // TrackTransform is a non-public nested type, so the bone list is built by
                // reflection with the field names the tracker reads.
                Type bone = typeof(HandCollisionTracker).GetNestedType("TrackTransform", BindingFlags.NonPublic);
                var bones = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(bone));
                bones.Add(New(bone, ("target", target), ("followingObject", Node("Bone", tracker.transform).transform)));
                tracker.GetComponent<HandCollisionTracker>().Set("m_Bones", bones);
            });
            Transform goal = Find("Target").transform;
            goal.position = new Vector3(0f, 1f, 2f);
            goal.rotation = Quaternion.Euler(0f, 90f, 0f);
            // After 120 frames, every follower must have caught up with the target's position and
            // its 90-degree yaw.
            Frames(120);

            Near(goal.position, Find("Follower").transform.position);
            // The follower's facing gets a looser tolerance, 1e-2, than the other checks.
            Near(goal.forward, Find("Follower").transform.forward, 1e-2f);
            // The watcher stays at the origin and turns toward the target: (0, 1, 2) normalised is
            // about (0, 0.447, 0.894).
            Near(goal.position.normalized, Find("Watcher").transform.forward);
            Near(goal.position, Find("Tracker/Bone").transform.position);
            Near(goal.forward, Find("Tracker/Bone").transform.forward);
        }

        [Fact]
        public void RefreshRate_WaitsForTheHeadset_ThenSetsTheFixedStep()
        {
            Start();
            // The fixed step is global to the engine, so it is saved here and restored in finally
            // for the tests that follow.
            float step = Time.fixedDeltaTime;
            try
            {
                Lay(() => Node("XRRefreshRate", null, typeof(SetXRRefreshRate)));
                Frames(3);
                // With no headset, three frames leave the step unchanged.
                Assert.Equal(step, Time.fixedDeltaTime);
                Headset.Connect(90f);
                Frames(1);
                // After a 90 Hz headset connects, one frame sets the step to 1/90, about 0.011111.
                Assert.Equal(1f / 90f, Time.fixedDeltaTime, 6);
            }
            finally
            {
                Headset.Disconnect();
                Time.fixedDeltaTime = step;
            }
        }

        [Fact]
        public void SceneLoader_LoadsAndUnloadsScenesByTag()
        {
            Start();
            foreach (string name in new[] { "Hall", "Kitchen1", "Kitchen2" })
                Engine.RegisterScene(name, () => Node(name + "Root", null));
            // SceneConfig is a non-public generic nested type, so it is closed over Part and
            // filled by reflection.
            Type config = typeof(SceneManager<Part>).GetNestedType("SceneConfig", BindingFlags.NonPublic).MakeGenericType(typeof(Part));
            var configs = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(config));
            // Only Hall is marked to load on start; the kitchens wait for a Load call.
            configs.Add(New(config, ("scenePath", "Hall"), ("loadOnStart", true), ("tag", Part.Hall)));
            configs.Add(New(config, ("scenePath", "Kitchen1"), ("tag", Part.Kitchen)));
            configs.Add(New(config, ("scenePath", "Kitchen2"), ("tag", Part.Kitchen)));
            Lay(() => Node("Scenes", null, typeof(PartScenes)).GetComponent<PartScenes>().Set("m_AvailableScenes", configs));
            // The names of the loaded scenes are read again on each call.
            string[] Loaded() => Enumerable.Range(0, USceneManager.sceneCount).Select(i => USceneManager.GetSceneAt(i).name).ToArray();
            Frames(2);
            Assert.Contains("Hall", Loaded());
            Assert.DoesNotContain("Kitchen1", Loaded());

            var scenes = Find("Scenes").GetComponent<PartScenes>();
            scenes.Load(Part.Kitchen);
            Frames(1);
            // A second Load of the same tag must not load Kitchen1 again: its name must appear
            // exactly once.
            scenes.Load(Part.Kitchen);
            Frames(1);
            Assert.Single(Loaded(), "Kitchen1");
            Assert.Contains("Kitchen2", Loaded());

            // Unloading by tag removes both kitchen scenes and their objects, and leaves Hall
            // loaded.
            scenes.Unload(Part.Kitchen);
            Frames(1);
            Assert.DoesNotContain("Kitchen1", Loaded());
            Assert.DoesNotContain("Kitchen2", Loaded());
            Assert.Null(Find("Kitchen1Root"));
            Assert.Contains("Hall", Loaded());
        }
    }
}
