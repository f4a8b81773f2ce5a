/*
 * Checks the stage's visuals by running a GameRun and sampling state over time through the
 * StageSteps helpers. It covers how settings are shared among the girl models, their hair, skin,
 * body and face blend shapes, the staged reveal of the models, the stair colours through two
 * games, the billboard facing the camera, and the timing and end poses of the camera clips. Most
 * checks compare per-frame samples against thresholds, so they tolerate small timing jitter.
 */
using System;
using System.Collections.Generic;
using DCCommons.Utils;
using System.Linq;
using DealOrNoDeal;
using DealOrNoDeal.Player;
using UnityEngine;
using Xunit;
using static StageSteps;
using Shape = GirlModel.BlendShapeIndex;

/// <summary>The stage jobs: the girl models' looks, the stage animations, the billboard and the camera moves.</summary>
public class StageTests
{
    [Fact]
    public void GirlModelsTakeTheSettingsInTurnAndTheirIdleClipMovesTheFace()
    {
        using (var run = new GameRun())
        {
            Host host = run.Start();
            GirlModelsManager manager = GirlModelsManager.Instance;
            List<GirlModel> girls = manager.GirlModels;
            List<GirlModelSettings> order = manager.GirlModelSettings;
            // Sorting the names makes the check independent of the list's order.
            Assert.Equal(new[] { "GirlAfro", "GirlBob", "GirlStraight", "GirlWavy" }, order.Select(s => s.name).OrderBy(n => n));
            // Settings go round-robin. With four settings, girl index 5 gets order[1].
            Assert.All(girls, g => Assert.Same(order[girls.IndexOf(g) % order.Count], g.ModelSettings));
            GirlModel[] afro = girls.Where(g => g.ModelSettings.name == "GirlAfro").ToArray();
            Assert.Contains(afro, g => Weight(g, Shape.Face_Happy) == 70 && Weight(g, Shape.Eyes_LargeRound_Happy) == 70);

            foreach (GirlModel girl in girls)
            {
                GirlModelSettings s = girl.ModelSettings;
                // The characters from index 8 of each controller name are parsed as a number. Tall
                // girls use body controllers numbered 3 or more, and their hair controller must
                // agree.
                int body = int.Parse(girl.animator.runtimeAnimatorController.name.Substring(8));
                int hair = int.Parse(girl.hairAnimator.runtimeAnimatorController.name.Substring(8));
                Assert.Equal(girl.height == GirlModelSettings.Height.Tall, body >= 3);
                Assert.Equal(body >= 3, hair >= 3);
                // Default eyes give -1, so no eye shape is set. Any other shape maps onto the
                // range starting at Eyes_Asian, which the first non-default value hits. The chosen
                // shape must weigh 60 and the others 0.
                int eyes = s.eyesShape == GirlModelSettings.EyesShape.Default ? -1 : (int)Shape.Eyes_Asian + (int)s.eyesShape - 1;
                for (int e = (int)Shape.Eyes_Asian; e <= (int)Shape.Eyes_Almond; e++) Assert.Equal(e == eyes ? 60 : 0, Weight(girl, (Shape)e));
                foreach (string lod in new[] { "Body0", "Body1" })
                {
                    Assert.Equal(s.skinColor, Part(girl, lod).material.GetColor("_SkinColor"));
                    // The first afro model's athletic weight must be between 30 and its setting.
                    // The others must be between 0 and their setting.
                    Assert.InRange(Weight(girl, Shape.Body_Athletic, lod), s == afro[0].ModelSettings ? 30 : 0, s.athletic);
                }

                // Both hair renderers must share one mesh and one cloned material, named after the
                // hair type taken from the mesh name.
                SkinnedMeshRenderer[] shown = girl.GetComponentsInChildren<SkinnedMeshRenderer>().Where(r => r.name.StartsWith("Hair")).ToArray();
                string type = shown[0].sharedMesh.name.Split('_')[1];
                Assert.Equal(new[] { "Hair" + type + "0", "Hair" + type + "1" }, shown.Select(r => r.name));
                Assert.Same(shown[0].sharedMesh, shown[1].sharedMesh);
                Assert.Same(shown[0].sharedMaterial, shown[1].sharedMaterial);
                Assert.Equal("Hair_" + type + "(Clone)", shown[0].sharedMaterial.name);
                // With random hair, a girl may wear another setting's hair. The setting is found
                // by mesh name, and its material must be copied, not shared.
                GirlModelSettings.HairSettings chosen = order.First(o => o.hair.mesh[0].name == shown[0].sharedMesh.name).hair;
                Assert.NotSame(chosen.material[0], shown[0].sharedMaterial);
                Assert.Equal(chosen.diffuseTint, shown[0].sharedMaterial.GetColor("_Color"));
                // A white eyebrow colour means the eyebrows follow the hair tint.
                Color eyebrows = chosen.eyebrowsColor == Color.white ? chosen.diffuseTint : chosen.eyebrowsColor;
                Assert.Equal(eyebrows, Part(girl, "Body1").material.GetColor("_EyebrowsColor"));
                if (!s.randomHair) Assert.Equal(s.hair.mesh[0].name, shown[0].sharedMesh.name);
                if (s.name == "GirlBob") Assert.Contains(type, new[] { "Straight", "Wavy" });
                if (s == afro[0].ModelSettings) Assert.Equal(new[] { 4, 4 }, new[] { body, hair });
            }

            // Samples 8.5 seconds of each girl's face weights and jaw angle from the idle clip.
            var frames = Sample(host, 8.5f, () => girls.Select(g => new
            {
                g.ModelSettings.faceEmotion,
                veryHappy = Weight(g, Shape.Face_VeryHappy),
                emotion = g.ModelSettings.faceEmotion == GirlModelSettings.FaceEmotion.None ? 0 : Weight(g, (Shape)g.EmotionBlendShapeIdx),
                happyEyes = g.EyesEmotionBlendShapeIdx < 0 ? 0 : Weight(g, (Shape)g.EyesEmotionBlendShapeIdx),
                blink = Weight(g, Shape.Eyes_Blink),
                jaw = g.transform.Find("Jaw").localEulerAngles.z
            }).ToArray());
            for (int i = 0; i < girls.Count; i++)
            {
                var face = frames.Select(f => f[i]).ToList();
                // The very happy face must peak above 73 and then fall below 33. The jaw must open
                // to at most about 7 degrees, and the eyes must blink fully.
                int top = face.FindIndex(f => f.veryHappy > 73f);
                Assert.True(top >= 0, girls[i].name);
                Assert.True(face.Skip(top).Min(f => f.veryHappy) < 33f, girls[i].name);
                Assert.True(face.Max(f => f.jaw) > 6.5f && face.Max(f => f.jaw) <= 7.001f, girls[i].name);
                Assert.InRange(face.Max(f => f.blink), 99f, 100f);
                if (face[0].faceEmotion == GirlModelSettings.FaceEmotion.None)
                {
                    Assert.All(face, f => Assert.Equal(0f, Weight(girls[i], Shape.Face_Happy) + Weight(girls[i], Shape.Face_Disappointed)));
                    continue;
                }
                // A disappointed face's happy eyes only move with the very happy face.
                if (face[0].faceEmotion == GirlModelSettings.FaceEmotion.Disappointed)
                    Assert.All(face.Skip(1).Zip(face, (b, a) => b.happyEyes <= a.happyEyes || b.veryHappy != a.veryHappy), Assert.True);
                // A set emotion must fall below 5 at some point. Unless its weight is random, it
                // must then rise above 65 again.
                int cleared = face.FindIndex(f => f.emotion < 5f);
                Assert.True(cleared >= 0, girls[i].name);
                if (!girls[i].ModelSettings.randomEmotionWeight) Assert.Contains(face.Skip(cleared), f => f.emotion > 65f);
            }
            // In 1000 draws, a random-weight setting must return 70 at least once.
            Assert.Contains(70, Enumerable.Range(0, 1000).Select(n => order.First(s => s.randomEmotionWeight).GetEmotionWeight()));
        }
    }

