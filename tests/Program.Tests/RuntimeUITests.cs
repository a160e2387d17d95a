/*
 * Exercises the Falcon runtime's UI and animation components and its file, XOR, mesh and logging
 * helpers. Each test builds its objects under a canvas that the constructor creates in a freshly
 * loaded scene. The UI helper makes sized RectTransform objects carrying chosen components, and
 * Drag feeds a GenericEventsController the pointer calls of a drag. Tests advance time with
 * Player.Frames before reading positions, sizes, colours or mesh data, so several expected values
 * depend on how many frames have run. The copy test works in its own temporary folder, which a
 * finally block deletes.
 */
using System;
using System.IO;
using System.Linq;
using SeldeTro;
using StandIn;
using Torbebex.Falcon.RUNTIME;
using Torbebex.Falcon.RUNTIME.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Button = UnityEngine.EventSystems.PointerEventData.InputButton;

namespace Program.Tests
{
    // The Falcon runtime library's UI and scene components on a screen-wide canvas, and its tools.
    public class RuntimeUITests
    {
        /// <summary>
        /// Root for each test's UI objects; xUnit builds a new instance per test, so every test
        /// gets its own canvas.
        /// </summary>
        private readonly Transform mCanvas;

        /// <summary>
        /// Registers a scene named Empty whose setup does nothing and loads it before the canvas is
        /// made, so the canvas is created in that scene.
        /// </summary>
        public RuntimeUITests()
        {
            Engine.RegisterScene("Empty", () => { });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
            mCanvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        }

        /// <summary>
        /// SetParent with false keeps the new object's local values instead of recomputing them
        /// from world space. sizeDelta then gives width and height while the anchors stay at the
        /// default single point. Components are added in the given order, after the parent is set.
        /// </summary>
        private static GameObject UI(string name, Transform parent, float width, float height, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            foreach (Type t in components)
                go.AddComponent(t);
            return go;
        }

        // As the event system does for a drag: down and begin at the first point, a drag to each next one, end and up at the last.
        private static void Drag(GameObject go, Button button, params Vector2[] points)
        {
            var events = go.GetComponent<GenericEventsController>();
            // The event data carries only the button; each position reaches the component through
            // Input.mousePosition, set before the event it belongs to.
            var data = new PointerEventData { button = button };
            Input.mousePosition = points[0];
            events.OnPointerDown(data);
            events.OnBeginDrag(data);
            // Every point after the first produces one OnDrag, so two points give a single drag
            // step.
            foreach (Vector2 p in points.Skip(1))
            {
                Input.mousePosition = p;
                events.OnDrag(data);
            }
            events.OnEndDrag(data);
            events.OnPointerUp(data);
        }

        [Fact]
        public void UIResizable_MovesByADragOnItsFrame_AndResizesByADragOnAHandle()
        {
            GameObject frame = UI("Frame", mCanvas, 200, 100, typeof(Image), typeof(UIResizable));
            Player.Frames(1);

            // The test never creates the Cadre child or its HandUpRight handle that these lookups
            // find. A drag of 100 by 50 on Cadre moves the frame by the same amount, and
            // GetPositionHom divides it by 1920 and 1080.
            Drag(frame.transform.Find("Cadre").gameObject, Button.Left, new Vector2(960, 540), new Vector2(1060, 590));
            Assert.Equal(new Vector2(100, 50), UITools.GetPosition(frame));
            Assert.Equal(new Vector2(100 / 1920f, 50 / 1080f), frame.GetComponent<UIResizable>().GetPositionHom());
            // A drag of 20 by 10 on the up-right handle grows the size by twice that, from 200 by
            // 100 to 240 by 120, while the position stays at (100, 50).
            Drag(frame.transform.Find("Cadre/HandUpRight").gameObject, Button.Left, new Vector2(1160, 640), new Vector2(1180, 650));
            Assert.Equal(new Vector2(240, 120), UITools.GetSizeRect(frame));
            Assert.Equal(new Vector2(100, 50), UITools.GetPosition(frame));
        }

