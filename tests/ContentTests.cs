/*
 * Tests what the game boot loaded: the skeleton, the animation clips and their mirrors, camera
 * placement, the packed content loader, the audio play list and the shipped club and camera data.
 * They run in the "Game" collection and read static managers such as ActorManager, Animations,
 * Audio, ClubManager, Tweaker and ContentCacher directly. The animation tests build their own
 * AnimationPlayer or AnimationInstance on the shared skinning data, passing a note callback that
 * either does nothing or records what fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX;
using SkinnedModel;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// What the boot loaded (ActorManager.LoadContent, Animations.Init, ClubManager.LoadDefaultClubs,
    /// the tweak settings) gives the game what it relies on.
    /// </summary>
    [Collection("Game")]
    public class ContentTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit boots the collection's game before these tests
        /// run; nothing from it is kept.
        /// </summary>
        public ContentTests(GameFixture game)
        {
        }

        [Fact]
        public void SkeletonHasItsBonesInOrderWithMirroredNamePairs()
        {
            SkinningData skin = ActorManager.SkinningData;
            // There are 28 bones, and each bone's parent index is lower than its own, so one
            // forward pass can build every world transform, as the loop below does.
            Assert.Equal(28, skin.BindPose.Count);
            Assert.Equal(-1, skin.SkeletonHierarchy[0]);
            Assert.All(Enumerable.Range(1, 27), i => Assert.InRange(skin.SkeletonHierarchy[i], 0, i - 1));
            Dictionary<string, int> bones = ActorManager.BoneNameMap;
            Assert.Equal(28, bones.Count);
            // Every bone name that starts with Left must have a partner named the same with Right
            // in its place.
            Assert.All(bones.Keys.Where(n => n.StartsWith("Left")), n => Assert.True(bones.ContainsKey(n.Replace("Left", "Right"))));

            // The bind pose and its inverse agree, with the root scaled at load.
            Matrix[] world = new Matrix[28];
            for (int i = 0; i < 28; i++)
            {
                // A bone's world transform is its bind pose times its parent's world transform,
                // and the parent is always already filled in; times the inverse bind pose, this
                // must give the identity, which is checked on the translation and the Right axis
                // to within 1e-3.
                world[i] = i == 0 ? skin.BindPose[0] : skin.BindPose[i] * world[skin.SkeletonHierarchy[i]];
                Matrix identity = world[i] * skin.InverseBindPose[i];
                Assert.True(Vector3.Distance(identity.Translation, Vector3.Zero) < 1e-3f && Vector3.Distance(identity.Right, Vector3.Right) < 1e-3f, "bone " + i);
            }
        }

        [Fact]
        public void EveryClipAndItsMirrorIsLoadedSortedAndLastsPastItsNotes()
        {
            for (int i = 0; i < Animations.Count; i++)
            {
                AnimationClip clip = Animations.Clips[i];
                // Null slots are clips that were not loaded; they are skipped here, and the count
                // of loaded clips is pinned to 71 below.
                if (clip == null)
                    continue;
                // Keyframes come in groups of 28, one per bone in bone order, and no key's time
                // may exceed that of its group's last key; for example, key 30 is checked against
                // key 55.
                Assert.True(clip.Keyframes.Count % 28 == 0, ((Animations.Names)i).ToString());
                for (int k = 0; k < clip.Keyframes.Count; k++)
                    Assert.True(clip.Keyframes[k].Bone == k % 28 && clip.Keyframes[k].Time <= clip.Keyframes[(k / 28) * 28 + 27].Time, ((Animations.Names)i) + " key " + k);
                // Every note must fall before the end of its clip, or it would never fire.
                Assert.All(clip.Notes, n => Assert.True(((AnimNote)n).Time < clip.Duration, ((Animations.Names)i).ToString()));
            }
            Assert.Equal(71, Animations.Clips.Count(c => c != null));
            // The grapple idle clips for the attacker and the victim must last equally long.
            Assert.Equal(Animations.Clips[(int)Animations.Names.FIGHT_GRAPPLE_IDLE_ATK].Duration, Animations.Clips[(int)Animations.Names.FIGHT_GRAPPLE_IDLE_VIC].Duration);
        }

        [Fact]
        public void MirroredPassSwingsTheOtherArm()
        {
            int rightHand = (int)ActorPhysics.Bones.R_HAND, leftHand = (int)ActorPhysics.Bones.L_HAND;
            // The swinging hand has to move more than 0.1, while in the mirrored clip the right
            // hand moves less than 0.01, which shows that the mirror swaps the arms rather than
            // copying the motion.
            Assert.True(ArmSwing(Animations.Names.PASS_OVERHAND, rightHand) > 0.1f);
            Assert.True(ArmSwing(Animations.Names.PASS_OVERHAND_MIRROR, leftHand) > 0.1f);
            Assert.True(ArmSwing(Animations.Names.PASS_OVERHAND_MIRROR, rightHand) < 0.01f);
        }

        /// <summary>
        /// Measures how far a hand's world position moves between a 0.01 s update and a further 0.3
        /// s update, with the root at the identity.
        /// </summary>
        static float ArmSwing(Animations.Names name, int hand)
        {
            AnimationPlayer player = new AnimationPlayer(delegate { }, ActorManager.SkinningData);
            player.StartClip(name);
            player.Update(0.01f);
            player.UpdateWorldTransforms(Matrix.Identity);
            Vector3 start = player.GetWorldTransforms()[hand].Translation;
            player.Update(0.3f);
            player.UpdateWorldTransforms(Matrix.Identity);
            return Vector3.Distance(start, player.GetWorldTransforms()[hand].Translation);
        }

        [Fact]
        public void JumpingToATimeGivesThePosePlayingUpToItGives()
        {
            AnimationInstance played = new AnimationInstance(delegate { }, ActorManager.SkinningData);
            AnimationInstance jumped = new AnimationInstance(delegate { }, ActorManager.SkinningData);
            played.StartClip(Animations.Names.PASS_OVERHAND, false);
            jumped.StartClip(Animations.Names.PASS_OVERHAND, false);
            // One instance advances by 0.3 s and the other jumps to 0.3 s; their bone transforms
            // must then be exactly equal, element by element.
            played.Update(0.3f);
            jumped.SetTime(0.3f);
            Assert.Equal(played.BoneTransforms, jumped.BoneTransforms);
        }

        [Fact]
        public void ACameraLooksAtItsTargetAndItsControllerPutsItOnItsGoal()
        {
            Camera camera = new Camera(new Vector3(0, 5, 10), Vector3.Zero);
            camera.Update();
            // A camera at (0, 5, 10) aimed at the origin must give exactly the CreateLookAt view
            // matrix with Up as the up vector.
            Assert.Equal(Matrix.CreateLookAt(new Vector3(0, 5, 10), Vector3.Zero, Vector3.Up), camera.ViewMatrix);

            // A static camera cuts straight to its goal, 4 up and 5.8 out on the ground.
            camera.Controller = new StaticCamera(new Vector3(0, 1, 0), new Vector3(3, 4, 5), 45);
            // A single Update applies the controller, and the position must land within 1e-3 of
            // the goal (3, 4, 5).
            camera.Update();
            Assert.True(Vector3.Distance(new Vector3(3, 4, 5), camera.Position) < 1e-3f, camera.Position.ToString());
        }

        [Fact]
        public void APackedContentManagerLoadsItsAssetsFromThePackFile()
        {
            // A cached texture is no parsed XML, so loading XML by that name reads the file.
            Assert.True(ContentCacher.Exists("GUI/button02"));
            Assert.Null(ContentCacher.ParsedXML(typeof(CameraSettings), "GUI/button02"));

            string folder = Path.Combine(AppContext.BaseDirectory, "CharacterContent");
            byte[] xnb = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "GUI", "button02.xnb"));
            Directory.CreateDirectory(folder);
            try
            {
                // Pack.link holds the .xnb behind 7 filler bytes, and Pack.xml gives that offset
                // and the .xnb's size, so the load only works if the pack is read from offset 7.
                File.WriteAllBytes(Path.Combine(folder, "Pack.link"), new byte[7].Concat(xnb).ToArray());
                File.WriteAllText(Path.Combine(folder, "Pack.xml"), "<ArrayOfPackInfo><PackInfo><Offset>7</Offset><Size>" + xnb.Length
                    + "</Size><Name>button02.xnb</Name></PackInfo></ArrayOfPackInfo>");
                Texture2D texture = new PackedContentManager().Load<Texture2D>("button02");
                // Matching the cached texture's width shows that the same asset came back.
                Assert.Equal(ContentCacher.GetTexture("GUI/button02").Width, texture.Width);
            }
            finally
            {
                // The folder is removed in finally, so a failed load does not leave a pack behind
                // for other tests.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SoundsStopByNameAndStoppedCuesAreLetGo()
        {
            // PlayList is private and static, so it is read through reflection.
            List<Cue> playList = (List<Cue>)typeof(Audio).GetField("PlayList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < 50; i++)
                Audio.Play(Audio.Sounds.Swish).Stop(AudioStopOptions.Immediate);
            // After 50 cues are played and stopped at once, fewer than 50 remaining listed shows
            // that stopped cues are dropped from the list.
            Assert.True(playList.Count < 50);

            // Sounds past the named cues (the fight music) have no cue of their own.
            Cue horn = Audio.Play(Audio.Sounds.Horn);
            // Stopping the fight music by name leaves the horn playing, while StopAllExcept stops
            // it.
            Audio.Stop(Audio.Sounds.FightMusic);
            Assert.True(horn.IsPlaying);
            Audio.StopAllExcept(Audio.Sounds.FightMusic);
            Assert.False(horn.IsPlaying);
            // Menu music is started again after StopAllExcept, because the same game instance
            // serves the whole collection.
            Audio.StartMusic(Audio.Sounds.MenuMusic);
        }

        [Fact]
        public void PassClipPlaysThroughItsDoPassNote()
        {
            List<AnimNote.NoteType> fired = new List<AnimNote.NoteType>();
            AnimationPlayer player = new AnimationPlayer(delegate(object note) { fired.Add(((AnimNote)note).Type); }, ActorManager.SkinningData);
            player.StartClip(Animations.Names.PASS_OVERHAND);
            // 120 steps of 1/60 s play two seconds of the clip.
            for (int frame = 0; frame < 120; frame++)
                player.Update(1 / 60f);
            Assert.Contains(AnimNote.NoteType.DoPass, fired);
        }

        [Fact]
        public void ClubsAndSettingsLoadFromTheShippedData()
        {
            Assert.Equal(ClubManager.NUM_CLUBS, ClubManager.Clubs.Length);
            Assert.All(ClubManager.Clubs, club =>
            {
                // Each club needs at least 20 players who are not goalies, and at least one
                // goalie.
                Assert.True(club.Players.Count(p => p.Position != ClubPlayer.PositionType.Goalie) >= 20, club.Name);
                Assert.Contains(club.Players, p => p.Position == ClubPlayer.PositionType.Goalie);
            });
            // In each named camera setting, the far plane must lie beyond a positive near plane,
            // and the position must differ from the look-at point.
            foreach (string camera in new[] { "_CLOSE_baseline", "baseline", "_CELEB", "replay" })
            {
                CameraSettings settings = (CameraSettings)Tweaker.LoadSettings(camera, typeof(CameraSettings));
                Assert.True(settings.FarPlane > settings.NearPlane && settings.NearPlane > 0 && settings.Position != settings.LookAt, camera);
            }
        }
    }
}
