/*
 * Shows a single control-scheme image while content loads. Show draws it once and presents it
 * immediately; the instance only marks the screen as active until Finish clears it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace PRIRATIX
{
	class LoadingScreen
	{
		private static LoadingScreen m_Inst;
		public static bool ShowTip2 = false;
		public static bool Active
		{
			get
			{
				return m_Inst != null;
			}
		}

		public static void Show(GraphicsDevice gfx)
		{
			// Repeated Show calls before Finish draw nothing new.
			if (m_Inst == null)
			{
				m_Inst = new LoadingScreen(gfx);
			}
		}

		private LoadingScreen(GraphicsDevice gfx)
		{
			Texture2D t = MainGame.Get().Content.Load<Texture2D>("GUI/controlScheme");
			SpriteBatch sp = new SpriteBatch(gfx);
			sp.Begin();
			sp.Draw(t, Vector2.Zero, Color.White);
			sp.End();

			gfx.Present();
		}

		private GameTime loadStartTime;
		private GraphicsDevice graphicsDevice;

		public static void Finish()
		{
			m_Inst = null;
		}
	}
}
