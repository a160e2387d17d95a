/*
 * Builds the VulcanUI scene in code: the shared services, the simulator configuration, and a
 * canvas whose Layout panel holds one panel per step of the menu. Each manager is wired to the
 * panel it opens next, most of them to the shared details panel and some to the shared modal. Each
 * helper builds one subtree of objects and returns the component that Build then wires into the
 * others. Build creates every target before the field that points to it is set, and only then
 * hides the step panels, so when it returns the left panel is the only panel still active.
 */
using System.Collections.Generic;
using Quarevo.Localization;
using Quarevo.SDK;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    // The "VulcanUI" scene: the Vulcan UI manager with its panels, their managers and prefabs, the config, localization and events.
    public static class VulcanUIScene
    {
        /// <summary>
        /// Scenes registers Build under this constant, while the Bootstrap scene lists the literal
        /// "VulcanUI", so the two must stay equal; the canvas built below takes the same name.
        /// </summary>
        public const string Name = "VulcanUI";

        /// <summary>
        /// Exercise tags, each starting with one of the three module tags used in Configuration and
        /// by the domains panel; Configuration gives each an entry with a sprite from Blank.
        /// </summary>
        static readonly string[] s_Exercises =
        {
            "CUTVR.CHICKEN.FULLCUT", "CUTVR.DUCK.FULLCUT", "CUTVR.DUCK.FULLCUT2", "CUTVR.DUCK.THIGH", "CUTVR.DUCK.FILLET",
            "CUTVR.DUCK.WING_STRIP", "CUTVR.MINIGAME.NINJA"
        };

        /// <summary>
        /// Sensor tags, turned by Configuration into one sensor entry each.
        /// </summary>
        static readonly string[] s_Sensors =
        {
            "CUTVR._SENSORS_.AVERAGE_TIME", "CUTVR._SENSORS_.CUT_PROCESS", "CUTVR._SENSORS_.KNIFE_UPKEEP", "CUTVR._SENSORS_.QUALITY_CONTROL"
        };

        /// <summary>
        /// Order matters: each object is built before the field that holds it is set. The users
        /// manager comes before classes gets it, levels before exercises, exercises before modules,
        /// modules before domains, and Results before its retry and continue buttons are handed
        /// out; hiding the panels comes last.
        /// </summary>
        public static void Build()
        {
            // The UI buttons and the exercise buttons' EventTrigger take their pointer events
            // through this EventSystem.
            Node("EventSystem", null, typeof(EventSystem));
            Node("VulcanConfigManager", null, typeof(VulcanConfigManager)).GetComponent<VulcanConfigManager>().m_configFilePath = "VulcanConfig.ini";
            // Kept for the English and French buttons that LeftPanel binds to it.
            var switcher = Node("LanguageSwitcher", null, typeof(LanguageSwitcher)).GetComponent<LanguageSwitcher>();
            Node("Localization", null, typeof(Localization));
            Node("QuarevoSDKEventsManager", null, typeof(QuarevoSDKEventsManager));
            // Built first so it can be stored on the UI manager just below.
            VulcanSimulatorConfiguration config = Configuration();

            var ui = Node("VulcanUIManager", null, typeof(VulcanUIManager)).GetComponent<VulcanUIManager>();
            ui.Set("m_VulcanSimulatorConfiguration", config);
            // SkinnedButtons takes this color as the default gauge color, so it must be set before
            // that call.
            ui.m_VulcanUIColor = new Color(0f, 0.65f, 0.68f, 1f);
            // The canvas takes the scene's name; Layout holds the step panels, while the modal,
            // PIN modal, in-exercise panel and left panel sit on the canvas beside it.
            Transform canvas = UI(Name, null, typeof(Canvas)).transform;
            ui.m_LayoutPanel = UI("Layout", canvas);
            Transform layout = ui.m_LayoutPanel.transform;

            // The shared details panel, given to eight managers built below. In this file every
            // label whose LocalizationText is read back gets a non-null key, here a single space
            // for Title and Description.
            var details = UI<VulcanUIRightPanelDetails>("DetailsPanel", layout);
            details.m_Title = Label("Title", details.transform, " ").GetComponent<LocalizationText>();
            details.m_Description = Label("Description", details.transform, " ").GetComponent<LocalizationText>();
            // No listener is added here; the button only reaches the details manager.
            details.m_ValidateButton = Button("ValidateButton", details.transform, "VALIDATE");

            // Shared by the UI manager, the levels manager and the imposed learning path.
            ui.m_Modal = Modal("Modal", canvas);
            SkinnedButtons(ui.m_VulcanUIColor);
            ui.m_LicensePanel = Panel("LicensePanel", layout, "LICENSE_INVALID");
            ui.m_LoadingPanel = Panel("LoadingPanel", layout, "LOADING");
            ui.m_OfflinePanel = Panel("OfflinePanel", layout, "OFFLINE_MODE");
            ui.m_ParametersPanel = Panel("ParametersPanel", layout, "PARAMETERS");
            // Starts at full volume; the listener ignores the new value v and hands SetVolume the
            // slider itself.
            var volume = UI<Slider>("Volume", ui.m_ParametersPanel.transform);
            volume.value = 1f;
            volume.onValueChanged.AddListener(v => ui.SetVolume(volume));

            // Built before the users list so that list can be given it.
            var pin = PinModal(ui, canvas);
            var users = List<VulcanUIUsersManager>("UsersPanel", layout, "USERS");
            // No picture, so each user button's Text gets a null key.
            users.m_UserPrefab = Prefab("UserButton", go => ListButton(go));
            users.m_PinCode = pin;
            ui.m_UsersPanel = users.gameObject;

            var classes = List<VulcanUIClassesManager>("ClassesPanel", layout, "CLASSES");
            classes.m_ClassPrefab = Prefab("ClassButton", go => ListButton(go));
            // Classes points to the users manager, not the other way round.
            classes.m_UsersManager = users;
            classes.m_DetailsPanel = details;
            ui.m_ClassesPanel = classes.gameObject;

            // Built by hand rather than by List, so it has no page buttons, count or ScrollRect
            // and keeps the manager's own page size.
            var levels = UI<VulcanUILevelsManager>("LevelsPanel", layout);
            Label("Title", levels.transform, "LEVELS");
            levels.m_List = UI("List", levels.transform);
            levels.m_LevelPrefab = Prefab("LevelButton", go => ListButton(go, "LevelPicture"));
            levels.m_DetailsPanel = details;
            levels.m_Modal = ui.m_Modal;
            // Inactive hands back the object it deactivates, so it can be stored directly.
            ui.m_LevelsPanel = Inactive(levels.gameObject);

            var exercises = List<VulcanUIExercisesManager>("ExercisesPanel", layout, "EXERCISES");
            exercises.m_ExercisePrefab = Prefab("ExerciseButton", ExerciseButton);
            exercises.m_LevelsManager = levels;
            exercises.m_DetailsPanel = details;
            // Child of the exercises panel, hidden until shown; its OK button only hides it again.
            GameObject noRight = Inactive(Panel("NoRightModal", exercises.transform, "NO_RIGHT_EXERCISE"));
            Button("CloseButton", noRight.transform, "OK", () => noRight.SetActive(false));
            // Levels and exercises point to each other, through levels.m_ExercisesPanel and
            // exercises.m_LevelsManager.
            levels.m_ExercisesPanel = exercises;
            ui.m_ExercisesPanel = exercises.gameObject;

            var modules = List<VulcanUIModulesManager>("ModulesPanel", layout, "MODULES");
            modules.m_ModulePrefab = Prefab("ModuleButton", go => ListButton(go, "ModulePicture"));
            modules.m_DetailsPanel = details;
            modules.m_ExercisesPanel = exercises;
            ui.m_ModulesPanel = modules.gameObject;

            // The domains manager lives on an object named MachinesPanel, shows the MODULES key
            // and is stored as the machines panel.
            var domains = List<VulcanUIDomainsManager>("MachinesPanel", layout, "MODULES");
            domains.m_DomainPrefab = Prefab("DomainButton", go => ListButton(go, "MachinePicture"));
            domains.m_DetailsPanel = details;
            domains.m_ModulesPanel = modules;
            // The same three tags as the configuration's modules, so each allowed domain has a
            // module entry and sprite.
            domains.m_AllowedDomains = new List<string> { "CUTVR.CHICKEN", "CUTVR.DUCK", "CUTVR.MINIGAME" };
            // Overrides the six per page that List set: one domain per page, so the three domains
            // make three pages.
            domains.m_MaxElementsPerPage = 1;
            ui.Set("m_useDomains", true);
            ui.m_MachinesPanel = domains.gameObject;

            // Results hands its retry and continue buttons back through out parameters; the
            // results manager keeps only the retry button itself.
            ui.m_ResultsPanel = Results(layout, details, out Button retry, out Button next);
            // Both managers take the buttons under the same field names, so one loop sets them.
            foreach (MonoBehaviour manager in new MonoBehaviour[] { exercises, levels })
            {
                manager.Set("m_RetryButton", retry);
                manager.Set("m_ContinueButton", next);
            }

            // Like the levels panel, built by hand and left inactive; it shares the modal, the
            // details panel and the retry and continue buttons.
            var imposed = UI<VulcanUIImposedLP>("ImposedLearningPathPanel", layout);
            imposed.m_Title = Label("Title", imposed.transform);
            imposed.m_Progress = Image("Progress", imposed.transform);
            imposed.m_ProgressText = Label("ProgressText", imposed.transform);
            imposed.m_Trophy = Image("Trophy", imposed.transform, false).gameObject;
            imposed.m_InstructionText = Label("InstructionText", imposed.transform);
            imposed.m_DetailsPanel = details;
            imposed.m_DomainsManager = domains;
            imposed.m_Modal = ui.m_Modal;
            imposed.m_RetryButton = retry;
            imposed.m_ContinueButton = next;
            ui.m_ImposedLearningPathPanel = Inactive(imposed.gameObject);

            // Beside Layout: an exercise hides Layout and shows this panel, whose button abandons the exercise.
            var inExercise = UI<VulcanUIInExercisePanelManager>("InExercisePanel", canvas);
            Label("Title", inExercise.transform, "IN_EXERCISE");
            // The connector is looked up when the button is clicked, not while the scene is built.
            Button("QuitButton", inExercise.transform, "QUIT", () => Object.FindObjectOfType<VulcanConnector>().QuitMission());
            inExercise.Set("m_AppLogoPage", UI("AppLogoPage", inExercise.transform));
            // Find depends on the child names given just above; renaming AppLogoPage or
            // BriefingPage without updating it makes Find return null.
            inExercise.Set("m_AppLogoImage", Image("AppLogo", inExercise.transform.Find("AppLogoPage")));
            inExercise.Set("m_BriefingPage", Inactive(UI("BriefingPage", inExercise.transform)));
            inExercise.Set("m_BriefingTMP", UI<TMPro.TextMeshProUGUI>("Briefing", inExercise.transform.Find("BriefingPage")));
            ui.m_InExercisePanelManager = inExercise;
            ui.m_InExercisePanel = Inactive(inExercise.gameObject);

            // Built after the step panels; its anchor and parameters callbacks read ui's panel
            // fields only when clicked.
            ui.m_LeftPanel = LeftPanel(ui, canvas, switcher, details.gameObject);
            // Hides the step panels and the details panel only after all wiring. Panels built
            // inactive, such as levels, the imposed learning path, the in-exercise panel and the
            // modals, are left as they are.
            foreach (GameObject panel in new[] { ui.m_LicensePanel, ui.m_LoadingPanel, ui.m_OfflinePanel, ui.m_ParametersPanel, ui.m_ClassesPanel,
                         ui.m_UsersPanel, ui.m_ExercisesPanel, ui.m_ModulesPanel, ui.m_MachinesPanel, ui.m_ResultsPanel, details.gameObject })
                panel.SetActive(false);
        }

        /// <summary>
        /// The configuration is a scene object; each module, exercise and sensor tag gets an entry
        /// with its own sprite from Blank, and the lists are stored only once filled.
        /// </summary>
        static VulcanSimulatorConfiguration Configuration()
        {
            var config = Node("VulcanSimulatorConfiguration", null, typeof(VulcanSimulatorConfiguration)).GetComponent<VulcanSimulatorConfiguration>();
            config.Set("m_ProductTag", Vulcan.VulcanManager.PRODUCT_TAG);
            config.Set("m_ProductLogoSprite", Blank("CutVRLogo"));
            var modules = new List<VulcanSimulatorConfiguration.AvailableModulesInfos>();
            foreach (string tag in new[] { "CUTVR.CHICKEN", "CUTVR.DUCK", "CUTVR.MINIGAME" })
                modules.Add(new VulcanSimulatorConfiguration.AvailableModulesInfos { ModuleTag = tag, ModuleSprite = Blank(tag) });
            var exercises = new List<VulcanSimulatorConfiguration.AvailableExercisesInfos>();
            foreach (string tag in s_Exercises)
                exercises.Add(new VulcanSimulatorConfiguration.AvailableExercisesInfos { ExerciseTag = tag, ExerciseSprite = Blank(tag) });
            var sensors = new List<VulcanSimulatorConfiguration.AvailableSensorsInfos>();
            foreach (string tag in s_Sensors)
                sensors.Add(new VulcanSimulatorConfiguration.AvailableSensorsInfos { SensorTag = tag, SensorSprite = Blank(tag) });
            config.Set("m_availableModulesInfos", modules);
            config.Set("m_availableExercisesInfos", exercises);
            config.Set("m_availableSensorsInfos", sensors);
            config.Set("m_BeginnerDifficultySprite", Blank("Beginner"));
            config.Set("m_AdvancedDifficultySprite", Blank("Advanced"));
            config.Set("m_ExpertDifficultySprite", Blank("Expert"));
            return config;
        }

        /// <summary>
        /// A titled panel: the object with a Text label showing the key, returned active.
        /// </summary>
        static GameObject Panel(string name, Transform parent, string key)
        {
            GameObject panel = UI(name, parent);
            Label("Text", panel.transform, key);
            return panel;
        }

        // A paged list: title, list, previous and next page buttons, page count.
        static T List<T>(string name, Transform parent, string key) where T : VulcanUIListManager
        {
            // Starts inactive; Build also hides it again at the end.
            GameObject panel = Inactive(Panel(name, parent, key));
            var manager = panel.AddComponent<T>();
            // Default page size; the domains panel lowers it to one.
            manager.m_MaxElementsPerPage = 6;
            manager.m_List = UI("List", panel.transform, typeof(ScrollRect));
            // Page buttons get a null key and call the manager's PrevPage and NextPage.
            manager.m_PrevPageButton = Button("PrevPageButton", panel.transform, null, manager.PrevPage).gameObject;
            manager.m_NextPageButton = Button("NextPageButton", panel.transform, null, manager.NextPage).gameObject;
            manager.m_Count = Label("Count", panel.transform);
            return manager;
        }

        // A list item: a button with its "Text" (translated when it shows a key), a picture and the "Background" shown when it is selected.
        static void ListButton(GameObject go, string picture = null)
        {
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<VulcanUIListEventsDelegate>();
            // A null key without a picture and an empty key with one, so only the labels of
            // picture buttons carry a key.
            Label("Text", go.transform, picture == null ? null : "");
            if (picture != null)
                Image(picture, go.transform);
            Image("Background", go.transform, false);
        }

        /// <summary>
        /// The exercise tile: Background starts disabled, and m_Key is the Text's LocalizationText,
        /// read back because Text has a non-null key.
        /// </summary>
        static void ExerciseButton(GameObject go)
        {
            go.AddComponent<Button>();
            go.AddComponent<EventTrigger>();
            var exercise = go.AddComponent<VulcanUIExercise>();
            exercise.m_Background = Image("Background", go.transform);
            exercise.m_Background.enabled = false;
            exercise.m_Border = Image("Border", go.transform);
            exercise.m_Picture = Image("Picture", go.transform);
            exercise.m_Text = Label("Text", go.transform, "");
            exercise.m_Key = exercise.m_Text.GetComponent<LocalizationText>();
        }

        /// <summary>
        /// The shared modal: text, a Buttons container and a prefab for the buttons it adds there;
        /// returned inactive.
        /// </summary>
        static VulcanUIModal Modal(string name, Transform parent)
        {
            var modal = UI<VulcanUIModal>(name, parent);
            modal.m_Text = Label("Text", modal.transform);
            modal.m_ButtonsDiv = UI("Buttons", modal.transform);
            modal.m_ButtonPrefab = Prefab("ModalButton", go =>
            {
                go.AddComponent<Image>();
                go.AddComponent<Button>();
                Label("Text", go.transform);
            });
            Inactive(modal.gameObject);
            return modal;
        }

        // The skinned buttons the UI loads, with their skin: held down, a button fills its gauge, and a long enough press calls onLongClick.
        static void SkinnedButtons(Color pGaugeColor)
        {
            // One skin object, both registered under VulcanUIData in the engine's resources and
            // assigned to each prefab's button.
            var skin = new VulcanUIData
            {
                name = "VulcanUIData", buttonSprite = Blank("VulcanUIButton"), buttonCircleSprite = Blank("VulcanUICircularButton"),
                defaultColor = Color.white, defaultGaugeColor = pGaugeColor
            };
            Engine.Resources["VulcanUIData"] = skin;
            // One prefab per shape; the foreach variable circle is captured fresh per pass, so
            // each builder keeps its own value.
            foreach (bool circle in new[] { false, true })
                Prefab(circle ? "VulcanUICircularButton" : "VulcanUIButton", go =>
                {
                    go.AddComponent<Image>();
                    go.AddComponent<Button>();
                    var button = go.AddComponent<VulcanUIButton>();
                    button.skinData = skin;
                    button.circleButton = circle;
                    // A press must be held one second to count as long.
                    button.requiredHoldTime = 1f;
                    // Created here so onLongClick is never null on these prefabs.
                    button.onLongClick = new UnityEngine.Events.UnityEvent();
                    button.Set("gaugeImage", Image("Gauge", go.transform));
                    Label("Text", go.transform);
                });
        }

        // The PIN pad: digits, backspace, reset, close, and the four filled dots that show the digits typed.
        static VulcanUIPinCode PinModal(VulcanUIManager ui, Transform canvas)
        {
            GameObject modal = UI("PincodeModal", canvas);
            var pin = modal.AddComponent<VulcanUIPinCode>();
            Label("Title", modal.transform, "PIN_CODE");
            Transform pinPanel = UI("PinPanel", modal.transform).transform;
            pin.m_PinDisplay = UI("PinDisplay", pinPanel);
            // Four slots, Pin0 to Pin3, each holding a Fill image.
            for (int i = 0; i < 4; i++)
                Image("Fill", UI("Pin" + i, pin.m_PinDisplay.transform).transform, false);
            pin.m_PinAnim = UI<Animation>("PinAnimation", pinPanel);
            // A Shake clip half a second long, added under its own name.
            pin.m_PinAnim.AddClip(new AnimationClip { name = "Shake", length = 0.5f }, "Shake");
            pin.m_Buttons = new List<GameObject>();
            // Digits are added in order, so m_Buttons[i] is the button for digit i; for example,
            // m_Buttons[7] shows 7.
            for (int digit = 0; digit < 10; digit++)
            {
                Button button = Button("Digit" + digit, pinPanel, null);
                // The label text is set straight to the digit, not through a key.
                button.GetComponentInChildren<Text>().text = digit.ToString();
                button.gameObject.AddComponent<BoxCollider>();
                pin.m_Buttons.Add(button.gameObject);
            }
            // Backspace and reset are kept apart from the digit buttons and call the PIN code's
            // own handlers.
            pin.m_NotDigitsButton = new List<GameObject>
            {
                Button("BackspaceButton", pinPanel, null, pin.onBackspaceClick).gameObject,
                Button("ResetButton", pinPanel, null, pin.onResetClick).gameObject
            };
            // Cancel hides the modal through ShowPincodeModal(false); the UI manager gets both the
            // modal and this button.
            GameObject close = Button("CloseButton", modal.transform, "CANCEL", () => ui.ShowPincodeModal(false)).gameObject;
            ui.Set("m_pincodeModal", modal);
            ui.Set("m_pincodeCloseButton", close);
            Inactive(modal);
            return pin;
        }

        static GameObject Results(Transform layout, VulcanUIRightPanelDetails details, out Button retry, out Button next)
        {
            var results = UI<VulcanUIResultsManager>("ResultsPanel", layout);
            Transform panel = results.transform;
            Label("Title", panel, "RESULTS");
            results.m_ResultScore = Label("ResultScore", panel, "SUCCESS");
            results.m_ResultKey = results.m_ResultScore.GetComponent<LocalizationText>();
            var left = UI<VulcanUIResultLeftSide>("LeftSide", panel);
            left.m_Body = UI<RectTransform>("Body", left.transform);
            // Exactly three stars, Star1 to Star3, under Body.
            left.m_Stars = new[] { Image("Star1", left.m_Body), Image("Star2", left.m_Body), Image("Star3", left.m_Body) };
            left.m_Score = Label("Score", left.m_Body);
            left.m_Duration = Label("Duration", left.m_Body);
            results.m_LeftSide = left;
            // Sensors is the container for the SensorRow rows.
            results.m_Body = UI("Sensors", panel);
            results.m_SensorPrefab = Prefab("SensorRow", go =>
            {
                var sensor = go.AddComponent<VulcanUIResultSensor>();
                sensor.m_SensorName = Label("Name", go.transform, "");
                sensor.m_SensorTag = sensor.m_SensorName.GetComponent<LocalizationText>();
                sensor.m_Score = Label("Score", go.transform);
                sensor.m_Icon = Image("Icon", go.transform);
                sensor.m_Progress = Image("Progress", go.transform);
            });
            results.m_Logs = Label("Logs", panel);
            results.m_FatalErrorScreenshot = Image("FatalErrorScreenshot", panel, false);
            results.m_ResultsRightPanel = UI("ResultsRightPanel", panel);
            retry = Button("RetryButton", results.m_ResultsRightPanel.transform, "RETRY");
            next = Button("ContinueButton", results.m_ResultsRightPanel.transform, "CONTINUE");
            // Only retry is stored on the results manager; continue reaches the managers through
            // next.
            results.m_RetryButton = retry.gameObject;
            results.m_DetailsPanel = details.gameObject;
            return results.gameObject;
        }

        // The breadcrumb of anchors, the connection, logout, quit and language buttons.
        static GameObject LeftPanel(VulcanUIManager ui, Transform canvas, LanguageSwitcher switcher, GameObject details)
        {
            var left = UI<VulcanUILeftPanelManager>("LeftPanel", canvas);
            left.m_UIManager = ui;
            left.m_DetailsPanel = details;
            // Anchors sit on rows 0 to 4; only Machine, Module and Exercise take a click that goes
            // back to their panel.
            left.m_Authentication = Anchor("Authentication", left.transform, "AUTHENTICATION", 0);
            left.m_Machine = Anchor("Machine", left.transform, "MODULES", 1, () => left.GoToPrevPanel(ui.m_MachinesPanel));
            left.m_Module = Anchor("Module", left.transform, "MODULE", 2, () => left.GoToPrevPanel(ui.m_ModulesPanel));
            left.m_Exercise = Anchor("Exercise", left.transform, "EXERCISE", 3, () => left.GoToPrevPanel(ui.m_ExercisesPanel));
            left.m_Level = Anchor("Level", left.transform, "LEVEL", 4);
            // Only the logout button is kept on the left manager; the quit and parameters buttons
            // are not stored.
            left.m_BottomLogoutButton = Button("LogoutButton", left.transform, "LOGOUT", ui.ShowLogoutConfirmModal);
            Button("QuitButton", left.transform, "QUIT", ui.ShowQuitConfirmModal);
            Button("ParametersButton", left.transform, "PARAMETERS", () => ui.showPanel(ui.m_ParametersPanel));
            ui.Set("m_connectButton", Button("ConnectButton", left.transform, "CONNECT", ui.ConnectToVulcan).gameObject);
            // Connect starts shown and the offline button hidden; the UI manager keeps both.
            ui.Set("m_disconnectButton", Inactive(Button("OfflineButton", left.transform, "WORK_OFFLINE", ui.InitOfflineMode).gameObject));
            // Language buttons have no key; their labels are set to EN and FR directly.
            Button("EnglishButton", left.transform, null, switcher.SwitchToEnglish).GetComponentInChildren<Text>().text = "EN";
            Button("FrenchButton", left.transform, null, switcher.SwitchToFrench).GetComponentInChildren<Text>().text = "FR";
            ui.m_LeftPanelManager = left;
            return left.gameObject;
        }

        // A breadcrumb anchor; clicked, it goes back to its panel.
        static VulcanUIAnchor Anchor(string name, Transform parent, string key, int row, UnityEngine.Events.UnityAction onClick = null)
        {
            var anchor = UI<VulcanUIAnchor>(name, parent);
            // Only anchors given a callback get a Button, so Authentication and Level are not
            // clickable.
            if (onClick != null)
                anchor.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
            // Rows step 135 units down: row 3, Exercise, sits at y = -405.
            anchor.transform.localPosition = new Vector3(0f, -row * 135f, 0f);
            // Text and UpperText show the same key, each with its own LocalizationText.
            anchor.m_Text = Label("Text", anchor.transform, key);
            anchor.m_TextKey = anchor.m_Text.GetComponent<LocalizationText>();
            anchor.m_UpperText = Label("UpperText", anchor.transform, key);
            anchor.m_UpperTextKey = anchor.m_UpperText.GetComponent<LocalizationText>();
            anchor.m_Icon = Image("Icon", anchor.transform);
            anchor.m_Border = Image("Border", anchor.transform);
            anchor.m_Line = UI("Line", anchor.transform, typeof(Image));
            return anchor;
        }
    }
}