    /// <summary>
    /// Follows the model reveal, the stair lights, and the stair colours through a won game and a
    /// game that ends disappointed.
    /// </summary>
    [Fact]
    public void StageRevealsTheModelsRowByRowAndColoursTheStairsThroughTwoGames()
    {
        Color choosing = new Color(1f, 0.85f, 0.2f, 0.6f), disappointed = new Color(0.9f, 0.1f, 0.1f, 0.6f);
        using (var run = new GameRun())
        {
            Host host = run.Start();
            Assert.Equal(0, ActiveModels(host));
            Assert.True(WaitUntil(30, () => ActiveModels(host) > 0));
            var frames = Sample(host, 2.6f, () => new
            {
                models = ActiveModels(host),
                skeletons = Enumerable.Range(1, 26).Select(i => Sprite(host, "BlackSkeleton " + i).a).ToArray(),
                stairs = Stairs(host).Select(c => c.a).ToArray()
            });
            // Sampled frames 8, 26, 44 and 62 show the models appearing in rows, reaching all 26.
            Assert.Equal(new[] { 6, 13, 19, 26 }, new[] { 8, 26, 44, 62 }.Select(f => frames[f].models));
            // At frame 10 the first six placeholder skeletons have faded out and the rest are
            // still opaque. By frame 80 all have faded.
            Assert.Equal(Enumerable.Range(0, 26).Select(i => i < 6 ? 0 : 1), frames[10].skeletons.Select(a => Mathf.RoundToInt(a)));
            Assert.All(frames[80].skeletons, a => Assert.Equal(0f, a));
            // The twelve stairs light one after another, 8 to 10 frames apart, with no more than
            // three lit at once. After the last stair they rest at alpha 0.3 and then start again
            // from the first.
            int[] lit = Enumerable.Range(0, 12).Select(i => frames.FindIndex(f => f.stairs[i] > 0.99f)).ToArray();
            Assert.All(lit.Skip(1).Zip(lit, (b, a) => b - a), d => Assert.InRange(d, 8, 10));
            Assert.All(frames, f => Assert.InRange(f.stairs.Count(a => a > 0.99f), 0, 3));
            int rest = frames.FindIndex(lit[11], f => f.stairs.All(a => Mathf.Abs(a - 0.3f) < 0.001f));
            Assert.Contains(frames.Skip(rest), f => f.stairs[0] > 0.99f);

            host.Tap("Case 5");
            host.Wait(12);
            Briefcase[] cases = Enumerable.Range(1, 26).Select(i => host.Find("Case " + i, true).GetComponent<Briefcase>()).Where(c => c.CaseIndex != 5).ToArray();
            // Opening a case worth under 100,000 turns the stairs to the choosing colour, and they
            // rest again after 8 seconds. A high case turns them to the disappointed colour.
            host.Tap("Case " + cases.First(c => c.Cash < 100000).CaseIndex);
            Assert.All(Stairs(host), c => Assert.Equal(choosing, c));
            host.Wait(8);
            Assert.All(Stairs(host), c => Assert.Equal(0.3f, c.a, 0.001f));
            host.Tap("Case " + cases.First(c => c.Cash >= 100000).CaseIndex);
            Assert.True(WaitUntil(8, () => Stairs(host).All(c => c == disappointed)));
            host.Wait(8);
            foreach (Briefcase c in cases.Where(c => c.gameObject.activeSelf && c.Cash < 100000).Take(4)) Open(host, c.CaseIndex);
            host.Wait(10);
            host.Tap("dealButton");
            Assert.True(WaitUntil(30, () => host.Screen().Contains("You Win!")));
            host.Wait(2);
            Assert.All(Stairs(host), c => Assert.Equal(choosing, c));

            Assert.True(WaitUntil(20, () => host.Find("maybeLaterButton") != null));
            host.Tap("maybeLaterButton");
            host.Wait(2);
            // After maybe later the stage empties. Play brings back the first six models at once,
            // with the stairs beyond the first resting.
            Assert.Equal(0, ActiveModels(host));
            Assert.True(host.Tap("playButton"));
            Assert.Equal(6, ActiveModels(host));
            Assert.Equal(1f, Sprite(host, "BlackSkeleton 7").a);
            Assert.All(Stairs(host).Skip(1), c => Assert.Equal(new Color(1f, 1f, 1f, 0.3f), c));
            host.Wait(3);
            // Case 5 is added back because the list left it out, so the $1,000,000 case is found
            // wherever it is.
            Briefcase million = cases.Concat(new[] { host.Find("Case 5", true).GetComponent<Briefcase>() }).First(c => c.Cash == 1000000);
            host.Tap("Case " + million.CaseIndex);
            host.Wait(12);
            foreach (Briefcase c in cases.Where(c => c != million).Take(6)) Open(host, c.CaseIndex);
            host.Wait(10);
            host.Tap("dealButton");
            Assert.True(WaitUntil(30, () => host.Screen().Contains("rewardTitleText")));
            host.Wait(2);
            // Taking the deal while holding the $1,000,000 case ends with disappointed stairs.
            Assert.All(Stairs(host), c => Assert.Equal(disappointed, c));
        }
    }

