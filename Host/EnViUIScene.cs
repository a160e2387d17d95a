/*
 * Builds the EnViUI scene in code, creating each object and wiring the serialized fields and
 * button listeners. Build first lays out the root managers, the SeldeTro hub description with its
 * canvas, and the distribution licence screens. It then adds the EnVi connector and its screen
 * manager, with login, main and in-game screens. References are assigned through Set, which takes
 * a field name such as m_Main and a value. Mission, Results, Licence and Background are helpers
 * that Build calls for repeated parts.
 */
using System.Collections.Generic;
using nsDistributionLicenceManager;
using Quarevo.Localization;
using Quarevo.SDK;
using SeldeTro;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    // The "EnViUI" scene: the SeldeTro platform description and its hub canvas, the distribution licence with its serial UI,
    // the EnVi screens (login, mode, animal, count and Ninja level, in game), the EnVi connector and the results.
    public static class EnViUIScene
    {
        /// <summary>
        /// Also used as the name of the EnVi canvas.
        /// </summary>
        public const string Name = "EnViUI";

        /// <summary>The hub's TCP port, and whether the launcher hub authorizes the program (else the distribution licence does).</summary>
        public static int HubPort = 8080;
        /// <summary>
        /// Read only when Build runs; false makes SeldeTroDesc treat the program as launched
        /// outside the hub server.
        /// </summary>
        public static bool UseHub;

        public static void Build()
        {
            // Root objects with no parent, each carrying only its one component.
            Node("EventSystem", null, typeof(EventSystem));
            Node("LanguageSwitcher", null, typeof(LanguageSwitcher));
            Node("Localization", null, typeof(Localization));
            Node("QuarevoSDKEventsManager", null, typeof(QuarevoSDKEventsManager));

            var desc = Node("SeldeTroDesc", null, typeof(SeldeTroDesc)).GetComponent<SeldeTroDesc>();
            // The same application id is given to the distribution licence in Licence.
            desc.appID = "cutvr";
            desc.port = HubPort;
            desc.launchedAppOutOfHubServer = !UseHub;
            Transform hubCanvas = UI("Canvas", desc.transform, typeof(Canvas)).transform;
            hubCanvas.GetComponent<Canvas>().sortingOrder = 1; // over the EnVi screens while the hub is asked
            // A text on a full-screen background image inside the hub canvas.
            Label("Text", Background("Image", hubCanvas).transform);

            Licence();

            var connector = Node("EnViConnector", null, typeof(EnViConnector)).GetComponent<EnViConnector>();
            Transform canvas = UI(Name, null, typeof(Canvas)).transform;
            var screens = UI<EnViScreenManager>("Screens", canvas);
            GameObject main = UI("Main", screens.transform);
            // InGame is created inactive and Main is made inactive as it is passed to Set, so of
            // the five screens only Login is active at start.
            GameObject inGame = Inactive(UI("InGame", screens.transform));
            GameObject login = UI("Login", screens.transform);
            screens.Set("m_Main", Inactive(main));
            screens.Set("m_InGame", inGame);
            screens.Set("m_Login", login);
            screens.Set("m_UserList", Inactive(UI("UserList", screens.transform)));
            screens.Set("m_Credits", Inactive(UI("Credits", screens.transform)));
            connector.Set("m_ScreenManager", screens);

            // EVLogin gets two input fields, two buttons with neither a key nor a listener, and
            // the connector.
            var evLogin = login.AddComponent<EVLogin>();
            evLogin.Set("m_Login", UI<InputField>("Login", login.transform));
            evLogin.Set("m_Password", UI<InputField>("Password", login.transform));
            // A null key leaves the button text empty and adds no LocalizationText.
            evLogin.Set("m_ConnectionButton", Button("ConnectionButton", login.transform, null));
            evLogin.Set("m_GuestButton", Button("GuestButton", login.transform, null));
            evLogin.Set("m_EnviConnector", connector);

            Transform mainPanel = main.transform;
            // Each label goes into the connector field named m_ plus its name, so MissionName
            // fills m_MissionName.
            foreach (string text in new[] { "MissionName", "MissionDescription", "MeatName", "LateralityText" })
                connector.Set("m_" + text, Label(text, mainPanel));
            connector.Set("m_MissionPreview", Image("MissionPreview", mainPanel));
            connector.Set("m_HandPreview", Image("HandPreview", mainPanel));
            // The hand previews are blank sprites held by the connector, not objects in the scene.
            connector.Set("m_LeftHandPreview", Blank("LeftHand"));
            connector.Set("m_RightHandPreview", Blank("RightHand"));
            // These two are the only buttons in the scene given a localization key; the rest have
            // empty texts.
            Button("TrainingButton", mainPanel, "TRAINING", connector.SetTrainingMode);
            Button("EvaluationButton", mainPanel, "EVALUATION", connector.SetEvaluationMode);
            Button("NinjaButton", mainPanel, null, connector.SetNinjaMode);
            // Each pass of foreach has its own count, so Count3 calls SetRemaingMeats(3).
            foreach (int count in new[] { 1, 3, 5 })
                Button("Count" + count, mainPanel, null, () => connector.SetRemaingMeats(count));
            Transform scenario = UI("ScenarioMissions", mainPanel).transform;
            // Six scenario missions, with Chicken as the default of its list.
            connector.Set("m_ScenarioMissions", new List<Button>
            {
                Mission("Chicken", scenario, connector.SetChicken, true), Mission("DuckFull", scenario, connector.SetDuckFull),
                Mission("DuckFull2", scenario, connector.SetDuckFull2), Mission("DuckPart1", scenario, connector.SetDuckPart1),
                Mission("DuckPart2", scenario, connector.SetDuckPart2), Mission("DuckPart3", scenario, connector.SetDuckPart3)
            });
            Transform ninja = UI("NinjaMissions", mainPanel).transform;
            // The Ninja missions pass difficulties 0, 1 and 2 in list order, with Operator as the
            // default.
            connector.Set("m_NinjaMissions", new List<Button>
            {
                Mission("Operator", ninja, () => connector.SetNinjaDifficulty(0), true), Mission("Skirmisher", ninja, () => connector.SetNinjaDifficulty(1)),
                Mission("Chief", ninja, () => connector.SetNinjaDifficulty(2))
            });
            // The main screen opens on the scenario missions: the Ninja ones hidden, and the connector's menu state saying so.
            foreach (Transform mission in ninja)
                mission.gameObject.SetActive(false);
            connector.Set("m_ScenarioMenu", true);
            Button("HandButton", mainPanel, null, connector.SwitchHand);
            // The in-game screen is shown before the connector starts the exercise.
            Button("StartButton", mainPanel, null, () =>
            {
                screens.ShowInGame();
                connector.StartExercise();
            });
            // StatsButton gets no listener here; it is only handed to the connector.
            connector.Set("m_StatsButton", Button("StatsButton", mainPanel, null));
            Button("LogoutButton", mainPanel, null, connector.Logout);

            foreach (string text in new[] { "MissionTimer", "PreviousTimer", "Remaining" })
                connector.Set("m_" + text, Label(text, inGame.transform));
            // The connector quits the mission first, then the main screen comes back.
            Button("QuitButton", inGame.transform, null, () =>
            {
                connector.QuitMission();
                screens.ShowMain();
            });
            // The results panel is built under the in-game screen.
            connector.Set("m_ResultUI", Results(inGame.transform, connector));
        }

        // A mission button of a list: selected alone in its list, locked when it cannot be played.
        static Button Mission(string name, Transform list, UnityAction onClick, bool byDefault = false)
        {
            // The click listener goes on the button itself, and CustomButton receives byDefault as
            // m_Default.
            Button button = Button(name, list, null, onClick);
            button.gameObject.AddComponent<CanvasGroup>();
            // The Lock image starts inactive, so every mission button starts without it.
            Inactive(UI("Lock", button.transform, typeof(Image)));
            button.gameObject.AddComponent<CustomButton>().Set("m_Default", byDefault);
            return button;
        }

        static EVUIResults Results(Transform parent, EnViConnector connector)
        {
            // The results have their own Canvas, disabled, so the panel stays hidden until
            // m_ResultCanvasRoot is enabled.
            var results = UI<EVUIResults>("Results", parent);
            var canvas = results.gameObject.AddComponent<Canvas>();
            canvas.enabled = false;
            results.Set("m_ResultCanvasRoot", canvas);
            results.Set("m_EnviConnector", connector);
            // Five score blocks, each stored as m_ plus its name (GlobalScore fills
            // m_GlobalScore), and each with three star images, a title and a comment label.
            foreach (string block in new[] { "GlobalScore", "ProcessScore", "QualityScore", "KnifeScore", "TimeScore" })
            {
                var result = UI<UIResultBlock>(block, results.transform);
                result.Set("m_Stars", new List<Image> { Image("Star1", result.transform), Image("Star2", result.transform), Image("Star3", result.transform) });
                // Only the global block gets a Score label.
                if (block == "GlobalScore")
                    result.Set("m_Score", Label("Score", result.transform));
                result.Set("m_Title", Label("Title", result.transform));
                result.Set("m_Com", Label("Com", result.transform));
                results.Set("m_" + block, result);
            }
            return results;
        }

        // The distribution licence: its camera, the headset's message, and the screen's background, serial field, OK button and expired panel.
        static void Licence()
        {
            // applicationID matches the appID given to SeldeTroDesc in Build.
            var licence = Node("DistributionLicenceManager", null, typeof(DistributionLicenceManager)).GetComponent<DistributionLicenceManager>();
            licence.applicationID = "cutvr";
            Transform content = Node("Content", licence.transform).transform;
            Node("CameraLicence", content, typeof(Camera));
            // Nested, from the inside out: a text inside an image inside the CanvasVr canvas.
            Label("Text", UI("Image", UI("CanvasVr", content, typeof(Canvas)).transform, typeof(Image)).transform);
            Transform screen = UI("CanvasScreen", content, typeof(Canvas)).transform;
            Background("Background", screen);
            // Normal holds the serial field with its OK button and two texts, and Expired holds
            // the renew button and a text.
            Transform normal = UI("Normal", screen).transform;
            Transform field = UI("Field", normal).transform;
            UI("InputField", field, typeof(Image), typeof(InputField));
            Button("ButtonOk", field, null);
            Label("TextError", normal);
            Label("Text", normal);
            Transform expired = UI("Expired", screen).transform;
            Button("ButtonReNew", expired, null);
            Label("Text", expired);
        }

        // A full-screen background image on a canvas: it takes the pointer over what lies under the canvas.
        static Image Background(string name, Transform canvas)
        {
            // Anchors from (0,0) to (1,1) with a zero sizeDelta make the image fill its canvas
            // exactly, whatever the canvas size.
            var image = UI<Image>(name, canvas);
            image.rectTransform.anchorMin = Vector2.zero;
            image.rectTransform.anchorMax = new Vector2(1f, 1f);
            image.rectTransform.sizeDelta = Vector2.zero;
            return image;
        }
    }
}