        [Fact]
        public void AnimationComponents_MoveWhatTheyMoveOverFrames()
        {
            var wobble = new GameObject("Wobble", typeof(Flotement3D));
            var spin = new GameObject("Spin", typeof(RotateZ));
            GameObject shake = UI("Shake", mCanvas, 10, 10, typeof(ShakeEffect));
            GameObject arrow = UI("Arrow", mCanvas, 10, 10, typeof(AnimFlecheAide));
            var uvs = new GameObject("Uvs", typeof(MeshRenderer), typeof(AnimatedTextureUVs));
            uvs.GetComponent<Renderer>().material = new Material(Shader.Find("Unlit/Texture"));
            var line = new GameObject("Line", typeof(testDrawLine));
            // The shake starts before any frame runs, so the offset read after two frames comes
            // from the running shake; two frames after the checks below, it is back at zero.
            shake.GetComponent<ShakeEffect>().Shake();

            Player.Frames(2);
            Assert.Equal(5f * Mathf.Sin(70f / 60f), UITools.GetPosition(shake).x, 3);
            // With the two frames above, 31 frames have run, the count that the spin's expected
            // angle scales with: 12 times 31/60.
            Player.Frames(29);
            Assert.Equal(Mathf.Cos(0.5f), wobble.transform.localPosition.x, 3);
            Assert.Equal(12f * 31f / 60f, spin.transform.eulerAngles.z, 2);
            Assert.Equal(10f, UITools.GetPosition(arrow).x, 2);
            // The expected offset steps through 24 equal columns, ten steps per second of
            // Time.time, and the modulo wraps it back to the first column.
            Assert.Equal((int)(Time.time * 10f) % 24 / 24f, uvs.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 5);
            // testDrawLine is expected to have registered a line under the key RayController in
            // the static DrawLine.mLines.
            Assert.True(DrawLine.mLines.ContainsKey("RayController"));
            Player.Frames(2);
            Assert.Equal(Vector2.zero, UITools.GetPosition(shake));
        }

        [Fact]
        public void LayoutAndPointerComponents_FollowWhatTheyFollow()
        {
            // ExpandLikeChild is expected to size the box to its child plus the add margin: 50 + 4
            // across by 30 up, so (54, 30).
            GameObject box = UI("Box", mCanvas, 10, 10, typeof(ExpandLikeChild));
            UI("Child", box.transform, 50, 30);
            box.GetComponent<ExpandLikeChild>().expandHorizontaly = box.GetComponent<ExpandLikeChild>().expandVerticaly = true;
            box.GetComponent<ExpandLikeChild>().addHorizontaly = 4;
            // The row's minimum width follows its own 80-wide child plus 10, giving 90. Its
            // preferred height copies the box's height of 30, because ExpandLikeSpecified targets
            // LayoutElement_Prefered and only vertically.
            GameObject row = UI("Row", mCanvas, 10, 10, typeof(LayoutElement), typeof(UpdateLayoutElementByChild), typeof(ExpandLikeSpecified));
            UI("Child", row.transform, 80, 20);
            row.GetComponent<UpdateLayoutElementByChild>().updateMinWidth = true;
            row.GetComponent<UpdateLayoutElementByChild>().addHorizontaly = 10;
            row.GetComponent<ExpandLikeSpecified>().model = (RectTransform)box.transform;
            row.GetComponent<ExpandLikeSpecified>().expandTarget = ExpandLikeSpecified.eExpandtarget.LayoutElement_Prefered;
            row.GetComponent<ExpandLikeSpecified>().expandVerticaly = true;
            // A, centred at the origin, and B, moved to (20, 5), together span -5 to 25 across and
            // -5 to 10 up, so the expected bound is (30, 15).
            GameObject bound = UI("Bound", mCanvas, 10, 10, typeof(ExpandLikeChildsBound));
            UI("A", bound.transform, 10, 10);
            UITools.SetPosition(UI("B", bound.transform, 10, 10), 20, 5);
            // The inactive child is left out of the bound, so Hidden keeps its own 10 by 10.
            GameObject hidden = UI("Hidden", mCanvas, 10, 10, typeof(ExpandLikeChildsBound));
            UI("C", hidden.transform, 10, 10).SetActive(false);
            // The 200 by 100 sprite keeps its 2:1 ratio inside the 400 by 100 container; height is
            // the limit, giving 200 by 100.
            GameObject fit = UI("Fit", mCanvas, 400, 100);
            GameObject picture = UI("Picture", fit.transform, 10, 10, typeof(Image), typeof(KeepRatioImage));
            picture.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero, 100f, 1, SpriteMeshType.FullRect, new Vector4(0, 0, 0, 0));
            picture.GetComponent<KeepRatioImage>().container = (RectTransform)fit.transform;
            GameObject space = UI("Space", mCanvas, 400, 400);
            // The item gets children named Image, Background and ZoneText, and Space as its life
            // space, whose 400-wide size the dropped position below is divided by.
            GameObject item = UI("Item", mCanvas, 50, 50, typeof(Image), typeof(FlyingItemUI), typeof(OnPointerEvent), typeof(OnRectTransformDimensionsChangeEvent));
            foreach (string part in new[] { "Image", "Background", "ZoneText" })
                UI(part, item.transform, 10, 10);
            item.GetComponent<FlyingItemUI>().SetUILifeSpace(space);
            int clicks = 0, resized = 0, resizedAtUpdate = 0;
            item.GetComponent<OnPointerEvent>().onPointerClick.AddListener(() => clicks++);
            item.GetComponent<OnRectTransformDimensionsChangeEvent>().onRectTransformDimensionsChange.AddListener(rt => resized++);
            item.GetComponent<OnRectTransformDimensionsChangeEvent>().onRectTransformDimensionsChange_SentAtUpdate.AddListener(rt => resizedAtUpdate++);
            // Screen.dpi is 320 only while the two frames run and is set back to 96 after them,
            // yet the threshold read afterwards is 20, so it was set during those frames.
            new GameObject("EventSystem", typeof(EventSystem));
            Screen.dpi = 320f;
            new GameObject("Threshold", typeof(DragThresholdUtil));
            Player.Frames(2);
            Screen.dpi = 96f;

