/*
 * Builds the Ninja scene's objects in code and connects them to one NinjaSpawnerManager by passing
 * each object to Set under a field name. Build creates the arena and a grid of spawners, then the
 * target prefabs and a fixed list of patterns. After those come the canvas with the score, stars
 * and reward card, and last the alarm, sounds and party effect. Pairs, Pattern and Target each
 * return a value that Build stores on the manager, and Cube gives every target the same 0.15-unit
 * box shape under its own mesh name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;
using Cell = PatternElem.BladeToCutElem;

namespace Host
{
    // The "Ninja" scene: the spawner manager with its target pools, spawners, patterns and difficulty pairs, the pinata,
    // the reward group with its card, the stars and the score. The blade is on the hands' Ninja model (PoultryCut scene).
    public static class NinjaScene
    {
        public const string Name = "Ninja";

        public static void Build()
        {
            // Each build creates one meat material and one cross-section material, and every
            // target prefab shares them, the pinata included.
            Material meat = new Material(Shader.Find("Standard")) { name = "NinjaMeat" };
            Material section = new Material(Shader.Find("Standard")) { name = "CrossSection" };
            var manager = Node("NinjaSpawnerManager", null, typeof(NinjaSpawnerManager)).GetComponent<NinjaSpawnerManager>();
            // The arena sits at (0, 1, -3). The spawners, alarm and party effect are its children,
            // so their positions are relative to it.
            Transform arena = Node("NinjaArena", null).transform;
            arena.localPosition = new Vector3(0f, 1f, -3f);

            // Each target carries a grid key and a point value: 500 for a chicken, 1000 for a
            // super chicken and 750 for a duck.
            manager.Set("m_Prefabs", new List<NinjaTarget>
            {
                Target<ChickenTarget>("ChickenTarget", Cell.Chicken, 500, meat, section),
                Target<NinjaTarget>("SuperChickenTarget", Cell.SuperChicken, 1000, meat, section),
                Target<NinjaTarget>("DuckTarget", Cell.Duck, 750, meat, section)
            });
            var spawners = new List<NinjaMeatSpawner>();
            // There is one spawner for each row and column. Rows come in the order Down, Mid,
            // High, and columns run from 0 up to but not including Column.Size.
            foreach (PatternElem.Row row in new[] { PatternElem.Row.Down, PatternElem.Row.Mid, PatternElem.Row.High })
                foreach (PatternElem.Column column in Enumerable.Range(0, (int)PatternElem.Column.Size).Cast<PatternElem.Column>())
                {
                    var spawner = Node("Spawner" + row + column, arena, typeof(NinjaMeatSpawner)).GetComponent<NinjaMeatSpawner>();
                    // Columns are spaced 0.5 apart around column 2, so column 0 sits at x = -1 and
                    // column 2 at x = 0. The height is the row's enum value times 0.4, and every
                    // spawner sits at local z = 1.
                    spawner.transform.localPosition = new Vector3(((int)column - 2) * 0.5f, (int)row * 0.4f, 1f);
                    // Pitching -60 degrees about x and then turning 180 degrees about y makes each
                    // spawner's forward axis point upward and towards the arena's -z.
                    spawner.transform.localRotation = Quaternion.Euler(-60f, 180f, 0f);
                    spawner.Set("m_Row", row);
                    spawner.Set("m_Column", column);
                    spawners.Add(spawner);
                }
            manager.Set("m_MeatSpawners", spawners);
            // Difficulties are flags, so Pair is offered at both EASY and MEDIUM. Single, Pair and
            // Line fill one row, while Wave and Wall fill three.
            manager.Set("m_Patterns", new List<PatternElem>
            {
                Pattern("Single", PatternElem.Difficulty.EASY, "..C.."),
                Pattern("Pair", PatternElem.Difficulty.EASY | PatternElem.Difficulty.MEDIUM, ".C.C."),
                Pattern("Line", PatternElem.Difficulty.MEDIUM, "CCDCC"),
                Pattern("Wave", PatternElem.Difficulty.MEDIUM | PatternElem.Difficulty.HARD, "C...C", ".D.D.", "..S.."),
                Pattern("Wall", PatternElem.Difficulty.HARD, "CDCDC", "DSCSD", "CCSCC")
            });

            Transform canvas = UI("NinjaCanvas", null, typeof(Canvas)).transform;
            manager.Set("m_ScoreText", Label("Score", canvas));
            var stars = UI<StarGroup>("Stars", canvas);
            // Three star images named Star1 to Star3 become the StarGroup's list, in that order.
            stars.Set("m_Stars", Enumerable.Range(1, 3).Select(i => Image("Star" + i, stars.transform, false).gameObject).ToList());
            manager.Set("m_StarGroup", stars);
            var group = UI<RewardGroupAnim>("RewardGroup", canvas);
            var reward = UI<RewardCanvas>("RewardCanvas", group.transform);
            reward.Set("m_Title", Label("Title", reward.transform));
            reward.Set("m_Description", Label("Description", reward.transform));
            reward.Set("m_Picture", Image("Picture", reward.transform));
            manager.Set("m_RewardGroup", group);
            // The reward group holds a single RewardCanvas, and that canvas is the manager's only
            // reward.
            manager.Set("m_Rewards", new List<RewardCanvas> { reward });
            // Each difficulty gets one NinjaCard, whose key and sprite name are "CARD_" followed
            // by the difficulty's name.
            manager.Set("m_Cards", Pairs(typeof(NinjaCard), d => New(typeof(NinjaCard), ("m_Key", "CARD_" + d), ("m_Sprite", Blank("CARD_" + d)))));
            manager.Set("m_Ambiants", Pairs(typeof(AudioClip), d => Clip("Ambiant" + d, 60f)));
            // The pinata is built like the other targets but has no grid key and 0 points.
            manager.Set("m_PinataTarget", Target<PinataTarget>("PinataTarget", Cell.None, 0, meat, section));
            // The CutBody prefab gets its renderer, filter, rigidbody and mesh collider on the
            // same object, and each one is handed to its matching field.
            manager.Set("m_CutBodyPrefab", Prefab("CutBody", go =>
            {
                var body = go.AddComponent<CutBody>();
                body.Set("m_MeshRenderer", go.AddComponent<MeshRenderer>());
                body.Set("m_MeshFilter", go.AddComponent<MeshFilter>());
                body.Set("m_Rigidbody", go.AddComponent<Rigidbody>());
                body.Set("m_MeshCollider", go.AddComponent<MeshCollider>());
            }).GetComponent<CutBody>());

            // The alarm's LightAnim drives its own transform and a Light on the same object. The
            // light starts disabled.
            var alarm = Node("Alarm", arena, typeof(LightAnim)).GetComponent<LightAnim>();
            alarm.Set("m_LightTransform", alarm.transform);
            alarm.Set("m_Light", alarm.gameObject.AddComponent<Light>());
            alarm.GetComponent<Light>().enabled = false;
            manager.Set("m_Alarm", alarm);
            manager.Set("m_VictorySound", Clip("Victory", 3f));
            manager.Set("m_AlarmSound", Clip("Alarm", 2f));
            manager.Set("m_OpeningSounds", new List<AudioClip> { Clip("NinjaOpening", 4f) });
            manager.Set("m_PartyFX", Node("PartyFX", arena, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        }

        /// <summary>A value for each Ninja difficulty, in the spawner manager's private DifficultyPair.</summary>
        static IList Pairs(Type value, Func<GameManager.NinjaDifficulty, object> make)
        {
            // The pair type is private and generic, so it is looked up by its metadata name
            // DifficultyPair`1 with NonPublic and then closed over the value type. If no such type
            // exists, GetNestedType returns null and the MakeGenericType call throws.
            Type pair = typeof(NinjaSpawnerManager).GetNestedType("DifficultyPair`1", System.Reflection.BindingFlags.NonPublic).MakeGenericType(value);
            // The list is created as List of the closed pair type, so its element type is the pair
            // itself, and it is filled through the non-generic IList.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(pair));
            // There is one pair for each value Enum.GetValues returns, holding the difficulty and
            // whatever make produced for it. For example, Pairs(typeof(AudioClip), ...) yields one
            // clip per difficulty.
            foreach (GameManager.NinjaDifficulty difficulty in Enum.GetValues(typeof(GameManager.NinjaDifficulty)))
                list.Add(New(pair, ("m_Difficulty", difficulty), ("m_Value", make(difficulty))));
            return list;
        }

        // Rows from the bottom up, a letter a column: C chicken, S super chicken, D duck, '.' nothing.
        static PatternElem Pattern(string name, PatternElem.Difficulty difficulty, params string[] rows)
        {
            var pattern = (PatternElem)New(typeof(PatternElem), ("m_PatternName", name), ("m_PatternDifficulty", difficulty));
            // Each character becomes one cell. In "Wave", row 0 "C...C" puts chickens in columns 0
            // and 4, row 1 puts ducks in 1 and 3, and row 2 puts a super chicken in column 2. Any
            // character other than C, S or D gives None, not only '.'.
            for (int row = 0; row < rows.Length; row++)
                for (int column = 0; column < rows[row].Length; column++)
                    pattern[(PatternElem.Row)row, (PatternElem.Column)column] = rows[row][column] switch
                    {
                        'C' => Cell.Chicken, 'S' => Cell.SuperChicken, 'D' => Cell.Duck, _ => Cell.None
                    };
            return pattern;
        }

        // A target: its body, and its mesh, a cube that the blade slices.
        static T Target<T>(string name, Cell key, int points, Material meat, Material section) where T : NinjaTarget
        {
            return Prefab(name, go =>
            {
                // The target, its BoxCollider and its Rigidbody sit on the prefab root. The
                // visible cube is on a child named "Mesh", whose filter and renderer go into the
                // target's public fields along with the shared cross-section material.
                var target = go.AddComponent<T>();
                go.AddComponent<BoxCollider>();
                target.Set("m_MainBody", go.AddComponent<Rigidbody>());
                target.Set("m_Key", key);
                target.Set("m_NbPoints", points);
                GameObject mesh = Node("Mesh", go.transform, typeof(MeshFilter), typeof(MeshRenderer));
                mesh.GetComponent<MeshFilter>().sharedMesh = Cube(name);
                mesh.GetComponent<MeshRenderer>().sharedMaterials = new[] { meat };
                target.meshFilter = mesh.GetComponent<MeshFilter>();
                target.meshRenderer = mesh.GetComponent<MeshRenderer>();
                target.crossSectionMaterial = section;
            }).GetComponent<T>();
        }

        static Mesh Cube(string name)
        {
            var vertices = new List<Vector3>();
            // Bit 0 of i picks x, bit 1 picks y and bit 2 picks z, each as -0.5 or +0.5, then the
            // whole vector is scaled by 0.15. For example, i = 6 gives (-0.075, 0.075, 0.075).
            // Each corner is shared by the three faces that meet there.
            for (int i = 0; i < 8; i++)
                vertices.Add(new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f) * 0.15f);
            // The array holds six quads of four corner indices each, and the quad 0, 2, 3, 1 is
            // the z = -0.075 side.
            int[] faces = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 };
            var triangles = new List<int>();
            // Each quad a, b, c, d is split into the triangles a, b, c and a, c, d, which gives 12
            // triangles and 36 indices.
            for (int f = 0; f < faces.Length; f += 4)
                triangles.AddRange(new[] { faces[f], faces[f + 1], faces[f + 2], faces[f], faces[f + 2], faces[f + 3] });
            return new Mesh { name = name, vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }
    }
}