    [Fact]
    public void BillboardTurnsWithTheCameraAsItFocusesOnACaseAndBack()
    {
        using (var run = new GameRun())
        {
            Host host = run.Start();
            Transform camera = host.Scene.Camera.transform, billboard = host.Find("HostBillboard").transform;
            host.Wait(24);
            Assert.True(host.Tap("Case 5"));
            host.Wait(12);
            Assert.True(host.Tap("Case 1"));
            // Samples 7 seconds while the camera moves to the tapped case and back.
            var turns = Sample(host, 7f, () => new { camera = camera.rotation, billboard = billboard.rotation });
            Assert.Contains(turns, t => t.camera == Quaternion.identity);
            // The camera passes through the identity rotation and ends pitched 7.5 degrees, the
            // stage pose.
            Assert.Equal(Quaternion.Euler(7.5f, 0f, 0f), turns.Last().camera);
            // Turned as the camera is, or was a frame before (the camera's tween may move after the billboard's Update).
            Assert.True(turns.Skip(1).Zip(turns, (now, before) => now.billboard == now.camera || now.billboard == before.camera).All(same => same));
        }
    }

    /// <summary>
    /// Times each camera clip against its length, checks which clips release the Animator, and
    /// checks where the focus moves end.
    /// </summary>
    [Fact]
    public void CameraClipsEndInTheirFinishedEventsAndTheMovesReachTheirPoints()
    {
        using (var run = new GameRun())
        {
            Host host = AccountSteps.GuestHome(run);
            CameraManager camera = host.Scene.Camera.GetComponent<CameraManager>();
            Animator animator = host.Scene.Camera.GetComponent<Animator>();
            // In the game's order: the back-to-stage, no-deal and deal clips release the Animator, which
            // the game-hall and back-to-table clips take again.
            var clips = new (Func<AsyncTask> play, float length, bool released)[]
            {
                (camera.PlayGameHallAnimation, 3f, false), (camera.PlayFocusOnStageAnimation, 2f, false),
                (camera.PlayFocusOnInitialBriefaceAnimation, 2f, false), (camera.PlayBackToStageAnimation, 1.5f, true),
                (camera.PlayBackToTableAnimation, 1.5f, false), (camera.PlayFocusOnButtonAnimation, 1.5f, false),
                (camera.PlayNoDealAnimation, 1.5f, true), (camera.PlayBackToTableAnimation, 1.5f, false),
                (camera.PlayKeepOrSwapAnimation, 2f, false), (camera.PlayDealAnimation, 2f, true)
            };
            foreach (var clip in clips)
            {
                AsyncTask task = clip.play();
                // Each clip must still be running 0.1 seconds before its length and done 0.1
                // seconds after it.
                host.Wait(clip.length - 0.1f);
                Assert.False(task.IsDone, clip.play.Method.Name);
                host.Wait(0.2f);
                Assert.True(task.IsDone, clip.play.Method.Name);
                Assert.Equal(clip.released, !animator.enabled);
            }

            // Focusing on a case takes between 0.5 and 0.7 seconds and ends at this position
            // facing straight ahead. Focusing on the stage is done within 0.3 seconds and ends at
            // the stage pose.
            AsyncTask focus = camera.FocusOnBriefcase(new Vector3(1f, 0f, 2f));
            host.Wait(0.5f);
            Assert.False(focus.IsDone);
            host.Wait(0.2f);
            Assert.True(focus.IsDone);
            Assert.Equal(new Vector3(0.886f, 1.3f, 0.004f), camera.transform.position);
            Assert.Equal(Quaternion.identity, camera.transform.rotation);
            focus = camera.FocusOnStage();
            host.Wait(0.3f);
            Assert.True(focus.IsDone);
            Assert.Equal(new Vector3(0f, 3f, -4.1f), camera.transform.position);
            Assert.Equal(Quaternion.Euler(7.5f, 0f, 0f), camera.transform.rotation);
        }
    }
}
