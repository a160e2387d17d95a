/*
 * Each test restarts the program with Launch, opens the Ninja mini-game, steps frames and slices
 * targets by moving the right hand onto each one. Each slice is a blade contact that begins and
 * ends. Thrown, Slice, Play, LargestThrow and FramesToTheFirstThrow all read the live scene, so
 * what they return depends on the frames already played. The tests check the score text, the cut
 * hulls, the star images, the pinata, the reward card and whether a second game starts clean.
 * Frame counts are written as multiples of 60.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static Program.Tests.Player;

namespace Program.Tests
{
    // The Ninja mini-game, from the exercise confirmed in the Vulcan UI (past the licence check) to its reward card.
    public class NinjaTests
    {
        /// <summary>
        /// Frames waited after launch before the tests play; tests that need the first throw
        /// already in the air wait 60 more.
        /// </summary>
        const int Opening = 60 * 5;

        static NinjaSpawnerManager Ninja => NinjaSpawnerManager.instance;

        /// <summary>
        /// FindObjectsOfType skips inactive objects by default, so a target that is deactivated by
        /// a slice drops out of the result at once.
        /// </summary>
        static NinjaTarget[] Thrown() => Object.FindObjectsOfType<NinjaTarget>();

        // The hand swings the blade through the target.
        static void Slice(NinjaTarget target)
        {
            GameObject blade = Find("HandManager/RightHand/Ninja/Blade");
            // The hand is moved first so that the blade is at the target when the contact is
            // raised.
            Find("HandManager/RightHand").transform.position = target.transform.position;
            // Touch and Untouch run without a frame between them, so the whole cut happens within
            // the current frame.
            Contacts.Touch(blade, target.gameObject);
            Contacts.Untouch(blade, target.gameObject);
        }

        // Until the game ends, every target thrown is sliced, or none is.
        static void Play(bool slice, int frames = 60 * 64)
        {
            // The loop ends at the frame limit or as soon as the game state leaves Playing,
            // whichever comes first.
            for (int i = 0; i < frames && GameManager.instance.gameState == GameManager.GameState.Playing; i++)
            {
                if (slice)
                    foreach (NinjaTarget target in Thrown())
                        Slice(target);
                // Each loop iteration plays one frame, so targets thrown in that frame are found
                // and sliced in the next iteration.
                Frames(1);
            }
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive images by default, so this counts only the stars
        /// that are shown.
        /// </summary>
        static int Stars => Find("NinjaCanvas/Stars").GetComponentsInChildren<UnityEngine.UI.Image>().Length;

        [Fact]
        public void TargetsThrownTogether_SlicedInTwoHulls_ScoreACombo_AndAreRecycled()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            Assert.Equal(GameManager.GameMode.Ninja, GameManager.instance.gameMode);
            Assert.Empty(Thrown());
            // Opening plus 60 frames is when the test expects exactly the first pair of targets to
            // be in the air.
            Frames(Opening + 60);

            NinjaTarget[] thrown = Thrown();
            Assert.Equal(2, thrown.Length);
            foreach (NinjaTarget target in thrown)
                Slice(target);
            // The targets must be inactive right after Slice, before any frame has passed.
            Assert.DoesNotContain(thrown, target => target.gameObject.activeSelf);
            Frames(31);

            // Two targets cut together are expected to score 1250 in all, which includes the
            // combo.
            Assert.Equal("1250", Ninja.scoreText);
            CutBody[] hulls = Object.FindObjectsOfType<CutBody>();
            // Each of the two targets is split into two hulls, so there are four, and each must
            // have a non-empty cut mesh.
            Assert.Equal(4, hulls.Length);
            Assert.All(hulls, hull => Assert.NotEmpty(hull.meshFilter.mesh.triangles));
            Frames(60 * 6);
            // After 60 * 6 more frames, the hulls must be deactivated, which is how they are
            // recycled.
            Assert.DoesNotContain(hulls, hull => hull.gameObject.activeSelf);
        }

        // The most targets thrown at once in that time, slicing them all or none.
        static int LargestThrow(int frames, bool slice)
        {
            int largest = 0;
            NinjaTarget[] before = Thrown();
            // When slicing, the previous frame's targets are cut before each frame. When not
            // slicing, they stay in the air and are removed from the count.
            for (int i = 0; i < frames; i++)
            {
                if (slice)
                    foreach (NinjaTarget target in before)
                        Slice(target);
                Frames(1);
                NinjaTarget[] now = Thrown();
                // When slicing, every target in before has been deactivated, so every active
                // target is new. When not slicing, Except removes the targets already in the air:
                // before {a,b} and now {a,b,c,d} gives 2.
                largest = Mathf.Max(largest, now.Except(slice ? new NinjaTarget[0] : before).Count());
                before = now;
            }
            return largest;
        }

        [Fact]
        public void Difficulty_RisesWithTheHitRate_AndFallsWhenTargetsAreMissed()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            Frames(Opening);

            // A run of 60 * 5 frames with every target cut must raise the difficulty until one
            // throw holds at least five targets.
            Assert.True(LargestThrow(60 * 5, true) >= 5);
            // Missing every target for 60 * 30 frames lowers the difficulty; this run's result is
            // not checked.
            LargestThrow(60 * 30, false);
            // After those misses, no throw in the next 60 * 20 frames may hold more than two
            // targets.
            Assert.True(LargestThrow(60 * 20, false) <= 2);
        }

        [Fact]
        public void WonGame_ShowsItsStars_AndThePinataCutShowsTheCardForThem_ThenASecondGameStartsClean()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            Frames(Opening);
            Play(true);

            int score = int.Parse(Ninja.scoreText);
            // The star thresholds are 50000, 125000 and 250000, each to be strictly exceeded. For
            // example, a score of 130000 gives 2 stars.
            int stars = score > 250000 ? 3 : score > 125000 ? 2 : score > 50000 ? 1 : 0;
            Assert.Equal(3, stars);
            Assert.Equal(stars, Stars);
            // The pinata is looked up five frames after the game ends, and is expected to be there
            // after a win.
            Frames(5);
            PinataTarget pinata = Object.FindObjectOfType<PinataTarget>();
            Slice(pinata);
            Frames(70);
            // After 70 frames, the reward group must be at full scale, with the title and the
            // party particles playing.
            Assert.Equal(Vector3.one, Find("NinjaCanvas/RewardGroup").transform.localScale);
            Assert.Equal("Chef de ligne de découpe", Text("NinjaCanvas/RewardGroup/RewardCanvas/Title"));
            Assert.True(Find("NinjaArena/PartyFX").GetComponent<ParticleSystem>().isPlaying);

            // Launch restarts the program, so this game must come up with a zeroed score, no stars
            // and the reward card hidden.
            Launch("CUTVR.MINIGAME.NINJA");
            Assert.Equal("0000", Ninja.scoreText);
            Assert.Equal(0, Stars);
            Assert.False(Find("NinjaCanvas/RewardGroup/RewardCanvas").activeSelf);
        }

        // The frames until a target is thrown.
        static int FramesToTheFirstThrow()
        {
            int frames = 0;
            // The wait stops after 60 * 10 frames even if nothing is thrown, and then returns that
            // limit.
            for (; Thrown().Length == 0 && frames < 60 * 10; frames++)
                Frames(1);
            return frames;
        }

        [Fact]
        public void SecondGame_ThrowsItsFirstTargetAsLongAfterItsStartAsTheFirstGame()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            int first = FramesToTheFirstThrow();
            Play(false);

            // Unlike Launch, this starts the exercise again without restarting the program, so
            // anything left over from the first game carries into the second.
            VulcanUIManager.Instance.LaunchExercise(Vulcan.VulcanManager.LearningPath.exercises.Find(e => e.tag == "CUTVR.MINIGAME.NINJA"));
            Frames(3);
            Assert.Equal(first, FramesToTheFirstThrow());
        }

        [Fact]
        public void StarThreshold_CrossedByTheLastPointsOfACut_ShowsTheStar()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            // The one-star threshold is lowered to 1249, so the 1250 from the first two cuts
            // crosses it with the last points added.
            Ninja.Set("m_ScoreOneStar", 1249);
            Frames(Opening + 60);

            foreach (NinjaTarget target in Thrown())
                Slice(target);
            Frames(31);

            Assert.Equal("1250", Ninja.scoreText);
            Assert.Equal(1, Stars);
        }

        [Fact]
        public void LostGame_HasNoPinata()
        {
            Launch("CUTVR.MINIGAME.NINJA");
            Frames(Opening);
            // No target is sliced until the game ends, which loses it.
            Play(false);
            Frames(5);

            Assert.Equal(GameManager.GameState.Finished, GameManager.instance.gameState);
            Assert.Null(Object.FindObjectOfType<PinataTarget>());
        }
    }
}