            Assert.Equal(new Vector2(54, 30), UITools.GetSize(box));
            Assert.Equal(new Vector2(30, 15), UITools.GetSize(bound));
            Assert.Equal(new Vector2(10, 10), UITools.GetSize(hidden));
            Assert.Equal(90f, row.GetComponent<LayoutElement>().minWidth);
            Assert.Equal(30f, row.GetComponent<LayoutElement>().preferredHeight);
            Assert.Equal(new Vector2(200, 100), UITools.GetSize(picture));
            Assert.Equal(20, EventSystem.current.pixelDragThreshold);
            // With three points, the item ends at (40, 20), the first step. The drop records the
            // full 540 across, from 960 to 1500, divided by the 400-wide space, and 0 up because
            // both ends are at 540.
            Drag(item, Button.Left, new Vector2(960, 540), new Vector2(1000, 560), new Vector2(1500, 540));
            Assert.Equal(new Vector2(40, 20), UITools.GetPosition(item));
            Assert.Equal(new Vector2(540 / 400f, 0f), item.GetComponent<FlyingItemUI>().mDropedHomPosition);
            Player.Click("Canvas/Item", 0);
            // SetSize fires the plain resize listener at once, while the _SentAtUpdate listener
            // waits for a frame: the counts stay 1 and 0 until Frames(1) brings the second to 1.
            UITools.SetSize(item, 60, 60);
            Assert.Equal((1, 1, 0), (clicks, resized, resizedAtUpdate));
            Player.Frames(1);
            Assert.Equal(1, resizedAtUpdate);
        }

        [Fact]
        public void BusyAndSablier_TurnTheirItemsColours()
        {
            Host.RuntimeResources.Register();
            GameObject busy = UI("Busy", mCanvas, 50, 50);
            // Busy's Image child and its Item0 exist before Busy is added; the check below expects
            // 14 children under Image, counting this Item0.
            UI("Item0", UI("Image", busy.transform, 50, 50).transform, 5, 5, typeof(Image));
            busy.AddComponent<Busy>();

            // The Sablier is placed on the canvas as MySablier, the object that the paths below
            // resolve into.
            Sablier.StartSablier(mCanvas.GetComponent<Canvas>(), "Please wait", 1f, Color.white, Color.black);
            Player.Frames(16);

            Assert.Equal("Please wait", Engine.Resolve("Canvas/MySablier/Sablier/Text").GetComponent<Text>().text);
            foreach (string path in new[] { "Canvas/MySablier/Sablier/Image", "Canvas/Busy/Image" })
            {
                Transform items = Engine.Resolve(path).transform;
                // Both spinners are expected to show the same state after 16 frames: 14 items,
                // Item1 turned 360/14 degrees, Item0 at red 0.75 and Item7 at 0.25.
                Assert.Equal(14, items.childCount);
                Assert.Equal(0.75f, items.Find("Item0").GetComponent<Image>().color.r, 3);
                Assert.Equal(0.25f, items.Find("Item7").GetComponent<Image>().color.r, 3);
                Assert.Equal(360f / 14f, items.Find("Item1").eulerAngles.z, 2);
            }
        }

