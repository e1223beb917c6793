/*
 * Shows the match options. It copies the current Options into the selectors after the XML layout
 * loads and writes the selections back before starting gameplay; the back button goes to side
 * picking.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public class OptionsMenu : Menu
    {
        private const int TIME_SELECTOR = 1;
        private const int CAMERA_SELECTOR = 2;
        private const int DIFFICULTY_SELECTOR = 3;
        private const int FATIGUE = 4;
        private const int FIGHTING = 5;
        private const int AUTO_LINES = 6;
        /// <summary>
        /// Quarter lengths offered by the time selector, by index.
        /// </summary>
        private int[] m_TimeOptions = new int[]{2, 3, 5};
        public override void Init()
        {
            base.Init();
            // A stored value that is not in the option lists leaves that selector at the index
            // loaded from XML.
            for (int i = 0; i < Options.CameraTypeOptions.Length; i++)
            {
                if (Options.CameraType == Options.CameraTypeOptions[i])
                {
                    ((OptionMenuItem)(GetItemByID(CAMERA_SELECTOR))).SelectedOptionIndex = i;
                }
            }
            for (int i = 0; i < m_TimeOptions.Length; i++)
            {
                if (Options.QuarterLength == m_TimeOptions[i])
                {
                    ((OptionMenuItem)(GetItemByID(TIME_SELECTOR))).SelectedOptionIndex = i;
                }
            }
            // On/off selectors use index 0 for on and 1 for off, matching how OnStartGame reads
            // them back.
            if (Options.Fatigue == false)
            {
                ((OptionMenuItem)(GetItemByID(FATIGUE))).SelectedOptionIndex = 1;
            }
            if (Options.Fighting == false)
            {
                ((OptionMenuItem)(GetItemByID(FIGHTING))).SelectedOptionIndex = 1;
            }
            if (Options.AutoLineChange == false)
            {
                ((OptionMenuItem)(GetItemByID(AUTO_LINES))).SelectedOptionIndex = 1;
            }
        }
        /// <summary>
        /// Public so that HookupCallbacks, which searches public methods by name, can bind it to an
        /// item. It saves every selector to Options, loads gameplay and then fades this menu out.
        /// </summary>
        public void OnStartGame(object blank)
        {
            Options.CameraType = Options.CameraTypeOptions[((OptionMenuItem)(GetItemByID(CAMERA_SELECTOR))).SelectedOptionIndex];
            Options.QuarterLength = m_TimeOptions[((OptionMenuItem)(GetItemByID(TIME_SELECTOR))).SelectedOptionIndex];
            Options.Fatigue = (((OptionMenuItem)(GetItemByID(FATIGUE))).SelectedOptionIndex == 0);
            Options.Fighting = (((OptionMenuItem)(GetItemByID(FIGHTING))).SelectedOptionIndex == 0);
            Options.AutoLineChange = (((OptionMenuItem)(GetItemByID(AUTO_LINES))).SelectedOptionIndex == 0);
            GamePlay.LoadGamePlay();

            FadeOut();
        }
        public override void Update()
        {
            base.Update();
            if (!IsActive())
            {
                return;
            }
            // Back is only handled while the menu is active, and that check runs after
            // base.Update.
            if (ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                SwitchToMenu(new PickSidesMenu());
            }
        }
    }

}
