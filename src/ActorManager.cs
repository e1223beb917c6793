/*
 * Loads the skater and goalie models, keeps a fixed array of twelve actors, and renders them with
 * per-player kit textures. LoadContent runs first: it sorts each model's meshes into opaque and
 * transparent lists, gives every opaque mesh a normal map and captures the skinning data. Init or
 * InitForMenu fills AllActors; Init sets NeedTextures so that PreDraw paints shirts, shorts,
 * gloves and helmets into render targets through CreateTextures before Draw uses them. Each frame
 * Update advances and collides the actors and rebuilds their skin transforms, which Draw and
 * DrawTransparent read as bone palettes, and DrawPlayerExtras overlays names, fatigue bars and
 * controller arrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using Microsoft.Xna.Framework.Audio;
using SkinnedModel;


namespace PRIRATIX
{
    /// <summary>
    /// Almost everything here is static, so the class acts as one shared manager; only the two
    /// label fields and DrawStatusLabel are instance members.
    /// </summary>
    public class ActorManager
    {
        /// <summary>
        /// Slots 0–5 are the first team and 6–11 the second (index / ACTORS_PER_TEAM), and Draw
        /// depends on this order to pick per-team textures. In menu mode only slot 0 is filled and
        /// the rest are null.
        /// </summary>
        public static Actor[] AllActors = new Actor[MAX_NUM_ACTORS];
        public const int MAX_NUM_ACTORS = 12;
        /// <summary>
        /// Used both to split AllActors into teams and as the per-team loop count in
        /// CreateTextures.
        /// </summary>
        public const int ACTORS_PER_TEAM = 6;

        /// <summary>
        /// Skater and goalie models, each split into mesh lists by LoadContent.
        /// </summary>
        static Model Model;
        static Model GoalieModel;
        static Effect m_Effect;
        static Effect m_ShadowEffect;
        static Effect m_TransParentEffect;
        /// <summary>
        /// Taken from the skater model's Tag in LoadContent, where its root bind pose is also
        /// scaled.
        /// </summary>
        public static SkinningData SkinningData;
        public static Dictionary<string, int> BoneNameMap;
        /// <summary>
        /// Maps each bone index to itself, built once by InitBoneMap.
        /// </summary>
        public static int[] BoneMap;
        static ModelMesh m_GoalieShirtMesh;
        public static ModelMesh m_ShirtMesh;
        static ModelMesh m_SkinMesh;
		static ModelMesh m_GoalieSkinMesh;
        public static ModelMesh m_ShortsMesh;
        public static ModelMesh m_GoalieShortsMesh;
        static ModelMesh m_GoalieStickMesh;
        static ModelMesh m_GoalieStickNetMesh;
        static ModelMesh m_GloveMesh;
        public static ModelMesh m_HelmetMesh;
        static EffectParameter m_NormalMapParameter;

        /// <summary>
        /// Turns the goalie model half a turn about Y and lowers it 0.745 units; both draw passes
        /// use it as the shader offset for goalies.
        /// </summary>
        static Matrix m_GoalieOffset;
        /// <summary>
        /// While the goalie stick or stick net is drawn, this replaces the goalie offset rather
        /// than combining with it, and the goalie offset is set back right afterwards.
        /// </summary>
        static Matrix m_GoalieStickOffset;

        /// <summary>
        /// Team colours and logo for the single preview shirt built by CreateTexturesForMenu.
        /// </summary>
        public static Color MenuEditTeamColor1;
        public static Color MenuEditTeamColor2;
        public static Texture2D MenuEditLogo;

        /// <summary>
        /// Per-actor shirt texture read by Draw; once textures are built, each entry refers to the
        /// matching m_ShirtRenderTargets entry.
        /// </summary>
        public static Texture2D[] m_ShirtTexture = new Texture2D[MAX_NUM_ACTORS];

		/// <summary>
		/// Filled once in LoadContent from the skater model: Vizor and StickNet go to the
		/// transparent list, every other mesh to the opaque list.
		/// </summary>
		static List<ModelMesh> m_OpaqueMeshes = new List<ModelMesh>();
		static List<ModelMesh> m_TransparentMeshes = new List<ModelMesh>();
		/// <summary>
		/// Same split for the goalie model, kept apart so each actor draws only its own model's
		/// meshes.
		/// </summary>
		static List<ModelMesh> m_GoalieOpaqueMeshes = new List<ModelMesh>();
		static List<ModelMesh> m_GoalieTransparentMeshes = new List<ModelMesh>();
		static Texture2D m_LightSkinTexture;
		static Texture2D m_DarkSkinTexture;
	
        // I would love to move this to be part of actor
		static Texture2D[] m_SkinTextures = new Texture2D[MAX_NUM_ACTORS];

		/// <summary>
		/// Created on first use and then reused by every later texture build. There is one shirt
		/// per actor, while the shorts, helmet and glove targets below have one per team, indexed 0
		/// or 1.
		/// </summary>
		static RenderTarget2D[] m_ShirtRenderTargets = new RenderTarget2D[MAX_NUM_ACTORS];
        public static RenderTarget2D[] m_ShortsRenderTargets = new RenderTarget2D[2];
        public static RenderTarget2D[] m_HelmetRenderTargets = new RenderTarget2D[2];
        static RenderTarget2D[] m_GloveRenderTargets = new RenderTarget2D[2];
		/// <summary>
		/// Keyed by mesh instance, so same-named meshes in the skater and goalie models get
		/// separate entries. LoadContent gives every opaque mesh an entry, so the lookup in Draw
		/// finds one.
		/// </summary>
		static Dictionary<ModelMesh, Texture2D> m_NormalMaps = new Dictionary<ModelMesh, Texture2D>();

		/// <summary>
		/// Read as pairs: an even index holds a mesh name and the following index the normal-map
		/// texture for that mesh.
		/// </summary>
		static string[] m_NormalMapMaps = new string[] {"Vizor", "vizorNormal", "Stick", "skinNormal", "Shirt", "shirtNormal2",
			"Shirt1", "shirtNormal2", "Shorts", "shortNormal", "Shorts1", "shortNormal", "Skin", "skinNormal",
			"Glove", "gloveNormal", "Glove1", "gloveNormal", "Shoes", "shoesNormal", "Shoes1", "shoesNormal",
			"Vizor", "vizorNormal", "ChinStrap", "vizorNormal", "HelmetandChinStrap", "helmNormal"};

        /// <summary>
        /// Set by Init and cleared at the start of CreateTextures, so kit textures are rebuilt
        /// once, on the first PreDraw after a new roster.
        /// </summary>
        public static bool NeedTextures = false;
        /// <summary>
        /// Checked by PreDrawForMenu and cleared by CreateTexturesForMenu.
        /// </summary>
        public static bool NeedTextureForMenu = false;

        /// <summary>
        /// Built by the static initializer, as is the colour effect below, so the graphics device
        /// and content cache must be ready before ActorManager is first touched.
        /// </summary>
        static SpriteBatch m_SpriteBatch = new SpriteBatch(Graphics.GFXDevice);
        static Effect m_CustomColorEffect = ContentCacher.GetEffect("Shaders/customColor");


        public static bool ShowScoutingLabels = false;

        /// <summary>
        /// Must run once, before any drawing or Init. A second call would add the same meshes to
        /// m_NormalMaps again, and Dictionary.Add throws on a duplicate key.
        /// </summary>
        static public void LoadContent()
        {
            Model = ContentCacher.GetModel("../Animation/baseModel");
            GoalieModel = ContentCacher.GetModel("../Animation/baseGoalie");
            m_Effect = ContentCacher.GetEffect("Shaders//SkinnedModel");
            // Kept so Draw can set the normal map for each mesh without looking the parameter up
            // again.
            m_NormalMapParameter = m_Effect.Parameters["NormalMap"];
            
            Tweaker.AddEffectParameter("effectTweak", "AmbientLightColor", m_Effect);
            Tweaker.AddEffectParameter("effectTweak", "LightColor", m_Effect);
            Tweaker.AddEffectParameter("effectTweak", "Shininess", m_Effect);

            
            m_ShadowEffect = ContentCacher.GetEffect("Shaders//SkinnedShadow");
            m_TransParentEffect = ContentCacher.GetEffect("Shaders//SkinnedTransparent");

            EffectPool.RegisterCommonVariables(m_Effect);
            EffectPool.RegisterCommonVariables(m_ShadowEffect);
            EffectPool.RegisterCommonVariables(m_TransParentEffect);

            m_DarkSkinTexture = ContentCacher.GetTexture("skinDiffuseBlack");
            
            foreach (ModelMesh mesh in Model.Meshes)
            {
                // These two meshes are drawn only in the transparent pass of DrawTransparent and
                // receive no normal map.
                if (mesh.Name == "Vizor" || mesh.Name == "StickNet")
                {
                    m_TransparentMeshes.Add(mesh);
                }
                else
                {
					m_OpaqueMeshes.Add(mesh);

					// Scans every name/texture pair. A mesh with no match falls back to
					// blankNormal below, so every opaque mesh ends up with exactly one entry.
					for (int i = 0; i < m_NormalMapMaps.Length; i += 2)
					{
						if (mesh.Name == m_NormalMapMaps[i])
						{
							m_NormalMaps.Add(mesh, ContentCacher.GetTexture(m_NormalMapMaps[i + 1]));
						}
					}

					if (!m_NormalMaps.ContainsKey(mesh))
					{
						m_NormalMaps.Add(mesh, ContentCacher.GetTexture("blankNormal"));
					}

                }

                // The light skin is the Skin mesh's own material texture, read from its first
                // effect before any kit textures replace it at draw time.
                if (mesh.Name == "Skin")
                {
                    m_SkinMesh = mesh;
                    m_LightSkinTexture = mesh.Effects[0].Parameters["Texture"].GetValueTexture2D();
                }
                if (mesh.Name == "Shirt")
                {
                    m_ShirtMesh = mesh;
                }
                if (mesh.Name == "Shorts")
                {
                    m_ShortsMesh = mesh;
                }
                if (mesh.Name == "Glove")
                {
                    m_GloveMesh = mesh;
                }
                // Matched by prefix; Draw gives this mesh the team helmet target.
                if (mesh.Name.StartsWith("Helmetan"))
                {
                    m_HelmetMesh = mesh;
                }
            }

            // Goalie meshes go into their own lists but share m_NormalMaps. The goalie model names
            // its kit meshes Shirt1 and Shorts1.
            foreach (ModelMesh mesh in GoalieModel.Meshes)
            {
                if (mesh.Name == "Vizor" || mesh.Name == "StickNet")
                {
                    m_GoalieTransparentMeshes.Add(mesh);

                    // Kept so DrawTransparent can switch to the stick offset while drawing the
                    // net.
                    if (mesh.Name == "StickNet")
                    {
                        m_GoalieStickNetMesh = mesh;
                    }
                }
                else
                {
                    m_GoalieOpaqueMeshes.Add(mesh);

					for (int i = 0; i < m_NormalMapMaps.Length; i += 2)
					{
						if (mesh.Name == m_NormalMapMaps[i])
						{
							m_NormalMaps.Add(mesh, ContentCacher.GetTexture(m_NormalMapMaps[i + 1]));
						}
					}

					if (!m_NormalMaps.ContainsKey(mesh))
					{
						m_NormalMaps.Add(mesh, ContentCacher.GetTexture("blankNormal"));
					}

                }

                if (mesh.Name == "Skin")
                {
                    m_GoalieSkinMesh = mesh;
                }
                if (mesh.Name == "Shirt1")
                {
                    m_GoalieShirtMesh = mesh;
                }
                // Kept so both draw passes switch to m_GoalieStickOffset for this mesh only.
                if (mesh.Name == "Stick")
                {
                    m_GoalieStickMesh = mesh;
                }
                if (mesh.Name == "Shorts1")
                {
                    m_GoalieShortsMesh = mesh;
                }
            }

            m_SkinTextures[0] = m_LightSkinTexture;


            m_GoalieOffset = Matrix.CreateRotationY(MathHelper.Pi);
            m_GoalieOffset.Translation = new Vector3(0, -.745f, 0);

            // Quarter turn about X, used in place of the goalie offset for the stick and net.
            m_GoalieStickOffset = Matrix.CreateRotationX(-MathHelper.PiOver2);


            // The skater model's Tag is an object array holding the skinning data at index 0 and
            // the bone-name map at index 1. The goalie model's Tag is not read, so both models use
            // this skeleton data.
            object[] modelTag = Model.Tag as object[];
            SkinningData = modelTag[0] as SkinningData;
            BoneNameMap = modelTag[1] as Dictionary<string, int>;

            // Applied to the stored bind pose itself, so calling LoadContent again would compound
            // the scale.
            SkinningData.BindPose[0] = SkinningData.BindPose[0] * Matrix.CreateScale(100f);
            // Runs last because it reads the SkinningData assigned just above.
            InitBoneMap();
        }

        /// <summary>
        /// Builds the preview kit for the menu actor only: one shirt in slot 0 with the placeholder
        /// number 99 and the name LASTNAME, plus team-0 shorts, glove and helmet targets. The
        /// layout constants match CreateTextures, since centerX + 43 is 343 and the logo centre is
        /// 165.
        /// </summary>
        public static void CreateTexturesForMenu()
        {
            NeedTextureForMenu = false;
            PresentationParameters pp = Graphics.GFXDevice.PresentationParameters;
            Texture2D baseTex = ContentCacher.GetTexture("shirtColor1mask");
            Texture2D textTex;
            RenderTarget2D R;
            
            SpriteBatch sb = new SpriteBatch(Graphics.GFXDevice);
            Effect customColor;
            String tempString;
            Vector2 stringS;
            int actorNum = 0;
            float centerX = 300;

            float logoCenterX = 165;
         

            customColor = ContentCacher.GetEffect("Shaders/customColor");
            // The second mask is bound to texture slot 1 because SpriteBatch binds only the
            // texture it draws, to slot 0.
            Graphics.GFXDevice.Textures[1] = ContentCacher.GetTexture("shirtColor2mask");
            customColor.Parameters["Color1"].SetValue(ActorManager.MenuEditTeamColor1.ToVector4());
            customColor.Parameters["Color2"].SetValue(ActorManager.MenuEditTeamColor2.ToVector4());

            Color color1 = MenuEditTeamColor1;
            Color color2 = MenuEditTeamColor2;

            // Both loops run once, leaving actorNum at 0 for the single shirt and p at 0 for the
            // team-0 accessory targets.
            for (int p = 0; p < 1; p++)
            {
                baseTex = ContentCacher.GetTexture("shirtColor1mask");
                Graphics.GFXDevice.Textures[1] = ContentCacher.GetTexture("shirtColor2mask");
                textTex = ActorManager.MenuEditLogo;
                for (int j = 0; j < 1; j++)
                {

                    if (ActorManager.m_ShirtRenderTargets[actorNum] == null)
                    {
                        // The target copies the mask's size and format and asks for mipmaps, so
                        // the painted shirt can be sampled like the source texture.
                        ActorManager.m_ShirtRenderTargets[actorNum] = new RenderTarget2D(Graphics.GFXDevice, baseTex.Width, baseTex.Height, true, baseTex.Format, pp.DepthStencilFormat);
                    }
                    
                    R = ActorManager.m_ShirtRenderTargets[actorNum];
                    Graphics.GFXDevice.SetRenderTarget(R);
                    // The first batch fills the whole shirt from the masks through the colour
                    // effect with Opaque blending, overwriting whatever the target held. The
                    // second Begin uses default alpha blending to lay the number, name and logo on
                    // top.
                    sb.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, customColor);
                    sb.Draw(baseTex, new Rectangle(0, 0, baseTex.Width, baseTex.Height), Color.White);
                    sb.End();
                    sb.Begin();

                    // Clamp(99, 0, 99) always yields 99.
                    tempString = MathHelper.Clamp(99, 0, 99).ToString();
                    stringS = GameScreen.NumberFont.MeasureString(tempString) / 2;

                    // j is always 0 here, so the scale stays 1.
                    float expand = 1.3f;
                    if (j == 0)
                    {
                        expand = 1.0f;
                    }
                    
                    sb.DrawString(GameScreen.NumberFont, tempString, new Vector2(centerX+43, 379), color2, 0.0f, stringS, expand, SpriteEffects.None, 0.0f);

                    tempString = "LASTNAME";
                    stringS = GameScreen.JerseyFont.MeasureString(tempString) / 2;

                    float myX = 1.0f;
                    float width = 40;
                    if (j == 0) width = 35;
                    // stringS is half the text size, so names wider than twice width pixels are
                    // squeezed horizontally. For example, a half width of 70 against 35 gives an X
                    // scale of 0.5.
                    if (stringS.X > width)
                    {
                        myX = width/ stringS.X;
                    }


                    sb.DrawString(GameScreen.JerseyFont, tempString, new Vector2(centerX + 43, 301), color2, 0.0f,
                                      stringS, new Vector2(myX, 1.0f), SpriteEffects.None, 0.0f);



                    // Fits the logo's longer side to a half size of 75 and draws it at twice that
                    // around (165, 165), using integer division. For example, a 200×100 logo gives
                    // w 75 and h 37, so it lands in a 150×74 rectangle at (90, 128).
                    int w = 75;
                    int h = (w * textTex.Height) / textTex.Width;
                    if (textTex.Height > textTex.Width)
                    {
                        h = 75;
                        w = (h * textTex.Width) / textTex.Height;
                    }
                    
                    sb.Draw(textTex, new Rectangle((int)(logoCenterX - w), (int)(logoCenterX - h), w * 2, h * 2), Color.White);


                    sb.End();
                    m_ShirtTexture[actorNum] = R;
                    actorNum++;
                }


                // These calls draw with m_CustomColorEffect rather than the local customColor, so
                // they use whatever colours that effect last held.
                ColorMask("shortColor2Mask", "shortColor1Mask", m_ShortsRenderTargets, p);
                ColorMask("gloveColor2Mask", "gloveColor1Mask", m_GloveRenderTargets, p);
                ColorMask("helmColor2Mask", "helmColor1Mask", m_HelmetRenderTargets, p);
              
            }
            // Restores the back buffer, since ColorMask leaves its own target bound.
            Graphics.GFXDevice.SetRenderTarget(null);
            sb.Dispose();
        }


        /// <summary>
        /// Paints one accessory texture for one team into txtArray[teamNumber], creating the target
        /// on first use. It draws the base mask through m_CustomColorEffect with the second mask in
        /// slot 1, using the effect's current Color1 and Color2. The target stays bound when the
        /// method returns.
        /// </summary>
        static void ColorMask(String baseTxtName, String txt2Name, RenderTarget2D[] txtArray, int teamNumber)
        {
            PresentationParameters pp = Graphics.GFXDevice.PresentationParameters;
            Texture2D baseTex = ContentCacher.GetTexture(baseTxtName);
            Graphics.GFXDevice.Textures[1] = ContentCacher.GetTexture(txt2Name);
            if (txtArray[teamNumber] == null)
            {
                txtArray[teamNumber] = new RenderTarget2D(Graphics.GFXDevice, baseTex.Width, baseTex.Height, true, baseTex.Format, pp.DepthStencilFormat);
            }
            Graphics.GFXDevice.SetRenderTarget(txtArray[teamNumber]);
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_CustomColorEffect);
            m_SpriteBatch.Draw(baseTex, new Rectangle(0, 0, baseTex.Width, baseTex.Height), Color.White);
            m_SpriteBatch.End();

        }


        /// <summary>
        /// Paints kit textures for all twelve actors. For each team it draws six shirts with the
        /// player's number, upper-case last name and club logo, then that team's shorts, glove and
        /// helmet. Team 0 is painted in MatchState's home colours and team 1 in the visitor
        /// colours, while the logo comes from each team's own club. It needs the full roster from
        /// Init.
        /// </summary>
        public static void CreateTextures()
        {
            NeedTextures = false;

            PresentationParameters pp = Graphics.GFXDevice.PresentationParameters;
            Texture2D baseTex = ContentCacher.GetTexture("shirtColor1mask");
            Graphics.GFXDevice.Textures[1] = ContentCacher.GetTexture("shirtColor2mask");
            m_CustomColorEffect.Parameters["Color1"].SetValue(MatchState.HomeClub.HomeColor1.ToVector4());
            m_CustomColorEffect.Parameters["Color2"].SetValue(MatchState.HomeClub.HomeColor2.ToVector4());
            Texture2D textTex;
            RenderTarget2D R;

            Color color1 = MatchState.HomeClub.HomeColor1;

            Color color2 = MatchState.HomeClub.HomeColor2;

            int actorNum = 0;
            for (int p = 0; p < 2; p++)
            {
                baseTex = ContentCacher.GetTexture("shirtColor1mask");
                Graphics.GFXDevice.Textures[1] = ContentCacher.GetTexture("shirtColor2mask");

                // The logo comes from the first actor of each team (slot 0 or 6) and is used on
                // all six of that team's shirts.
                textTex = AllActors[actorNum].MyTeam.Club.LogoTexture;

                for (int j = 0; j < ACTORS_PER_TEAM; j++)
                {

                    // The skin choice is stored per actor slot, matching the index Draw uses.
                    if (AllActors[actorNum].ClubPlayer.IsDarkSkinned)
                    {
                        m_SkinTextures[actorNum] = m_DarkSkinTexture;
                    }
                    else
                    {
                        m_SkinTextures[actorNum] = m_LightSkinTexture;
                    }
                    if (m_ShirtRenderTargets[actorNum] == null)
                    {
                        m_ShirtRenderTargets[actorNum] = new RenderTarget2D(Graphics.GFXDevice, baseTex.Width, baseTex.Height, true, baseTex.Format, pp.DepthStencilFormat);
                    }
                    R = m_ShirtRenderTargets[actorNum];

                    Graphics.GFXDevice.SetRenderTarget(R);
                    
                    m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_CustomColorEffect);
                    m_SpriteBatch.Draw(baseTex, new Rectangle(0, 0, baseTex.Width, baseTex.Height), Color.White);
                    m_SpriteBatch.End();
                    m_SpriteBatch.Begin();

                    String tempString = AllActors[actorNum].ClubPlayer.Number.ToString();
                    Vector2 stringS = GameScreen.NumberFont.MeasureString(tempString) / 2;
                    // The first actor of each team (j == 0) gets an unscaled number and a 35-pixel
                    // half-width limit for the name; the others get a 1.3 scale and a limit of 40.
                    float expand = 1.3f;
                    if (j == 0)
                    {
                        expand = 1;
                    }
                    m_SpriteBatch.DrawString(GameScreen.NumberFont, tempString, new Vector2(343, 379), color2, 0.0f, stringS, expand, SpriteEffects.None, 0.0f);

                    tempString = AllActors[actorNum].ClubPlayer.LastName.ToUpper();
                    stringS = GameScreen.JerseyFont.MeasureString(tempString) / 2;

                    float myX = 1.0f;
                    float width = 40;
                    if (j == 0) width = 35;
                    if (stringS.X > width)
                    {
                        myX = width / stringS.X;
                    }


                    m_SpriteBatch.DrawString(GameScreen.JerseyFont, tempString, new Vector2(343, 301), color2, 0.0f,
                                      stringS, new Vector2(myX, 1.0f), SpriteEffects.None, 0.0f);

                    // Same logo fitting as in CreateTexturesForMenu.
                    int w = 75;
                    int h = (w * textTex.Height) / textTex.Width;
                    if (textTex.Height > textTex.Width)
                    {
                        h = 75;
                        w = (h * textTex.Width) / textTex.Height;
                    }
                    
                    m_SpriteBatch.Draw(textTex, new Rectangle(165 - w, 165 - h, w * 2, h * 2), Color.White);
                    m_SpriteBatch.End();


                    m_ShirtTexture[actorNum] = R;
                    actorNum++;
                }
                // Team p's accessories use the colours currently in the effect: home colours when
                // p is 0, visitor colours when p is 1.
                ColorMask("shortColor2Mask", "shortColor1Mask", m_ShortsRenderTargets, p);
                ColorMask("gloveColor2Mask", "gloveColor1Mask", m_GloveRenderTargets, p);
                ColorMask("helmColor2Mask", "helmColor1Mask", m_HelmetRenderTargets, p);

                // Switches to the visitor colours for the second team; after the final pass they
                // are not used again.
                color1 = MatchState.VisitorClub.VisitorColor1;
                color2 = MatchState.VisitorClub.VisitorColor2;
                m_CustomColorEffect.Parameters["Color1"].SetValue(color1.ToVector4());
                m_CustomColorEffect.Parameters["Color2"].SetValue(color2.ToVector4());
            }
            Graphics.GFXDevice.SetRenderTarget(null);
            
        }


        /// <summary>
        /// Fills only slot 0, with a menu actor given actor number 1. Draw and DrawTransparent stop
        /// at the first null slot and so render just this actor, but Update, DrawPlayerExtras and
        /// GetAllHumans expect all twelve. NeedTextures is cleared so PreDraw does not try to build
        /// match kits from the null slots.
        /// </summary>
        public static void InitForMenu()
        {
            AllActors[0] = new Actor("menuPlayer", 1); 
            for (int i = 1; i < AllActors.Length; i++)
            {
                AllActors[i] = null;
            }
            NeedTextures = false;

        }

        /// <summary>
        /// Creates all twelve actors from the first line of each team's club. Index i goes to team
        /// i / 6 with actor number i % 6, so i = 7 is team 1, number 1. Number 0 takes lineUp[5]
        /// and numbers 1–5 take lineUp[0] to lineUp[4], so each line needs at least six players.
        /// </summary>
        static public void Init()
        {
            NeedTextures = true;
            for (int i = 0; i < MAX_NUM_ACTORS; i++)
            {
                int actorNum = i % ACTORS_PER_TEAM;
                int teamNum = i / ACTORS_PER_TEAM;
                Club club = GamePlay.Get().Teams[teamNum].Club;
                List<ClubPlayer> lineUp = club.GetLine(0);

                AllActors[i] = new Actor("player" + i, actorNum);
                AllActors[i].MyTeam = GamePlay.Get().Teams[teamNum];
                // Teams is indexed 0 and 1, so 1 - teamNum picks the opponent.
                AllActors[i].OtherTeam = GamePlay.Get().Teams[(1 - teamNum)];
                if (actorNum == 0)
                    AllActors[i].ClubPlayer = lineUp[ACTORS_PER_TEAM - 1];
                else
                    AllActors[i].ClubPlayer = lineUp[actorNum - 1];
            }

            // Each actor goes into the first null slot of its team's Players array. Slots that are
            // already filled are left alone, and if none is null the actor is not added.
            foreach (Actor actor in ActorManager.AllActors)
            {
                for (int i = 0; i < actor.MyTeam.Players.Length; i++)
                {
                    if (actor.MyTeam.Players[i] == null)
                    {
                        actor.MyTeam.Players[i] = actor;
                        break;
                    }
                }

                // reset the actor's brain
                actor.Brain.Init();
            }
        }

        /// <summary>
        /// Returns a new list on each call, in AllActors order. It calls IsHumanControlled on every
        /// slot, so it needs the full roster.
        /// </summary>
        public static List<Actor> GetAllHumans()
        {
            List<Actor> humans = new List<Actor>();
            foreach (Actor actor in AllActors)
            {
                if (actor.IsHumanControlled())
                {
                    humans.Add(actor);
                }
            }
            return humans;
        }


        /// <summary>
        /// Does nothing once BoneMap is set, so a map assigned elsewhere is kept; otherwise it maps
        /// bone i to i for every bone in the skeleton.
        /// </summary>
        static void InitBoneMap()
        {
            if (BoneMap == null)
            {
                int numBones = SkinningData.SkeletonHierarchy.Count;
                BoneMap = new int[numBones];
                for(int i = 0 ; i < numBones; i++)
                {
                    BoneMap[i] = i;
                }
            }
        }


        int m_LabelAlphaTarget;
        int m_LabelAlpha;

        /// <summary>
        /// Projects a point 1.9 units above the actor and draws the status label centred
        /// horizontally on it, 46 pixels above the projected point (box height 45 plus 1). The
        /// caller must already have begun the spriteBatch.
        /// </summary>
        void DrawStatusLabel(SpriteBatch spriteBatch, Actor p)
        {
            // draw the Actor's label that displays if they are the goalie or controlling a teammate
            Vector3 position = p.Position;
            float addToHeight = 1.9f;
            
            position += Vector3.Up * addToHeight;
            Viewport viewport = Graphics.GFXDevice.Viewport;

            Vector3 v = viewport.Project(position, GamePlay.MainCamera.ProjectionMatrix, GamePlay.MainCamera.ViewMatrix, Matrix.Identity);

            // offsets from the projected position point
            int boxHeight = 45;
            float yoffset = v.Y - boxHeight - 1;

            spriteBatch.DrawString(GameScreen.smallFont, p.StatusLabel, new Vector2(v.X - GameScreen.smallFont.MeasureString(p.StatusLabel).X / 2, yoffset), Color.White);
        }

        /// <summary>
        /// Draws two passes per actor. First every opaque mesh goes through the shadow effect, then
        /// the Vizor and StickNet meshes go through the transparent effect with their model
        /// textures. Bone palettes come from each actor's current SkinTransforms, so Update must
        /// have run first. A null slot returns from the method, so later actors are not drawn.
        /// </summary>
        public static void DrawTransparent()
        {
            GraphicsDevice device = Graphics.GFXDevice;

            List<ModelMesh> opaqueToUse;
            List<ModelMesh> transparentToUse;

            EffectParameter shadowOffsetParm = m_ShadowEffect.Parameters["offset"];
            EffectParameter shadowBoneParm = m_ShadowEffect.Parameters["Bones"];

            EffectParameter transOffsetParm = m_TransParentEffect.Parameters["offset"];
            EffectParameter transBoneParm = m_TransParentEffect.Parameters["Bones"];
            EffectParameter transTextureParm = m_TransParentEffect.Parameters["Texture"];

            foreach (Actor actor in AllActors)
            {
                if (actor == null)
                    return;
                shadowBoneParm.SetValue(actor.AnimationPlayer.SkinTransforms);

                if (actor.IsGoalie)
                {
                    opaqueToUse = m_GoalieOpaqueMeshes;
                }
                else
                {
                    opaqueToUse = m_OpaqueMeshes;
                }
                if (actor.IsGoalie)
                {
                    shadowOffsetParm.SetValue(m_GoalieOffset);
                }
                else
                {
                    shadowOffsetParm.SetValue(Matrix.Identity);
                }

                foreach (ModelMesh mesh in opaqueToUse)
                {
                    // Only the goalie stick switches to its own offset; the goalie offset is
                    // restored once the stick's parts are drawn.
                    if (mesh == m_GoalieStickMesh)
                    {
                        shadowOffsetParm.SetValue(m_GoalieStickOffset);
                    }
                    
                    // Applied once per mesh because no shadow parameter changes between its parts;
                    // it must come after the offset change above for that change to take effect.
                    m_ShadowEffect.CurrentTechnique.Passes[0].Apply();

                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        device.SetVertexBuffer(meshPart.VertexBuffer);
                        device.Indices = meshPart.IndexBuffer;
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                    if (mesh == m_GoalieStickMesh)
                    {
                        shadowOffsetParm.SetValue(m_GoalieOffset);
                    }
                }

                transBoneParm.SetValue(actor.AnimationPlayer.SkinTransforms);
                if (actor.IsGoalie)
                {
                    transparentToUse = m_GoalieTransparentMeshes;
                }
                else
                {
                    transparentToUse = m_TransparentMeshes;
                }

                if (actor.IsGoalie)
                {
                    transOffsetParm.SetValue(m_GoalieOffset);
                }
                else
                {
                    transOffsetParm.SetValue(Matrix.Identity);
                }
                foreach (ModelMesh mesh in transparentToUse)
                {
                    if (mesh == m_GoalieStickNetMesh)
                    {
                        transOffsetParm.SetValue(m_GoalieStickOffset);
                    }

                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {

                        // Each part keeps the texture of its model effect, so the pass is applied
                        // per part for that texture to take effect.
                        transTextureParm.SetValue(meshPart.Effect.Parameters["Texture"].GetValueTexture2D());


                        m_TransParentEffect.CurrentTechnique.Passes[0].Apply();

                        device.SetVertexBuffer(meshPart.VertexBuffer);
                        device.Indices = meshPart.IndexBuffer;
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                    if (mesh == m_GoalieStickNetMesh)
                    {
                        transOffsetParm.SetValue(m_GoalieOffset);
                    }
                }
            }
        }

        
        public static float ShowNameTimer = 0;
        static SpriteFont nameFont = ContentCacher.GetFont("Fonts/nameFont");

        static Texture2D arrowTexture = ContentCacher.GetTexture("GUI/playerArrow");
        static Texture2D playerBarFront = ContentCacher.GetTexture("GUI/playerBarFront");
        static Texture2D playerBarBack = ContentCacher.GetTexture("GUI/playerBarColor");

        /// <summary>
        /// Skipped during replay playback. For the actor with the ball it shows either the last
        /// name, while ShowNameTimer is positive, or otherwise a fatigue bar if that actor is
        /// human-controlled and the fatigue option is on. Pad-controlled or fighting actors also
        /// get a coloured arrow. It reads every slot, so it needs the full roster.
        /// </summary>
        public static void DrawPlayerExtras()
        {
            if (GameRecorder.IsPlayingBack)
                return;

            SpriteBatch spriteBatch = GameScreen.spriteBatch;
            spriteBatch.Begin();
            // display the player names 
            foreach (Actor actor in AllActors)
            {

                if (actor.HasBall && ShowNameTimer > 0)
                {
                    Vector3 position = actor.Position;
                    Viewport viewport = Graphics.GFXDevice.Viewport;
                    Vector3 v = viewport.Project(position, GamePlay.MainCamera.ProjectionMatrix, GamePlay.MainCamera.ViewMatrix, Matrix.Identity);
                    // The name sits 17 pixels below the projected position. A black copy drawn one
                    // pixel down and right first gives it a drop shadow.
                    v.Y = v.Y + 17;

                    string name = actor.ClubPlayer.LastNameUpper;

                    Vector2 stringS = nameFont.MeasureString(name);
                    spriteBatch.DrawString(nameFont, name, new Vector2(v.X - stringS.X / 2 + 1, v.Y + 1), Color.Black);

                    spriteBatch.DrawString(nameFont, name, new Vector2(v.X - stringS.X / 2, v.Y), Color.White);
                }
                else if (actor.HasBall && actor.IsHumanControlled() && Options.Fatigue)
                {
                    Vector3 position = actor.Position;
                    Viewport viewport = Graphics.GFXDevice.Viewport;
                    Vector3 v = viewport.Project(position, GamePlay.MainCamera.ProjectionMatrix, GamePlay.MainCamera.ViewMatrix, Matrix.Identity);

                    int width = 110;
                    int height = 20;

                    v.Y = v.Y + 19;


                    // The coloured bar is cropped rather than squeezed, because both its screen
                    // width and its source width scale with Energy. At 0.5 it is 55 pixels wide
                    // and shows the left half of the texture, and the frame is then drawn over it
                    // at the full 110 pixels.
                    spriteBatch.Draw(playerBarBack, new Rectangle((int)v.X - width / 2, (int)(v.Y), (int)(width * actor.Energy), height), new Rectangle(0, 0, (int)(playerBarBack.Width * actor.Energy), playerBarBack.Height), Color.White);
                    spriteBatch.Draw(playerBarFront, new Rectangle((int)v.X - width / 2, (int)(v.Y), width, height), Color.White);
                }

                if ((actor.Brain.State is PRIRATIX.BrainState.PadControlled) ||
                    (actor.Brain.State is PRIRATIX.BrainState.FightPad))
                {


                    // Anchored 0.45 units above physics primitive 1 and bobbing by ±0.05 with a
                    // sine of the game timestamp.
                    Vector3 position = actor.Physics.TargetPrimitives[1].Position + Vector3.Up * (.45f + (float)Math.Sin(MainGame.GameTimeStamp * .01f) * .05f);
                    Vector3 v = Graphics.GFXDevice.Viewport.Project(position, GamePlay.MainCamera.ProjectionMatrix, GamePlay.MainCamera.ViewMatrix, Matrix.Identity);

                    XBoxPad pad = actor.GetPad();
                    Color color = Color.White;
                    // Pads one to four get yellow, blue, cyan and red; any other index stays
                    // white.
                    switch (pad.PlayerIndex)
                    {
                        case PlayerIndex.One:
                            color = Color.Yellow;
                            break;
                        case PlayerIndex.Two:
                            color = Color.Blue;
                            break;
                        case PlayerIndex.Three:
                            color = Color.Cyan;
                            break;
                        case PlayerIndex.Four:
                            color = Color.Red;
                            break;
                    }

                    int width = 32;
                    // The height keeps the arrow texture's aspect ratio at a width of 32 pixels.
                    int height  = (width* arrowTexture.Height)/ arrowTexture.Width;

                    // The arrow is drawn only when the projected depth exceeds 0.05.
                    if (v.Z > .05f)
                    {
                        spriteBatch.Draw(arrowTexture, new Rectangle((int)v.X - width / 2, (int)v.Y - height - 5, width, height), color);
                    }
                }
            }

            spriteBatch.End();


        }


        /// <summary>
        /// Call before drawing the menu scene, since the texture build switches render targets and
        /// ends with the back buffer bound.
        /// </summary>
        public static void PreDrawForMenu()
        {
            if (NeedTextureForMenu)
            {
                CreateTexturesForMenu();
            }
        }

        /// <summary>
        /// Call before drawing the match scene; CreateTextures switches render targets and ends
        /// with the back buffer bound.
        /// </summary>
        public static void PreDraw()
        {
            if (NeedTextures)
            {
                CreateTextures();
            }
        }

        

        /// <summary>
        /// Draws every opaque mesh of each actor with the skinned effect. Kit meshes get per-actor
        /// or per-team textures, and other meshes keep their own model texture. actorCount follows
        /// the AllActors index, so it selects that actor's shirt and skin, and divided by six it
        /// selects the team's shorts, helmet and glove. A null slot ends the method.
        /// </summary>
        public static void Draw()
        {
            GraphicsDevice device = Graphics.GFXDevice;

            int actorCount = 0;

            List<ModelMesh> meshesToUse;

            EffectParameter texParm = m_Effect.Parameters["Texture"];
            EffectParameter offsetParm = m_Effect.Parameters["offset"];
            EffectParameter boneParm = m_Effect.Parameters["Bones"];

            

            foreach (Actor actor in AllActors)
            {
                if (actor == null)
                    return;
                boneParm.SetValue(actor.AnimationPlayer.SkinTransforms);

                if (actor.IsGoalie)
                {
                    meshesToUse = m_GoalieOpaqueMeshes;
                   
                }
                else
                {
                    meshesToUse = m_OpaqueMeshes;
                   
                }
                if (actor.IsGoalie)
                {
                    offsetParm.SetValue(m_GoalieOffset);
                }
                else
                {
                    offsetParm.SetValue(Matrix.Identity);
                }

                foreach (ModelMesh mesh in meshesToUse)
                {
                    if (mesh == m_GoalieStickMesh)
                    {
                        offsetParm.SetValue(m_GoalieStickOffset);
                    }

                    // Slots 0–5 give team 0 and slots 6–11 give team 1; for example, actorCount 8
                    // gives 1.
                    int teamNumber = actorCount / ACTORS_PER_TEAM;
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {

                        // Shirt, skin and shorts match the mesh from either model, but helmet and
                        // glove match only the skater meshes, so goalies keep the model textures
                        // on those meshes.
                        if (mesh == m_ShirtMesh || mesh == m_GoalieShirtMesh)
                        {
                            texParm.SetValue(m_ShirtTexture[actorCount]);
                        }
                        else if (mesh == m_SkinMesh || mesh == m_GoalieSkinMesh)
                        {
                            texParm.SetValue(m_SkinTextures[actorCount]);
                        }
                        else if (mesh == m_ShortsMesh || mesh == m_GoalieShortsMesh)
                        {
                            texParm.SetValue(m_ShortsRenderTargets[teamNumber]);
                        }
                        else if (mesh == m_HelmetMesh)
                        {
                            
                            texParm.SetValue(m_HelmetRenderTargets[teamNumber]);
                        }
                        else if (mesh == m_GloveMesh)
                        {
                            texParm.SetValue(m_GloveRenderTargets[teamNumber]);
                        }
                        else
                        {
                            texParm.SetValue(meshPart.Effect.Parameters["Texture"].GetValueTexture2D());
                        }
						// Every opaque mesh has an entry from LoadContent, counting the
						// blankNormal fallbacks.
						m_NormalMapParameter.SetValue(m_NormalMaps[mesh]);
                       
                        // Applied per part because the texture and normal map can change between
                        // parts.
                        m_Effect.CurrentTechnique.Passes[0].Apply();

                        device.SetVertexBuffer(meshPart.VertexBuffer);
                        device.Indices = meshPart.IndexBuffer;
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                    }
                    if (mesh == m_GoalieStickMesh)
                    {
                        offsetParm.SetValue(m_GoalieOffset);
                    }
                }
                actorCount++;
            }
        }


       
        public static void OnNetworkGamerLeft(NetworkGamer gamer)
        {
        }

        /// <summary>
        /// Animates only the menu actor in slot 0. It swings about Y between −π/4 and π/4 with a
        /// sine of the game timestamp, then advances its animation and rebuilds its world and skin
        /// transforms, in that order.
        /// </summary>
        public static void UpdateForMenu()
        {
            Actor actor = AllActors[0];
            actor.Matrix = Matrix.CreateRotationY((float)Math.Sin(MainGame.GameTimeStamp * .0003f) * MathHelper.PiOver4);
            actor.AnimationPlayer.Update(MainGame.ElapsedTime);
            actor.AnimationPlayer.UpdateWorldTransforms(actor.Matrix);
            actor.AnimationPlayer.UpdateSkinTransforms();
        }

        

        /// <summary>
        /// Order matters here. Every actor's PreUpdate runs before any Update, and collisions are
        /// resolved after all actors have moved but before world transforms are built from
        /// actor.Matrix, so the drawn poses reflect the resolved positions.
        /// </summary>
        static public void Update()
        {
            // The timer may drop below zero; names show only while it is positive.
            if (ShowNameTimer > 0)
            {
                ShowNameTimer -= MainGame.ElapsedTime;
            }
            foreach (Actor actor in AllActors)
            {
                actor.PreUpdate();
            }

            foreach (Actor actor in AllActors)
            {
                actor.Update();
            }
            ActorPhysics.ResolveCollisions();
            foreach (Actor actor in AllActors)
            {
                actor.AnimationPlayer.UpdateWorldTransforms(actor.Matrix);
                if (actor.FightMode)
                {
                    // For fighting actors the stick fall runs after the world transforms and
                    // before the skin palette is computed.
                    actor.UpdateStickFall();
                }
                actor.AnimationPlayer.UpdateSkinTransforms();

                // Physics primitives are repositioned last, once the frame's pose is final;
                // DrawPlayerExtras reads primitive 1 to place its arrow.
                actor.Physics.UpdatePrimitivePositions();
            }
        }
    }
}
