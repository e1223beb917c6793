/*
 * Menus load their item list from an XML file named after the screen. They bind each item's
 * callback name to a public method of the concrete menu by reflection. Each frame they move a
 * selected index with pad or mouse and pass accept, left and right presses to the selected item.
 * Selection, drawing and mouse hit testing all follow the order of MenuObjects, so the reordering
 * helpers change which item is drawn on top. Mouse state, MouseMode and the controlling pad are
 * static and shared by every menu. LoadingBox builds on this: it draws a caption, runs a blocking
 * work function once inside Update, fades out and then runs an optional follow-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Reflection;


namespace PRIRATIX
{
    /// <summary>
    /// An interactive screen that the player can access
    /// </summary>
    public class Menu : GameScreen
    {
        public const string XMLFolder = "Content/MenuSettings/";

        /// <summary>
        /// Shared by all menus and advanced only in Update of the menu that is the top screen, so
        /// MouseDelta spans the last frame such a menu ran; X moving from 100 to 112 with Y
        /// unchanged gives (12, 0).
        /// </summary>
        public static MouseState MouseState = Mouse.GetState();
        public static MouseState PreviousMouseState = Mouse.GetState();

        public static Vector2 MouseDelta
        {
            get
            {
                return new Vector2(MouseState.X - PreviousMouseState.X, MouseState.Y - PreviousMouseState.Y);
            }
        }

        /// <summary>
        /// List that holds the menu items that are displayed on the screen.
        /// </summary>
        public List<GUIObject> MenuObjects = new List<GUIObject>();

        /// <summary>
        /// Appends at the end, so the object draws over the others. Init's LoadSettings replaces
        /// the whole list, so objects added before Init are dropped, and objects added after Init
        /// get no callback hookup.
        /// </summary>
        public GUIObject Add(GUIObject obj)
        {
            MenuObjects.Add(obj);
            return obj;
        }

        /// <summary>
        /// The current item that is selected. It can be accessed from inheriting Menu classes.
        /// </summary>
        internal int SelectedItem;

        /// <summary>
        /// Set the pad that has control over this menu.
        /// </summary>
        public static VirtualPad ControllingPad;
        /// <summary>
        /// Set true whenever the mouse moves over a non-empty menu, and false whenever pad
        /// navigation or SelectFirstItem steps the selection.
        /// </summary>
        public static bool MouseMode = false;

        public GUIObject InputFocus;

        /// <summary>
        /// Called when the menu is first shown.
        /// </summary>
        public override void Init()
        {
            FadeIn();
            // Order matters: LoadSettings swaps in the item list from XML, and the callback hookup
            // and first selection must run on that loaded list.
            LoadSettings();
            HookupCallbacks();
            SelectFirstItem();
        }

        /// <summary>
        /// For each item with a callback name, takes the first public method of the runtime type
        /// with exactly that name and binds it to this instance. A name with no match leaves the
        /// item without a callback, and a match whose signature does not fit CallBackFunction makes
        /// Delegate.CreateDelegate throw.
        /// </summary>
        public void HookupCallbacks()
        {

            CallBackFunction cbFunc;
            MethodInfo[] ourMethods;
            foreach (GUIObject obj in MenuObjects)
            {
                if (obj.CallBackFunctionName != null && obj.CallBackFunctionName.Length > 0)
                {
                    ourMethods = this.GetType().GetMethods();
                    foreach (MethodInfo mi in ourMethods)
                    {
                        if (mi.Name == obj.CallBackFunctionName)
                        {
                            cbFunc = (CallBackFunction)Delegate.CreateDelegate(typeof(CallBackFunction), this, mi);
                            obj.SetCallback(cbFunc);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fades out every screen in the stack, then pushes the new screen through the
        /// MainGameScreen setter and initializes it. The setter appends, so the new screen becomes
        /// the top screen, and because it is added after the loop it is not faded itself.
        /// </summary>
        public static void ClearLoadMenu(GameScreen newGameScreen)
        {
            foreach (GameScreen gs in MainGame.ActiveGameScreens)
            {
                gs.FadeOut();
            }
            MainGame.MainGameScreen = newGameScreen;
            MainGame.MainGameScreen.Init();
        }
        /// <summary>
        /// Gets or sets the selected MenuItem.
        /// </summary>
        internal GUIObject SelectedObject
        {
            get
            {
                // Any out-of-range index gives null, including the -1 left by a failed search or
                // set by the setter.
                if (SelectedItem < 0 || SelectedItem + 1 > MenuObjects.Count)
                {
                    return null;
                }
                return MenuObjects[SelectedItem];
            }
            set
            {
                // IndexOf gives -1 for an object not in the list, which makes the getter return
                // null.
                SelectedItem = MenuObjects.IndexOf(value);
            }
        }
        /// <summary>
        /// Moves the selection to the first MenuItem that is flagged selectable.
        /// </summary>
        internal void SelectFirstItem()
        {
            // Scans forward from index 0, wrapping around, for an item that is both selectable and
            // visible. The counter allows Count + 1 steps, so with three items and none usable it
            // gives up at index 1 and leaves that item selected.
            int watchDogTimer = MenuObjects.Count;
            SelectedItem = 0;
            if (MenuObjects.Count <= 0)
            {
                return;
            }
            while (!MenuObjects[SelectedItem].IsSelectable || !MenuObjects[SelectedItem].Visible)
            {
                SelectedItem++;
                Menu.MouseMode = false;
                SelectedItem %= MenuObjects.Count;
                watchDogTimer--;
                if (watchDogTimer < 0)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Update the vertical incr between menu items to space them evenly
        /// </summary>
        public void AutoVerticalSpacing()
        {
        }

        protected void AutoArrangeItems()
        {
            AutoArrangeItems(0);
        }

        protected void AutoArrangeItems(float offsetY)
        {
            // Stacks items 0.083 apart in a column at X 0.5, starting half the stack's height
            // above 0.5 and then shifted by 0.071 plus offsetY. Four items with offset 0 land at
            // 0.405, 0.488, 0.571 and 0.654.
            float itemHeight = MenuObjects.Count * 0.083f;
            itemHeight /= 2;
            itemHeight = 0.5f - itemHeight;
            itemHeight += 0.071f + offsetY;
            for (int i = 0; i < MenuObjects.Count; i++)
            {
                MenuObjects[i].Position.X = 0.5f;
                MenuObjects[i].Position.Y = itemHeight;
                itemHeight += 0.083f;
            }
        }
        /// <summary>
        /// Draws the menu and any GUIObjects it is managing.
        /// </summary>
        public override void Draw()
        {
            // Immediate mode draws each item in the order DrawMenuItems issues it, and
            // NonPremultiplied blending treats colors and textures as straight alpha.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            DrawMenuItems();
            spriteBatch.End();
        }
        /// <summary>
        /// Draws just the menu items.
        /// </summary>
        public void DrawMenuItems()
        {
            for (int i = 0; i < MenuObjects.Count; i++)
            {
                // Selected flags are rewritten from SelectedItem on every draw, so the index is
                // the only source of truth; hidden items still get the flag.
                MenuObjects[i].Selected = false;
                if (SelectedItem == i)
                {
                    MenuObjects[i].Selected = true;
                }
                if (MenuObjects[i].Visible)
                {
                    MenuObjects[i].Draw(this);
                }
            }
        }
        /// <summary>
        /// Handle key and button presses to move the selection and activate menu items.
        /// </summary>
        public override void Update()
        {
            // Fading runs for every screen in the stack, while the input handling below is done
            // only by the top screen.
            UpdateFade();
            if (MainGame.MainGameScreen != this)
            {
                return;
            }
            int watchDogTimer;
            if (ControllingPad.JustPressed(Actions.MENU_UP))
            {
                // Steps upward, wrapping to the last item and skipping unselectable ones;
                // visibility is not checked here. After Count + 1 steps without a hit the
                // selection becomes -1, so SelectedObject is null and no sound plays.
                watchDogTimer = MenuObjects.Count;

                do
                {
                    SelectedItem--;
                    Menu.MouseMode = false;
                    if (SelectedItem < 0)
                    {
                        SelectedItem = MenuObjects.Count - 1;
                    }
                    watchDogTimer--;
                    if (watchDogTimer < 0)
                    {
                        SelectedItem = -1;
                        break;
                    }
                }
                while (!MenuObjects[SelectedItem].IsSelectable);
                if (SelectedObject != null && SelectedObject.IsSelectable)
                {
                    Audio.Play(Audio.Sounds.MenuUpDown);
                }
            }

            if (ControllingPad.JustPressed(Actions.MENU_DOWN) && MenuObjects.Count > 0)
            {
                // The same search downward; the modulo wraps from the last item back to 0.
                watchDogTimer = MenuObjects.Count;

                do
                {
                    SelectedItem++;
                    Menu.MouseMode = false;
                    SelectedItem %= MenuObjects.Count;
                    watchDogTimer--;
                    if (watchDogTimer < 0)
                    {
                        SelectedItem = -1;
                        break;
                    }
                }
                while (!MenuObjects[SelectedItem].IsSelectable);
                if (SelectedObject != null && SelectedObject.IsSelectable)
                {
                    Audio.Play(Audio.Sounds.MenuUpDown);
                }
            }
            if (IsActive())
            {
                // The else-if chain handles at most one of accept, left and right per frame, and
                // accept is checked first.
                if (ControllingPad.JustPressed(Actions.MENU_ACCEPT))
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.OnClick();
                    }
                }
                else if (ControllingPad.JustPressed(Actions.MENU_LEFT))
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.OnClickLeft();
                    }
                }
                else if (ControllingPad.JustPressed(Actions.MENU_RIGHT))
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.OnClickRight();
                    }

                }

            }
            // Mouse state advances only here, past the early return, so it holds still while
            // another screen is on top.
            PreviousMouseState = MouseState;
            MouseState = Mouse.GetState();
            if (PreviousMouseState.X != MouseState.X || MouseState.Y != PreviousMouseState.Y)//mouse move code
            {
                // Any mouse movement sets MouseMode. When several items report a hit, the later
                // one in the list wins, which is the one drawn on top; hover does not check
                // IsSelectable.
                for (int i = 0; i < MenuObjects.Count; i++)
                {
                    if (MenuObjects[i].CheckMouseSelected())
                    {
                        SelectedItem = i;
                    }
                    Menu.MouseMode = true;
                }

            }

            MenuKeyboard.Update();
            foreach (GUIObject obj in MenuObjects)
            {
                obj.Update();
            }
        }

        internal void HideObjects(int index, int count)
        {
            // Hides count items starting at index, clipped at the end of the list.
            for (int i = index; i < index + count && i < MenuObjects.Count; i++)
            {
                MenuObjects[i].Hide();
            }

        }

        internal void MoveBefore(GUIObject cont1, GUIObject cont2)
        {
            // cont2's index is read after cont1 is removed, so cont1 lands directly in front of
            // it from either side: [A,B,C] with MoveBefore(C, A) gives [C,A,B], and
            // MoveBefore(A, C) gives [B,A,C].
            MenuObjects.Remove(cont1);
            int before = MenuObjects.IndexOf(cont2);

            MenuObjects.Insert(before, cont1);
        }

        internal void ToFront(GUIObject obj)
        {
            // Moving the object to the end makes it draw last, over the rest, and win mouse-hover
            // ties.
            MenuObjects.Remove(obj);
            MenuObjects.Add(obj);
        }

        internal void SwapOrder(GUIObject cont1, GUIObject cont2)
        {
            int c1Order, c2Order;
            c1Order = MenuObjects.IndexOf(cont1);
            c2Order = MenuObjects.IndexOf(cont2);
            // A placeholder keeps cont1's slot filled while cont2 is removed, so both saved
            // indices stay valid. For example, [A,B,C] with SwapOrder(A, C) goes through [T,B,C],
            // [T,B], [T,B,A] and [B,A], ending at [C,B,A].
            GUIObject temp = new GUIObject();

            MenuObjects.Remove(cont1);
            MenuObjects.Insert(c1Order, temp);
            MenuObjects.Remove(cont2);
            MenuObjects.Insert(c2Order, cont1);
            MenuObjects.Remove(temp);
            MenuObjects.Insert(c1Order, cont2);
        }

        public override void LoadSettings()
        {
            // The file is named after this.ToString(); with Object's default ToString that is the
            // full type name, for example Content/MenuSettings/PRIRATIX.OptionsMenu.xml. Only
            // MenuObjects is taken from the loaded instance, and its other fields are dropped.
            string file = this.ToString() + ".xml";
            file = XMLFolder + file;
            Menu newMenu = (Menu)Filer.LoadFromXML(this.GetType(), file);
            MenuObjects = newMenu.MenuObjects;
        }

        public GUIObject GetItemByID(int id)
        {
            // Returns the first item in list order with the ID, or null when no item has it.
            foreach (GUIObject obj in MenuObjects)
            {
                if (obj.ID == id)
                {
                    return obj;
                }
            }
            return null;
        }
        public List<GUIObject> GetMultipleItemsByID(int id)
        {
            // Collects every item with the ID in list order; it returns an empty list, never null,
            // when none match.
            List<GUIObject>  holder = new List<GUIObject>();
            foreach (GUIObject obj in MenuObjects)
            {
                if (obj.ID == id)
                {
                    holder.Add(obj);
                }
            }
            return holder;
        }
    }

    /// <summary>
    /// Shows a caption, and once the box has been drawn while active it runs the work function a
    /// single time inside Update and then fades out. The post-work function runs when the fade-out
    /// finishes.
    /// </summary>
    public class LoadingBox : Menu
    {
        /// <summary>
        /// ID of the item in the XML layout that is cast to Label and receives the caption.
        /// </summary>
        const int CAPTION_BUTTON = 1;
        string m_Caption;
        /// <summary>
        /// Set by Draw once the box has been drawn while active; Update waits for it so the caption
        /// is on screen before the blocking work starts.
        /// </summary>
        bool m_GraphicsShown;
        /// <summary>
        /// Guards the work so it runs only once, even though Update keeps calling FadeOut on later
        /// active frames; UnLoad also checks it.
        /// </summary>
        bool m_WorkDone;
        SimpleCallBackFunction m_WorkFunction;
        SimpleCallBackFunction m_PostWorkFunction;

        /// <summary>
        /// Leaves the caption and both functions null; only the private constructor used by Show
        /// sets them.
        /// </summary>
        public LoadingBox() { }

        public static void Show(string caption, SimpleCallBackFunction loadFunc)
        {
            Show(caption, loadFunc, null);
        }
        /// <summary>
        /// Pushes the box straight onto the top of the screen stack without fading the screens
        /// under it, unlike ClearLoadMenu.
        /// </summary>
        public static void Show(string caption, SimpleCallBackFunction loadFunc, SimpleCallBackFunction postLoad)
        {
            LoadingBox lb = new LoadingBox(caption, loadFunc, postLoad);
            MainGame.MainGameScreen = lb;
            lb.Init();
        }

        private LoadingBox(string caption, SimpleCallBackFunction loadFunc, SimpleCallBackFunction postLoad)
        {
            m_Caption = caption;
            m_WorkFunction = loadFunc;
            m_PostWorkFunction = postLoad;
        }

        public override void Init()
        {
            // base.Init must come first, because LoadSettings inside it replaces the item list and
            // the caption label only exists afterwards. The fade-out sound is also turned off for
            // this box.
            base.Init();
            m_FadeOutSound = false;
            ((Label)GetItemByID(CAPTION_BUTTON)).Caption = m_Caption;
        }

        ///<see cref="PRIRATIX.GameScreen"/>
        public override void OnDoneFadeout()
        {
            // Runs after the box has fully faded, not right after the work.
            if (m_PostWorkFunction != null)
            {
                m_PostWorkFunction();
            }
        }
        ///<see cref="PRIRATIX.Menu"/>
        public override void Draw()
        {
            base.Draw();
            if (IsActive())
            {
                m_GraphicsShown = true;
            }
        }

        public static void UnLoad()
        {
            // Fades the box only when it is the top screen, is active and has finished its work;
            // otherwise it does nothing.
            if (MainGame.MainGameScreen is LoadingBox && MainGame.MainGameScreen.IsActive() && (MainGame.MainGameScreen as LoadingBox).m_WorkDone)

            {

                MainGame.MainGameScreen.FadeOut();

            }
        }
        ///<see cref="PRIRATIX.Menu"/>
        public override void Update()
        {
            base.Update();
            if (!IsActive())
            {
                return;
            }
            if (!m_GraphicsShown)
            {
                return;
            }
            // The work runs synchronously here, so this frame stalls until it returns.
            if (!m_WorkDone)
            {
                m_WorkFunction();
            }
            m_WorkDone = true;
            FadeOut();
        }
    }
}
