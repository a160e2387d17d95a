/*
 * Registers two scenes with Engine and, when the PoultryCut scene is built, creates its objects in
 * code and connects them by passing them to Set under field names. Build creates the GameManager
 * with one configuration per animal, then the player rig, sounds, hands, tools, plank, boxes, TV
 * and debug tools. Order matters where a later step looks up an object made earlier, as when
 * DebugTools finds "Main Camera" under the rig. The PartSpec arrays are the single description of
 * the parts: AnimalPrefab builds meat, joints and links from them, and TV builds a plan entry from
 * each. The flag passed to Register decides whether Build also adds the VulcanConnector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarevo.SDK;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using static Host.Build;
using Hand = Quarevo.SDK.Hand;
using PartName = MeatPart.PartName;
using Side = MeatPart.Side;

namespace Host
{
    // The "PoultryCut" scene: the game manager and its animals, the hands, knife, sharpener, rotation disk, plank, boxes,
    // TV with timers and cut plan, validation button, sounds and debug tools; and "PoultryCutEnvironment": the floor and the light.
    public static class PoultryCutScene
    {
        public const string Name = "PoultryCut";
        public const string Environment = "PoultryCutEnvironment";

        // A part of an animal: its name, side, whether it is trash or needs a re-cut on the plank, and where it sits on the body.
        record PartSpec(PartName Part, Side Side, Vector3 Position, bool Trash = false, bool Recut = false);

        /// <summary>
        /// Left parts sit at negative x and right parts at positive x. Only the thighs need a
        /// re-cut, and only the neck fat is trash and has no side.
        /// </summary>
        static readonly PartSpec[] s_Wings = { new(PartName.Wing, Side.Left, new Vector3(-0.15f, 0.1f, 0f)), new(PartName.Wing, Side.Right, new Vector3(0.15f, 0.1f, 0f)) };
        static readonly PartSpec[] s_Thighs = { new(PartName.Thigh, Side.Left, new Vector3(-0.1f, -0.05f, 0f), Recut: true), new(PartName.Thigh, Side.Right, new Vector3(0.1f, -0.05f, 0f), Recut: true) };
        static readonly PartSpec[] s_Fillets = { new(PartName.Fillet, Side.Left, new Vector3(-0.05f, 0.05f, 0.05f)), new(PartName.Fillet, Side.Right, new Vector3(0.05f, 0.05f, 0.05f)) };
        static readonly PartSpec[] s_Strips = { new(PartName.Strip, Side.Left, new Vector3(-0.05f, 0.05f, -0.05f)), new(PartName.Strip, Side.Right, new Vector3(0.05f, 0.05f, -0.05f)) };
        static readonly PartSpec s_NeckFat = new(PartName.NeckFat, Side.None, new Vector3(0f, 0.15f, 0f), Trash: true);

        public static void Register(bool envi)
        {
            // Build is passed as a lambda, so it runs when Engine builds the scene. The hover
            // highlight material below, by contrast, is created once here at registration.
            Engine.RegisterScene(Name, () => Build(envi));
            Engine.Resources["SteamVR_HoverHighlight"] = new Material(Shader.Find("Valve/VR/HoverHighlight")) { name = "SteamVR_HoverHighlight" };
            Engine.RegisterScene(Environment, () =>
            {
                // The environment scene holds only a floor, scaled to 10 by 0.1 by 10, and a light
                // 3 units up.
                Node("Floor", null, typeof(Floor), typeof(BoxCollider)).transform.localScale = new Vector3(10f, 0.1f, 10f);
                Node("Light", null, typeof(Light)).transform.localPosition = new Vector3(0f, 3f, 0f);
            });
        }

        static void Build(bool envi)
        {
            // These three materials are made once per build and shared by every animal's parts and
            // links.
            Material meatMaterial = new Material(Shader.Find("Standard")) { name = "Meat" };
            Material hematoma = new Material(Shader.Find("Standard")) { name = "Hematoma" };
            Material tip = new Material(Shader.Find("Standard")) { name = "CutTip" };

            var manager = Node("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
            // Each configuration pairs an animal with its parts and its cut order. A step names a
            // part type but no side, so a pair of wings is two Wing steps. Both duck full cuts
            // have the same seven parts and start with the neck fat, but the first cuts wings
            // before thighs and the second cuts thighs before wings.
            manager.Set("m_AnimalPrefabs", new List<GameManager.AnimalConfiguration>
            {
                Configuration(Animal.Chicken, "FULLCUT", AnimalPrefab("Chicken", Animal.Chicken, s_Wings.Concat(s_Thighs).Concat(s_Fillets), meatMaterial, hematoma, tip),
                    PartName.Wing, PartName.Wing, PartName.Thigh, PartName.Thigh, PartName.Fillet, PartName.Fillet),
                Configuration(Animal.DuckFullCut, "FULLCUT", AnimalPrefab("Duck", Animal.DuckFullCut, s_Wings.Concat(s_Thighs).Concat(s_Fillets).Append(s_NeckFat), meatMaterial, hematoma, tip),
                    PartName.NeckFat, PartName.Wing, PartName.Wing, PartName.Thigh, PartName.Thigh, PartName.Fillet, PartName.Fillet),
                Configuration(Animal.DuckFullCut2, "FULLCUT2", AnimalPrefab("Duck2", Animal.DuckFullCut2, s_Wings.Concat(s_Thighs).Concat(s_Fillets).Append(s_NeckFat), meatMaterial, hematoma, tip),
                    PartName.NeckFat, PartName.Thigh, PartName.Thigh, PartName.Wing, PartName.Wing, PartName.Fillet, PartName.Fillet),
                Configuration(Animal.DuckCutPart1, "THIGH", AnimalPrefab("DuckThighs", Animal.DuckCutPart1, s_Thighs, meatMaterial, hematoma, tip), PartName.Thigh, PartName.Thigh),
                Configuration(Animal.DuckCutPart2, "FILLET", AnimalPrefab("DuckFillets", Animal.DuckCutPart2, s_Fillets, meatMaterial, hematoma, tip), PartName.Fillet, PartName.Fillet),
                Configuration(Animal.DuckCutPart3, "WING_STRIP", AnimalPrefab("DuckStrips", Animal.DuckCutPart3, s_Strips, meatMaterial, hematoma, tip), PartName.Strip, PartName.Strip)
            });
            Transform player = Node("PlayerRoot", null).transform;
            manager.Set("m_PlayerRoot", player);
            // Teleport creates "Main Camera" directly under the player root, and DebugTools at the
            // end of Build finds it there by that name.
            manager.Set("m_TeleportController", Teleport(player));
            manager.Set("m_ScenarioPosition", Node("ScenarioPosition", null).transform);
            Transform ninja = Node("NinjaPosition", null).transform;
            // NinjaPosition sits 5 units from the origin along -z.
            ninja.localPosition = new Vector3(0f, 0f, -5f);
            manager.Set("m_NinjaPosition", ninja);
            // NinjaPreview is private to GameManager, so its type is found by name and a List of
            // it is built by reflection. It holds one entry per difficulty, each with a blank
            // sprite named "Ninja" followed by the difficulty.
            Type preview = typeof(GameManager).GetNestedType("NinjaPreview", System.Reflection.BindingFlags.NonPublic);
            var previews = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(preview));
            foreach (GameManager.NinjaDifficulty difficulty in Enum.GetValues(typeof(GameManager.NinjaDifficulty)))
                previews.Add(New(preview, ("m_Difficulty", difficulty), ("m_Sprite", Blank("Ninja" + difficulty))));
            manager.Set("m_NinjaPreviewSprites", previews);

            var sounds = Node("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
            sounds.Set("m_SuccesSound", Clip("Success", 1f));
            sounds.Set("m_FailSound", Clip("Fail", 1f));
            // Two AudioSources share one object: the first plays success and fail, and the second
            // loops the ambiance. Each is kept from AddComponent, because GetComponent would
            // return only one of them.
            sounds.Set("m_AudioSource", sounds.gameObject.AddComponent<AudioSource>());
            var ambiant = sounds.gameObject.AddComponent<AudioSource>();
            ambiant.clip = Clip("Ambiant", 60f);
            ambiant.loop = true;
            sounds.Set("m_Ambiant", ambiant);

            Hands();
            // The exit action is created with no binding.
            Node("ApplicationExit", null, typeof(ApplicationExit)).GetComponent<ApplicationExit>().action = InputActionReference.Create(Action("Exit"));

            var disk = Node("RotationDisk", null, typeof(Rigidbody), typeof(BoxCollider)).AddComponent<RotationDisk>();
            disk.transform.localPosition = new Vector3(0f, 1f, 0.5f);
            disk.GetComponent<Rigidbody>().isKinematic = true;
            // The disk gets an outline and default values but cannot be grabbed. Its Rigidbody is
            // kinematic, so physics does not move it.
            Grabbable(disk, false);

            var knife = Node("Knife", null, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(Knife)).GetComponent<Knife>();
            // The knife is placed 0.6 above the disk, so a disk at (0, 1, 0.5) puts it at (0, 1.6,
            // 0.5). Its -90 degree pitch about x points its forward axis up.
            knife.transform.localPosition = disk.transform.localPosition + new Vector3(0f, 0.6f, 0f);
            knife.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            knife.GetComponent<Rigidbody>().isKinematic = true;
            knife.Set("m_SharpeningSoundClip", Clip("Sharpening", 0.5f));
            knife.Set("m_AudioSource", knife.GetComponent<AudioSource>());
            knife.Set("m_ArcLine", Node("ArcLine", knife.transform, typeof(ArcLine)).GetComponent<ArcLine>());
            // The sharpener is a trigger volume at the origin carrying its KnifeSharpener.
            Node("KnifeSharpener", null, typeof(KnifeSharpener), typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;

            Plank(manager);
            // The valid box sits 0.6 along +x and the hematoma box 0.6 along -x, the latter marked
            // as trash. Both are 0.9 high and 0.5 along z.
            Box("ValidBox", false, new Vector3(0.6f, 0.9f, 0.5f));
            Box("HematomaBox", true, new Vector3(-0.6f, 0.9f, 0.5f));
            TV();
            var validation = UI("ValidationButton", null, typeof(ValidationButton), typeof(Image), typeof(Button));
            // A click on the button is routed to OnPress of the ValidationButton on the same
            // object.
            validation.GetComponent<Button>().onClick.AddListener(validation.GetComponent<ValidationButton>().OnPress);
            // Transform.Find with a plain name searches only the root's direct children, which is
            // where Teleport put the camera.
            DebugTools(player.Find("Main Camera"));

            // When envi is false, a VulcanConnector gets a laterality preview image and one sprite
            // each for left-handed and right-handed users.
            if (!envi)
            {
                var connector = Node("VulcanConnector", null, typeof(VulcanConnector)).GetComponent<VulcanConnector>();
                connector.Set("m_LateralityPreview", Image("LateralityPreview", connector.transform));
                connector.Set("m_LeftHanded", Blank("LeftHanded"));
                connector.Set("m_RightHanded", Blank("RightHanded"));
            }
        }

        // The debug tools: a canvas with the button that analyses the cut so far and brings a new chicken, and the console text
        // in the headset, which its ConsoleZoom doubles and restores.
        static void DebugTools(Transform camera)
        {
            Transform canvas = UI("DebugCanvas", null, typeof(Canvas)).transform;
            Button button = Button("NewChickenButton", canvas, null);
            button.GetComponentInChildren<Text>().text = "New chicken";
            // The NewChickenButton is added to the button's object and wired to its onClick, with
            // Chicken as its animal.
            var newChicken = button.gameObject.AddComponent<NewChickenButton>();
            newChicken.Set("m_Animal", Animal.Chicken);
            button.onClick.AddListener(newChicken.ButtonPressed);
            // The console label sits on a canvas parented to the camera. Its ConsoleZoom and
            // VRDebugConsole share the label's object, and the zoom is given that console.
            var zoom = Label("DebugConsole", UI("ConsoleCanvas", camera, typeof(Canvas)).transform).gameObject.AddComponent<ConsoleZoom>();
            zoom.Set("zoomMultiplier", 2f);
            zoom.Set("console", zoom.gameObject.AddComponent<VRDebugConsole>());
        }

        // The player's rig: the main camera with its fade overlay, and the teleport controller, whose button shows the ray
        // and whose provider moves the rig with a fade.
        static GameObject Teleport(Transform player)
        {
            var camera = Node("Main Camera", player, typeof(Camera), typeof(CameraFadeScript));
            // The MainCamera tag lets Camera.main find this camera. It sits 1.7 above the player
            // root.
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
            // The fade overlay is a child canvas with an Animator, handed to CameraFadeScript both
            // as its animator and as its canvas object.
            GameObject fade = Node("FadeCanvas", camera.transform, typeof(Canvas), typeof(Animator));
            camera.GetComponent<CameraFadeScript>().Set("m_cameraFadeAnimator", fade.GetComponent<Animator>());
            camera.GetComponent<CameraFadeScript>().Set("m_canvasObject", fade);

            // One object carries the rig, the locomotion system, the teleportation provider and
            // the controller. References run from provider to system to rig, and from the rig to
            // the player root and the camera.
            var teleport = Node("TeleportController", player, typeof(XRRig), typeof(LocomotionSystem), typeof(QuarevoTeleportationProvider), typeof(TeleportController));
            teleport.GetComponent<XRRig>().Set("m_RigBaseGameObject", player.gameObject);
            teleport.GetComponent<XRRig>().Set("m_CameraGameObject", camera);
            teleport.GetComponent<LocomotionSystem>().Set("m_XRRig", teleport.GetComponent<XRRig>());
            teleport.GetComponent<QuarevoTeleportationProvider>().Set("m_System", teleport.GetComponent<LocomotionSystem>());
            // Teleports fade over 0.5.
            teleport.GetComponent<QuarevoTeleportationProvider>().Set("m_teleportationFadeDuration", 0.5f);
            var controller = teleport.GetComponent<TeleportController>();
            // The ray lives on a child with its own controller and ray interactor, which is given
            // to TeleportController as its teleportation controller object.
            controller.Set("m_teleportationControllerObject", Node("TeleportRay", teleport.transform, typeof(ActionBasedController), typeof(XRRayInteractor)));
            // Activation uses an action with no binding. Both events are new and empty, so the
            // fields hold events rather than null.
            controller.m_teleportActivationActionReference = InputActionReference.Create(Action("Teleport"));
            controller.onTeleportActivate = new UnityEvent();
            controller.onTeleportCancel = new UnityEvent();
            return teleport;
        }

        // The controllers' actions, enabled as the input action manager of the XR rig does.
        static InputAction Action(string name, string binding = null)
        {
            // Each call creates a new action. A null binding leaves it with no control bound, as
            // for Exit and Teleport, while the hands pass an XR controller path.
            var action = new InputAction(name, binding: binding);
            action.Enable();
            return action;
        }

        static GameManager.AnimalConfiguration Configuration(Animal animal, string missionKey, Transform prefab, params PartName[] cutOrder)
        {
            // Each entry of cutOrder becomes one Step whose valid parts are a one-element list.
            // For example, Thigh, Thigh gives two steps that each hold [Thigh].
            var steps = cutOrder.Select(part => (GameManager.Step)New(typeof(GameManager.Step), ("m_ValidParts", new List<PartName> { part }))).ToList();
            // The mission key names both the preview sprite and the single start clip, and the
            // list of end clips starts empty. Chicken and the first duck share the key FULLCUT.
            return (GameManager.AnimalConfiguration)New(typeof(GameManager.AnimalConfiguration), ("m_Animal", animal), ("m_MissionKey", missionKey),
                ("m_MissionPreviewImage", Blank(missionKey)), ("m_Prefab", prefab), ("m_MissionStartClips", new List<AudioClip> { Clip(missionKey, 2f) }),
                ("m_MissionEndClip", new List<AudioClip>()), ("m_CutOrder", steps));
        }

        // The editor's defaults of a Quarevo VR object (its Reset), with an outline, moved with the hand that grabs it.
        static void Grabbable(GenericTellaNexObject obj, bool grabbable)
        {
            // An Outline child with a MeshRenderer and an Outliner is added, and Reset is sent to
            // the outliner before it is sent to the object.
            var outline = Node("Outline", obj.transform, typeof(MeshRenderer)).AddComponent<Outliner>();
            Engine.Send(outline, "Reset");
            Engine.Send(obj, "Reset");
            // These two fields are set after Reset, so they keep these values whatever defaults
            // Reset assigns.
            obj.Set("m_Grabbable", grabbable);
            obj.Set("m_MoveType", GenericTellaNexObject.MoveType.Instantaneous);
        }

        // An animal: a body on the rotation disk, and parts held to it by joints, each joint held by two links that the knife cuts.
        static Transform AnimalPrefab(string name, Animal animal, IEnumerable<PartSpec> parts, Material meat, Material hematoma, Material tip)
        {
            return Prefab(name, root =>
            {
                // The body carries a Body component, FollowRotation and a kinematic Rigidbody.
                // That Rigidbody is the connected body of every part's FixedJoint.
                var body = root.AddComponent<Body>();
                body.Set("m_Animal", animal);
                root.AddComponent<FollowRotation>();
                var bodyRigidbody = root.AddComponent<Rigidbody>();
                bodyRigidbody.isKinematic = true;
                // The two link points, 0.01 apart on either side along z, serve both as the
                // vertices of the part mesh and as the local positions of each joint's two links.
                var links = new Vector3[] { new Vector3(0f, 0f, 0.01f), new Vector3(0f, 0f, -0.01f) };
                // The mesh has two vertices, UVs at 0.25 and 0.75 across the middle and no
                // triangles. This one instance is shared by all of the animal's part renderers.
                var mesh = new Mesh { name = name, vertices = links, uv = new[] { new Vector2(0.25f, 0.5f), new Vector2(0.75f, 0.5f) } };
                var joints = new List<MeatJoint>();
                foreach (PartSpec spec in parts)
                {
                    // Parts are named by part and side, for example "Wing_Left". The neck fat,
                    // with Side.None, is named just "NeckFat".
                    GameObject part = Node(spec.Part + (spec.Side == Side.None ? "" : "_" + spec.Side), root.transform, typeof(Rigidbody), typeof(BoxCollider));
                    part.transform.localPosition = spec.Position;
                    var meatPart = part.AddComponent<MeatPart>();
                    // The part's SkinnedMeshRenderer is the MeatPart's target renderer and also
                    // the target of both its links.
                    var renderer = part.AddComponent<SkinnedMeshRenderer>();
                    renderer.sharedMesh = mesh;
                    renderer.sharedMaterials = new[] { meat };
                    meatPart.Set("m_ParentBody", body);
                    meatPart.Set("m_PartType", spec.Part);
                    meatPart.Set("m_PartSide", spec.Side);
                    meatPart.Set("m_IsTrashPart", spec.Trash);
                    meatPart.Set("m_NeedARecut", spec.Recut);
                    meatPart.Set("m_HematomaMaterial", new List<Material> { hematoma });
                    meatPart.Set("m_TargetRenderer", renderer);
                    meatPart.Set("m_ArcLineHelper", Node("ArcLine", part.transform, typeof(ArcLine)).GetComponent<ArcLine>());
                    var meatObject = part.AddComponent<Meat>();
                    meatObject.Set("m_ParentMeat", meatPart);
                    // Meat wraps the MeatPart as an object the hand can grab.
                    Grabbable(meatObject, true);
                    // The FixedJoint on the part holds it to the body, and the MeatJoint lists
                    // that joint in m_JointsToBreakOnCut.
                    var fixedJoint = part.AddComponent<FixedJoint>();
                    fixedJoint.connectedBody = bodyRigidbody;
                    var joint = Node("Joint", part.transform, typeof(MeatJoint)).GetComponent<MeatJoint>();
                    joint.Set("m_ParentPart", meatPart);
                    joint.Set("m_JointsToBreakOnCut", new List<Joint> { fixedJoint });
                    joints.Add(joint);
                    // Each joint gets two links, so the chicken's six parts give six joints and
                    // twelve links, and a full duck's seven parts give seven joints and fourteen
                    // links. Every link uses the tip material and Vector3.down as its cut
                    // direction.
                    for (int i = 0; i < links.Length; i++)
                    {
                        var link = Node("Link" + i, joint.transform, typeof(MeatLink)).GetComponent<MeatLink>();
                        link.transform.localPosition = links[i];
                        link.Set("m_ParentJoint", joint);
                        link.Set("m_TargetMeshRenderer", renderer);
                        link.Set("m_TipMaterial", tip);
                        link.Set("m_DownCutDirection", Vector3.down);
                    }
                }
                // The body receives every joint in the order of the specs.
                body.Set("m_Joints", joints);
            }).transform;
        }

        // The plank: a ghost shows where a thigh goes; released on it, the thigh is replaced by its drumette and thigh, cut apart.
        static void Plank(GameManager manager)
        {
            // The plank is a trigger at (0, 0.9, 1). Its one inactive ghost and one spawn slot are
            // shared by all configs.
            var plank = Node("CutPlank", null, typeof(BoxCollider), typeof(CutPlank)).GetComponent<CutPlank>();
            plank.GetComponent<BoxCollider>().isTrigger = true;
            plank.transform.localPosition = new Vector3(0f, 0.9f, 1f);
            GameObject ghost = Inactive(Node("ThighGhost", plank.transform, typeof(MeshRenderer)));
            Transform slot = Node("SpawnSlot", plank.transform).transform;
            var configs = new List<CutPlank.MeatPlankConfig>();
            // Distinct drops repeated values, because Enum.GetValues lists every member, aliases
            // included.
            foreach (Animal animal in Enum.GetValues(typeof(Animal)).Cast<Animal>().Distinct())
            {
                // Each animal gets its own precut prefab, for example "ChickenThighPrecut",
                // holding a grabbable Drumette and a grabbable Thigh with hematoma generation off.
                // These pieces have no body and no joints.
                Transform precut = Prefab(animal + "ThighPrecut", root =>
                {
                    foreach (PartName piece in new[] { PartName.Drumette, PartName.Thigh })
                    {
                        GameObject part = Node(piece.ToString(), root.transform, typeof(Rigidbody), typeof(BoxCollider));
                        var meatPart = part.AddComponent<MeatPart>();
                        meatPart.Set("m_PartType", piece);
                        meatPart.Set("m_TryGenerateHematoma", false);
                        var meat = part.AddComponent<Meat>();
                        meat.Set("m_ParentMeat", meatPart);
                        Grabbable(meat, true);
                    }
                }).transform;
                // Every config targets the Thigh part with m_MirrorLeft set.
                configs.Add((CutPlank.MeatPlankConfig)New(typeof(CutPlank.MeatPlankConfig), ("m_Animal", animal), ("m_Part", PartName.Thigh),
                    ("m_Ghost", ghost), ("m_PrecutPrefab", precut), ("m_SpawnSlot", slot), ("m_MirrorLeft", true)));
            }
            plank.Set("m_Configs", configs);
        }

        static void Box(string name, bool trash, Vector3 position)
        {
            var box = Node(name, null, typeof(BoxCollider), typeof(Box)).GetComponent<Box>();
            box.GetComponent<BoxCollider>().isTrigger = true;
            box.transform.localPosition = position;
            box.Set("m_TrashBox", trash);
            // Each box gets its own WrongMeat material as its highlight for wrong meat.
            box.Set("m_HighlightMaterialForWrongMeats", new Material(Shader.Find("Standard")) { name = "WrongMeat" });
        }

        // The TV: what to do next, the timers and the plan of the animal with its parts coloured blank, next or cut.
        static void TV()
        {
            // TVUI, Timers and CutPlan share the TV object and its one canvas, which CutPlan also
            // receives as the canvas to disable in ninja mode.
            var tv = Node("TV", null, typeof(TVUI), typeof(Timers), typeof(CutPlan));
            var canvas = UI<Canvas>("Canvas", tv.transform);
            tv.GetComponent<TVUI>().Set("m_Canvas", canvas);
            tv.GetComponent<TVUI>().Set("m_GoToPCText", Label("GoToPC", canvas.transform));
            tv.GetComponent<TVUI>().Set("m_Previous", Label("Previous", canvas.transform));
            tv.GetComponent<Timers>().Set("m_Timer", Label("Timer", canvas.transform));
            tv.GetComponent<Timers>().Set("m_PreviousTimer", Label("PreviousTimer", canvas.transform));
            var plan = tv.GetComponent<CutPlan>();
            plan.Set("m_NextCutTitle", Label("NextCutTitle", canvas.transform));
            plan.Set("m_NextCut", Label("NextCut", canvas.transform));
            plan.Set("m_DisableCanvasOnNinjaMode", canvas);
            plan.Set("m_BlankColor", Color.white);
            plan.Set("m_CutConsignColor", Color.green);
            plan.Set("m_CuttedColor", Color.gray);
            // AnimalCutPlan and Part are private to CutPlan, so both types are found by name and
            // their lists are built by reflection.
            Type planType = typeof(CutPlan).GetNestedType("AnimalCutPlan", System.Reflection.BindingFlags.NonPublic);
            Type partType = typeof(CutPlan).GetNestedType("Part", System.Reflection.BindingFlags.NonPublic);
            var plans = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(planType));
            // Each distinct animal gets one plan with an entry for all nine specs (two wings, two
            // thighs, two fillets, two strips and the neck fat), whether or not that animal has
            // the part. Images are named part_side, so the neck fat gives "NeckFat_None" and
            // "NeckFat_None_Contour".
            foreach (Animal animal in Enum.GetValues(typeof(Animal)).Cast<Animal>().Distinct())
            {
                Transform root = UI("Plan" + animal, canvas.transform).transform;
                var partList = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(partType));
                foreach (PartSpec spec in s_Wings.Concat(s_Thighs).Concat(s_Fillets).Concat(s_Strips).Append(s_NeckFat))
                    partList.Add(New(partType, ("m_PartType", spec.Part), ("m_Side", spec.Side),
                        ("m_ImageFilled", Image(spec.Part + "_" + spec.Side, root)), ("m_ImageContour", Image(spec.Part + "_" + spec.Side + "_Contour", root))));
                plans.Add(New(planType, ("m_Animal", animal), ("m_Root", root.gameObject), ("m_Contour", Image("Contour", root)), ("m_Parts", partList)));
            }
            plan.Set("m_AnimalCutPlans", plans);
        }

        // The two hands under the hand manager: each with its controller's actions, bound to that hand's XR controller, and its glove, ninja and knife models.
        static void Hands()
        {
            var handManager = Node("HandManager", null, typeof(HandManager)).GetComponent<HandManager>();
            // The user's laterality is set to Right.
            handManager.Set("m_UserLaterality", UserLaterality.Right);
            // The left and right hands are built the same way and named "LeftHand" and
            // "RightHand".
            foreach (Laterality side in new[] { Laterality.Left, Laterality.Right })
            {
                GameObject go = Node(side + "Hand", handManager.transform, typeof(Rigidbody), typeof(SphereCollider));
                // The Rigidbody is kinematic, so physics does not move the hand, and its trigger
                // sphere detects overlaps without colliding.
                go.GetComponent<Rigidbody>().isKinematic = true;
                go.GetComponent<SphereCollider>().isTrigger = true;
                var renderer = go.AddComponent<HandRenderer>();
                // There is one HandModel per HandRenderer.Hands value, each a child object named
                // after that value.
                renderer.m_handModelsList = Enum.GetValues(typeof(HandRenderer.Hands)).Cast<HandRenderer.Hands>()
                    .Select(model => (HandModel<HandRenderer.Hands>)New(typeof(HandModel<HandRenderer.Hands>), ("m_gloveType", model),
                        ("m_handObject", Node(model.ToString(), go.transform, typeof(SkinnedMeshRenderer))))).ToList();
                // The blade goes under the model named "Ninja", so it must be made after the
                // models. Transform.Find returns null if no model has that name.
                var blade = Node("Blade", go.transform.Find("Ninja"), typeof(BoxCollider), typeof(NinjaBlade)).GetComponent<NinjaBlade>();
                blade.Set("m_CutMaterial", new Material(Shader.Find("Standard")) { name = "BladeCut" });
                blade.Set("m_CutFX", new List<AudioClip> { Clip("Slice1", 0.3f), Clip("Slice2", 0.3f) });
                var hand = go.AddComponent<Hand>();
                hand.Set("m_Laterality", side);
                hand.Set("m_HandRenderer", renderer);
                var controller = go.AddComponent<HandController>();
                // Bindings use the controller's hand usage, so the left grab becomes
                // "<XRController>{LeftHand}/gripPressed". The haptic action's "*" matches any
                // control on that controller.
                string device = "<XRController>{" + side + "Hand}/";
                controller.Set("m_GrabAction", new InputActionProperty(Action(side + "Grab", device + "gripPressed")));
                controller.Set("m_InteractAction", new InputActionProperty(Action(side + "Use", device + "triggerPressed")));
                controller.Set("m_HapticDeviceAction", new InputActionProperty(Action(side + "Haptic", device + "*")));
                go.AddComponent<Animator>();
                var animator = go.AddComponent<HandAnimator>();
                // Each finger fills a HandAnimator field named after the lowercase finger, for
                // example "thumbAction", bound to ".../thumb" on that hand's controller.
                foreach (FingerType finger in new[] { FingerType.Thumb, FingerType.Index, FingerType.Middle, FingerType.Ring, FingerType.Pinky })
                    animator.Set(finger.ToString().ToLower() + "Action", new InputActionProperty(Action(side + finger.ToString(), device + finger.ToString().ToLower())));
                // The hand is stored in m_LeftHand or m_RightHand according to its side.
                handManager.Set(side == Laterality.Left ? "m_LeftHand" : "m_RightHand", hand);
            }
        }
    }
}
