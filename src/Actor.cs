using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    // The actor is essentially a glorified character controller, and must be supplied with commands from either a human or the AI.
    public class Actor : Entity
    {
        public ClubPlayer ClubPlayer;	//Reference back to the owning object.
        public AnimationPlayer AnimationPlayer
        {
            get { return CNS.AnimationPlayer; }
        }

        public Team MyTeam;                 //Player/Goalie/CPU goes here.
        public Team OtherTeam;				//CPU goes here.
        public int Role = 0;				//0 = GK, 1 = LW, 2 = RW, 3 = LD, 4 = RD, 5 = C

        public float GotBallTimeStamp = 0;
        public float BallInterp = 0;        //This will serve as our ball position filter for rendering.

        public Brain Brain
        {
            get { return m_Brain; }
            set { m_Brain = value; }
        }
        public CNS CNS
        {
            get { return m_CNS; }
            set { m_CNS = value; }
        }
        public ActorPhysics Physics
        {
            get { return m_Physics; }
        }

        private CNS m_CNS;
        private Brain m_Brain;
        private ActorPhysics m_Physics;

        public bool IsGoalie
        {
            get { return Role == 0; }
        }

        public float HPPercentage
        {
            get { return Math.Max(0, (float)CurrentHP / (float)MaxHP); }
        }

        public bool IsEasyAI { get { return MyTeam.IsEasyAI; } }
        public bool IsHardAI { get { return MyTeam.IsHardAI; } }
        public float Height = 0f;   // This is the height ratio of the actor.

        string m_Name;          //The display name for the in-game character.
        public int ID = -1;

        public int MaxHP = 50;     //Self explanatory
        public int CurrentHP = 50; //Self explanatory

        public int MaxDodges = 3;
        public int DodgesLeft = 3;

        private string m_StatusLabel;   //When the character gets a new special state, this message is printed out in speech bubble.
        public float m_StatusLabelTimeLeft = 0;
        public int DoHitEffect = 0;

        public bool Visible = true;

        public string[] LabelStrings = null;

        public string Name2 = "Worker Drone";

        public bool IsHuman = false;    //Useful for conditions where a player gets to move themselves around a bit more.

        public float CanGetBallTime = 0;    //Used to keep track of the game's timestamp and make sure that we're not attempting to act before the enabled time.

        public bool FightMode = false;
        // When a player gets into a fight, the stick falls to the ground.
        // We record the transform of that stick here.
        Matrix fightStick = Matrix.Identity;

        public bool NeedLineChange = false;
        public ClubPlayer LineChangePlayer = null;

        // Constructor.  Use this.
        public Actor(string Name, int role)
        {
            Role = role;
            m_Name = Name;
            m_Brain = new PRIRATIX.Brain(this);
            m_CNS = new PRIRATIX.CNS(this);
            m_Physics = new PRIRATIX.ActorPhysics(this);
            this.Matrix = Matrix.Identity;

            if (IsGoalie == true)
            {
                AnimationPlayer.IsGoalie = true;
            }
        }

        static int[] m_WireFrameIgnoreList = new int[0];

        public static float HEIGHT_RATIO = 0.0f;

        // Moves the actor to a new position and resets the CNS and Brain.
        public void Teleport(Vector3 newPosition)
        {
            Teleport(newPosition, 0);
        }

        public void Teleport(float x, float z)
        {
            Teleport(new Vector3(x, 0, z), 0);
        }

        public void Teleport(Vector3 newPosition, float facingHeading)
        {
            this.Velocity = Vector3.Zero;
            this.Position = newPosition;
            m_CNS.Reset();
            m_Brain.Reset();
        }

        //Should we route calls to the controller make into VirtualPad calls?
        public bool IsHumanControlled()
        {
            return IsHuman;
        }

        public VirtualPad Pad
        {
            get { return m_Brain.State.Pad; }
        }

        public void PreUpdate()
        {
            this.Brain.State.PreUpdate();
        }

        public void SetStatusLabelTime(string label, float time)
        {
            m_StatusLabel = label;
            m_StatusLabelTimeLeft = time;
        }

        public string StatusLabel
        {
            get { return m_StatusLabel; }
            set
            {
                m_StatusLabel = value;
                m_StatusLabelTimeLeft = 2.0f;
            }
        }


        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public void UpdateLabelStrings()
        {
        }

        public void Update()
        {
            m_Brain.Update();
            m_CNS.Update();
        }

        // Records the current transform of the stick so it can fall to the ground.
        public void StickFall()
        {
            fightStick = AnimationPlayer.GetWorldTransforms()[20];
        }

        public void UpdateStickFall()
        {
            Vector3 pos = fightStick.Translation;
            if (pos.Y > 0.04f)
            {
                pos.Y -= 0.03f;
            }

            if (fightStick.Right.Y > 0.03f ||
                fightStick.Right.Y < -0.03f)
            {
                Vector3 right = fightStick.Right;
                right = PRIRATIX.PRIRATIXMath.SafeNormalize(right);
                if (right.Y > 0.0f)
                {
                    right.Y -= 0.01f;
                }
                else
                {
                    right.Y += 0.01f;
                }
                fightStick.Right = right;
                fightStick.Up = Vector3.Cross(right, fightStick.Forward);
                fightStick.Forward = Vector3.Cross(fightStick.Up, right);
            }
            fightStick.Translation = pos;

            Matrix[] worldTransforms = AnimationPlayer.GetWorldTransforms();
            worldTransforms[20] = fightStick;
        }


        public bool CanGetBall()
        {
            if (MainGame.GameTimeStamp > CanGetBallTime && Ball.GoalPhysics == false && 
                GamePlay.Get().FaceOffMode == false)
            {
                return true;
            }
            return false;
        }

        // Returns the position of the stick's blade.
        public Vector3 StickPosition
        {
            get
            {
                Matrix transform = AnimationPlayer.GetWorldTransforms()[20];

                return transform.Translation + transform.Right * 1.1f; //1.1f is the length of the blade;
            }
        }

        public bool HasBall
        {
            get { return (Ball.Owner == this); }
        }

        public void RemoveButtonFromQueue()
        {
            m_Brain.State.Pad.RemoveButtonFromQueue();
        }



        public void SetYPos(float y)
        {
            m_Matrix.M42 = y;
        }

        public void DrawBones()
        {
            // Do not draw bones if we're in screenshot mode!
            if (DebugToggles.Get().ScreenShotMode == true)
            {
                return;
            }



            Matrix[] worldXforms = this.CNS.AnimationPlayer.GetWorldTransforms();
            Matrix[] boneXforms = this.CNS.AnimationPlayer.GetBoneTransforms();

            float index = Tweaker.UpdateValue("selectedBone", "indexB", 1.0f, 1.0f);

            for (int i = 0; i < worldXforms.Length; i++)
            {
                bool ignore = false;
                foreach (int ignoredBone in m_WireFrameIgnoreList)
                {
                    if (ignoredBone == i)
                    {
                        ignore = true;
                        break;
                    }
                }

                if (ignore == true)
                {
                    continue;
                }

                DebugLines.DebugSphere(worldXforms[i].Translation, 0.02f, Color.Yellow);

                float power = 0.23f;
                if (i == index)
                {
                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + boneXforms[i].Right * power, Color.LightPink);
                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + boneXforms[i].Up * power, Color.LightGreen);
                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + boneXforms[i].Forward * power, Color.LightBlue);

                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + worldXforms[i].Right * power, Color.Red);
                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + worldXforms[i].Up * power, Color.Green);
                    DebugLines.Add(worldXforms[i].Translation, worldXforms[i].Translation + worldXforms[i].Forward * power, Color.Blue);
                }
            }
        }

        public PlayerStats Stats
        {
            get { return ClubPlayer.GameStats; }
        }



        // 0 - 40 skill is considered bad, 40 - 70 skill is considered normal, and 70-100 is considered
        // to be way overpowered.  We use this function to normalize (40, 70) (70, 100) into (0.0f, 0.5f) (0.5f, 1.0f)
        // Then we multiply the skill against the Clubplayer's Energy, which falls from 1.0f to 0.0f every time the
        // player does something to expend energy.  Thus a lazy player could end up as being completely ineffective at
        // his job.
        public float NormSkill(ClubPlayer.Skills skill)
        {
            return PRIRATIXMath.NormalizeFloat(ClubPlayer.GetSkill(skill), 40, 100) * (0.10f + (0.90f * PRIRATIXMath.NormalizeFloat(Energy, 0f, 0.6f)));
        }

        public float Energy
        {
            get
            {
                if (Options.Fatigue == false)
                {
                    return 1.0f;
                }
                if (IsGoalie == true)
                {
                    return 1.0f;
                }
                return ClubPlayer.Energy;
            }
            set
            {
                ClubPlayer.Energy = MathHelper.Clamp(value, 0.0f, 1.0f);
            }
        }

        public XBoxPad GetPad()
        {
            if (Brain.State is PRIRATIX.BrainState.PadControlled)
            {
                return (Brain.State as PRIRATIX.BrainState.PadControlled).Pad as PRIRATIX.XBoxPad;
            }
            else if (Brain.State is PRIRATIX.BrainState.FightPad)
            {
                return (Brain.State as PRIRATIX.BrainState.FightPad).Pad as PRIRATIX.XBoxPad;
            }
            return null;
        }

        public float CanBodyCheckTimestamp = 0;

        public void PerformLineChange()
        {
            if (NeedLineChange == false)
            {
                return;
            }
            NeedLineChange = false;
            ClubPlayer = LineChangePlayer;



            ActorManager.NeedTextures = true;
            LineChangePlayer = null;
        }
    }

    /// <summary>
    /// The values of Actor.Role.
    /// </summary>
    public static class ActorRole
    {
        public const int WingL = 1, WingR = 2, DefenderL = 3, DefenderR = 4, Center = 5;
    }
}
