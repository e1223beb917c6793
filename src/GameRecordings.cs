/*
 * Records recent gameplay into a ring buffer of snapshots and replays it. Each Frame captures
 * every actor's transform, bone pose and physics primitive state, plus the ball's position and
 * velocity and the fan cheer time; Play writes them back. Reel holds 1080 preallocated frames
 * addressed by Start and End. The static GameRecorder calls RecordFrame once per game frame while
 * recording; during a replay it moves a cursor with PreviousFrame and NextFrame and shows the
 * frame under it. EndPlayback returns to recording and redisplays the last complete frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    public class Frame
    {
        PlayerFrame[] m_PlayerFrame;
        BallFrame m_BallFrame;

        float m_TimeStamp;

        float fanCheerTime;

        public Frame()
        {
            // Room for 12 actors; Record and Play walk ActorManager.AllActors, which must hold no
            // more than that and keep the same order so each slot returns to the actor it came
            // from.
            m_PlayerFrame = new PlayerFrame[12];
            for(int i = 0; i < m_PlayerFrame.Length; i++)
            {
                m_PlayerFrame[i] = new PlayerFrame();
            }

            m_BallFrame = new BallFrame();
        }

        public float TimeStamp
        {
            get
            {
                return m_TimeStamp;
            }
        }

        public void Record()
        {
            int i = 0;
            foreach (Actor ch in ActorManager.AllActors)
            {
                m_PlayerFrame[i++].Record(ch);
            }
            i = 0;

            m_BallFrame.Record();

            m_TimeStamp = MainGame.GameTimeStamp;

            fanCheerTime = Fan.CheerTime;
        }

        public void Play()
        {
            int i = 0;
            foreach (Actor ch in ActorManager.AllActors)
            {
                m_PlayerFrame[i++].Play(ch);
            }
            i = 0;

            m_BallFrame.Play();

            Fan.CheerTime = fanCheerTime;
        }

        private class PlayerFrame
        {
            /// <summary>
            /// Fixed sizes per actor: at most 28 bone transforms and 20 physics primitives fit.
            /// </summary>
            string[] Billboards = new string[4];
            Matrix[] BoneTransforms = new Matrix[28];
            bool[] ActivePrimitives = new bool[20], CollidingPrimitives = new bool[20];
            float[] PrimitiveRadiuses = new float[20];
            Matrix Matrix = new Matrix();
            bool BallReceiveNote;
            internal void Record(Actor pl)
            {
                Matrix = pl.Matrix;
                pl.CNS.AnimationPlayer.GetWorldTransforms().CopyTo(BoneTransforms, 0);

                for (int i = 0; i < pl.Physics.PrimitiveList.Count; i++)
                {
                    ActivePrimitives[i] = pl.Physics.PrimitiveList[i].Active;
                    CollidingPrimitives[i] = pl.Physics.PrimitiveList[i].Colliding;
                    PrimitiveRadiuses[i] = pl.Physics.PrimitiveList[i].Radius;
                }

                BallReceiveNote = pl.AnimationPlayer.CurrentAnimationInstance.BallReceive;
            }

            internal void Play(Actor pl)
            {
                pl.Matrix = Matrix;
                pl.CNS.AnimationPlayer.SetAnimation(BoneTransforms);
                pl.AnimationPlayer.CurrentAnimationInstance.BallReceive = BallReceiveNote;

                // Primitive positions are recomputed from the restored matrix and pose before the
                // active, colliding and radius values are copied back.
                pl.Physics.UpdatePrimitivePositions();

                for (int i = 0; i < pl.Physics.PrimitiveList.Count; i++)
                {
                    pl.Physics.PrimitiveList[i].Active = ActivePrimitives[i];
                    pl.Physics.PrimitiveList[i].Colliding = CollidingPrimitives[i];
                    pl.Physics.PrimitiveList[i].Radius = PrimitiveRadiuses[i];
                }
            }
        }

        private class BallFrame
        {
            Vector3 Position = new Vector3();
            Vector3 Velocity = new Vector3();
            public void Record()
            {
                Position = Ball.Position;
                Velocity = Ball.Velocity;
            }
            public void Play()
            {
                Ball.Position = Position;
                Ball.Velocity = Velocity;
            }
        }
    }


    public class Reel
    {
        /// <summary>
        /// 1080 slots; because End meeting Start pushes Start forward, at most 1079 frames are held
        /// at once.
        /// </summary>
        public const int MAX_FRAMES = 1080;
        public Frame[] Frames;

        /// <summary>
        /// Start is the oldest recorded slot and End the slot the next frame will be written to.
        /// </summary>
        public int Start, End;

        public Reel()
        {
            Frames = new Frame[MAX_FRAMES];
            for (int i = 0; i < Frames.Length; i++)
            {
                Frames[i] = new Frame();
            }
        }

        public int NumFrames
        {
            get
            {
                // E.g. after wrapping with Start 5 and End 4, VirtualStart is 5 - 1080 = -1075 and
                // NumFrames is 4 + 1075 = 1079.
                return End - VirtualStart;
            }
        }

        public int VirtualEnd
        {
            get
            {
                // When wrapped, End is moved past Start so indices from Start up to VirtualEnd - 1
                // rise without a jump.
                if (End < Start)
                {
                    return End + MAX_FRAMES;
                }
                return End;
            }
        }

        public int VirtualStart
        {
            get
            {
                // When wrapped, Start is moved below zero instead, so End - VirtualStart gives the
                // frame count.
                if (Start > End)
                {
                    return Start - MAX_FRAMES;
                }
                return Start;
            }
        }
    }

    public class GameRecorder
    {
        static Reel m_Reel;
        public static bool IsRecording = true, IsPlayingBack = false;

        static int m_CurFrameIndex;

        public static void RecordFrame()
        {
            // During playback recording is skipped silently, so the throw below fires only when
            // recording has been switched off.
            if(IsPlayingBack)
            {
                return;
            }
            if (!IsRecording || IsPlayingBack)
            {
                throw new Exception("Recording Frame not in Recording mode!!!");
            }
            // The reel is created on the first recorded frame; Reel is null until then, and only
            // EndPlayback checks for that.
            if(m_Reel == null)
            {
                m_Reel = new Reel();
            }

            // Overwrites the preallocated frame at End, then advances End modulo 1080.
            Reel.Frames[Reel.End].Record();

            Reel.End++;
            Reel.End %= Reel.MAX_FRAMES;

            // move the start up if the recording has gone back to the start
            if (Reel.End == Reel.Start)
            {
                Reel.Start++;
                Reel.Start %= Reel.MAX_FRAMES;
            }

            // cur frame index always becomes the most recent recorded frame
            m_CurFrameIndex = Reel.End;
        }

        public static Reel Reel
        {
            get
            {
                return m_Reel; 
            }
        }

        public static int CurrentFrameIndex
        {
            get
            {
                // Offset of the cursor from the oldest frame, using the unwrapped start when the
                // cursor lies before End.
                if (m_CurFrameIndex >= Reel.End)
                {
                    return m_CurFrameIndex - Reel.Start;
                }
                else
                {
                    return m_CurFrameIndex - Reel.VirtualStart;
                }
            }
        }

        public static Frame CurrentFrame
        {
            get
            {
                // m_CurFrameIndex is a raw slot in Frames, not an offset from Start.
                return Reel.Frames[m_CurFrameIndex];
            }
        }

        public static void EndPlayback()
        {
            if (Reel == null) return;
            IsPlayingBack = false;
            IsRecording = true;

            // start with the last complete frame after ending a playback
            m_CurFrameIndex = Reel.End - 1;
            // End - 1 is the newest recorded slot; when End is 0 it wraps to 1079.
            while (m_CurFrameIndex < 0)
            {
                m_CurFrameIndex += Reel.MAX_FRAMES;
            }

            // show the last complete frame, so the last incomplete frame isn't shown
            if (Reel.NumFrames > 0)
                ShowRecordedFrame();
        }

        public static void ShowRecordedFrame()
        {
            Reel.Frames[m_CurFrameIndex].Play();
        }

        public static void PreviousFrame(int num)
        {
            m_CurFrameIndex -= num;

            // Clamps to the oldest frame, which can be negative when wrapped, then wraps negatives
            // back into 0 to 1079. E.g. cursor 100, Start 500, End 100: VirtualStart is -580,
            // stepping back 540 gives -440, which becomes 640.
            while (m_CurFrameIndex < Reel.VirtualStart)
            {
                m_CurFrameIndex = Reel.VirtualStart;
            }
            while (m_CurFrameIndex < 0)
            {
                m_CurFrameIndex += Reel.MAX_FRAMES;
            }

            ShowRecordedFrame();
        }

        /// <summary>
        /// Number of advanced frames after which a replay ends on its own.
        /// </summary>
        const int MAX_PLAYBACK = 240;
        public static float m_FrameFraction = 0.0f;
        public static bool FrameUpdated = false;

        static int m_PlaybackFrameCount = -1;
        public static void StartReplay()
        {
            IsPlayingBack = true;
            m_PlaybackFrameCount = 0;
            // Rewinds 540 frames, or to the oldest frame if fewer are recorded.
            PreviousFrame(540);
        }

        public static void NextFrame(float fraction)
        {
            // Accumulates fractional speed: with 0.5 per call the cursor moves one frame every
            // second call, and FrameUpdated is true only on those calls.
            m_FrameFraction += fraction;

            int extraFrames = (int)m_FrameFraction;
            m_FrameFraction -= extraFrames;

            if (extraFrames >= 1)
            {
                FrameUpdated = true;
            }
            else
            {
                FrameUpdated = false;
            }

            m_CurFrameIndex += extraFrames;

            // Never moves past the newest recorded frame; the index is wrapped back into the
            // buffer below.
            m_CurFrameIndex = Math.Min(Reel.VirtualEnd - 1, m_CurFrameIndex);
            if (IsPlayingBack)
            {
                m_PlaybackFrameCount += extraFrames;
                // The replay ends when the advanced-frame count equals MAX_PLAYBACK or when any
                // pad presses A, B, Start or the right trigger.
                if (m_PlaybackFrameCount == MAX_PLAYBACK || PadManager.AllPads.JustPressedButton(Buttons.A)||
                    PadManager.AllPads.JustPressedButton(Buttons.B) || PadManager.AllPads.JustPressedButton(Buttons.Start) ||
                    PadManager.AllPads.JustPressedButton(Buttons.RightTrigger))
                {
                    GamePlay.Get().EndReplay();
                }
            }
            m_CurFrameIndex %= Reel.MAX_FRAMES;

            ShowRecordedFrame();
        }
    }
}