        [Fact]
        public void CustomButton_SelectsTheClickedButtonOfItsGroupOnly()
        {
            GameObject group = UI("Group", mCanvas, 300, 50);
            CustomButton[] buttons = Enumerable.Range(0, 3).Select(i => UI("B" + i, group.transform, 100, 50, typeof(Image), typeof(CustomButton)).GetComponent<CustomButton>()).ToArray();
            foreach (CustomButton b in buttons)
                b.SelectedColor = Color.red;
            // m_Default is set by name before the first frame runs, so B0 starts selected.
            buttons[0].Set("m_Default", true);
            Player.Frames(1);
            Assert.True(buttons[0].IsSelected());

            Player.Click("Canvas/Group/B2");

            // Only the clicked button stays selected; its normal colour becomes SelectedColor, and
            // the others turn white.
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsSelected()));
            Assert.Equal(new[] { Color.white, Color.white, Color.red }, buttons.Select(b => b.button.colors.normalColor));
        }

        [Fact]
        public void Tools_ComputeTheirResults()
        {
            // A new GUID keeps the folder apart from other runs, and the finally block removes it
            // with everything copied into it.
            string folder = Path.Combine(Path.GetTempPath(), "RuntimeUITests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "src", "sub"));
            File.WriteAllText(Path.Combine(folder, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "src", "sub", "b.meta"), "b");
            try
            {
                // Copy takes the whole tree, sub/b.meta included. CopyDirectory with .meta skips
                // files of that extension and reports only a.txt in copied, and a trailing
                // separator on the source still gives the same relative paths.
                CopyDir.Copy(Path.Combine(folder, "src"), Path.Combine(folder, "all"));
                Assert.True(Tools.CopyDirectory(Path.Combine(folder, "src"), Path.Combine(folder, "some"), out var copied, ".meta"));
                Assert.True(Tools.CopyDirectory(Path.Combine(folder, "src") + Path.DirectorySeparatorChar, Path.Combine(folder, "slash"), out _));
                Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "slash", "sub", "b.meta")));
                // HelperFile.Copy is expected to create the missing deep and er folders of its
                // target.
                HelperFile.Copy(Path.Combine(folder, "src", "a.txt"), Path.Combine(folder, "deep", "er", "a.txt"), false);
                Assert.True(File.Exists(Path.Combine(folder, "all", "sub", "b.meta")) && File.Exists(Path.Combine(folder, "deep", "er", "a.txt")));
                Assert.Equal(new[] { Path.Combine(folder, "src", "a.txt") }, copied);
                Assert.False(File.Exists(Path.Combine(folder, "some", "sub", "b.meta")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
            // XOR with the same key twice gives back the input.
            Assert.Equal("secret", Crypt.XorIt("k3y", Crypt.XorIt("k3y", "secret")));

            // A 2 by 1 plane with one subdivision is a 3 by 3 grid of vertices: four quads of two
            // triangles each, so 24 indices. With pivot (0.5, 0.5) and Horizontal build-up, its
            // corners lie at x ±1 and z ±0.5, with vertex 0 at the negative corner and vertex 8 at
            // the positive one.
            GameObject plane = fwToolsPlane.createDynamicPlane("Plane", Vector3.zero, new Vector2(2, 1), 1, new Rect(0, 0, 1, 1), null, new Vector2(0.5f, 0.5f), eBuildUp.Horizontal, Shader.Find("Unlit/Texture"));
            Assert.Equal(24, plane.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
            Assert.Equal(new Vector3(-1f, 0f, -0.5f), fwToolsPlane.getCorner(plane, 0));
            Assert.Equal(new Vector3(1f, 0f, 0.5f), fwToolsPlane.getCorner(plane, 8));
            var atlas = new Texture2D(200, 100);
            // The rect of 100 by 100 at x 100 on a 200 by 100 atlas is its right half, so u runs
            // from 0.5 to 1 and v from 0 to 1. The centre vertex 4 gets (0.75, 0.5).
            fwToolsPlane.setUVPlane(plane, new Rect(100, 0, 100, 100), atlas);
            Assert.Equal(new[] { new Vector2(0.5f, 0f), new Vector2(0.75f, 0.5f), new Vector2(1f, 1f) }, new[] { 0, 4, 8 }.Select(i => plane.GetComponent<MeshFilter>().mesh.uv[i]));
            // This overload takes no subdivision count, and Vertical build-up lays the plane in x
            // and y, putting corner 1 at (-1, 0.5, 0). setUV2Plane writes the same right-half rect
            // into uv2, giving (0.5, 1) at that corner.
            GameObject quad = fwToolsPlane.createDynamicPlane("Quad", Vector3.zero, new Vector2(2, 1), new Rect(0, 0, 1, 1), null, new Vector2(0.5f, 0.5f), eBuildUp.Vertical, Shader.Find("Unlit/Texture"));
            fwToolsPlane.setUV2Plane(quad, new Rect(100, 0, 100, 100), atlas);
            Assert.Equal(new Vector3(-1f, 0.5f, 0f), fwToolsPlane.getCorner(quad, 1));
            Assert.Equal(new Vector2(0.5f, 1f), quad.GetComponent<MeshFilter>().mesh.uv2[1]);

            // 101 values, 0 to 100, are logged under one key; the first entry kept is 1, so the
            // oldest was dropped.
            for (int i = 0; i <= 100; i++)
                VarLogger.Log("v", i.ToString());
            Assert.Equal(new[] { "1", "100" }, new[] { VarLogger.mDic["v"].datas.First().value, VarLogger.mDic["v"].datas.Last().value });
            // Unity objects compare false once destroyed, which is checked after a frame because
            // destruction waits for the frame's end.
            DynamicObjectsGroupsManager.AddObject("g", plane);
            DynamicObjectsGroupsManager.DestroyGroup("g");
            Player.Frames(1);
            Assert.False(plane);
        }
    }
}
