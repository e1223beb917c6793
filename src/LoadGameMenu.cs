/*
 * Menu listing six save slots. Each frame, Update first deals with storage: a device error offers
 * a no-saving career, a missing device prompts selection, and nothing more happens until the
 * device is ready. Then it fills the slot labels once and finds which slot is selected. Accept
 * loads the slot behind a loading box, or starts a new career if the slot is empty; button 3 asks
 * before deleting a used slot; back returns to the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX;

namespace PRIRATIX
{
    public class LoadGameMenu : Menu
    {
        /// <summary>
        /// Slot index from 0 to 5, or -1 when no slot label is selected; Update recomputes it every
        /// frame.
        /// </summary>
        private int m_SelectedSlot = -1;
        bool m_SaveSlotsLoaded = false;

        /// <summary>
        /// An item ID, not a list position: the six slot labels are the consecutive MenuObjects
        /// that start at the item with this ID.
        /// </summary>
        const int SLOT_INDEX_START = 2;
        const int NUM_SLOTS = 6;
        const int LOAD_LABEL = 3;
        const int DELETE_LABEL = 4;

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Copies the two description strings of each SaveGame slot into the matching DoubleLabel.
        /// It requires those six items to be DoubleLabels in order after the first one.
        /// </summary>
        void InitSaveSlots()
        {
            SaveGame.InitSaveSlots();
            int save_slot_start = MenuObjects.IndexOf(GetItemByID(SLOT_INDEX_START));
            for (int i = save_slot_start; i < save_slot_start + NUM_SLOTS; ++i)
            {
                var dl = MenuObjects[i] as DoubleLabel;
                dl.CaptionLeft = SaveGame.SaveSlots[i - save_slot_start].Description;
                dl.CaptionRight = SaveGame.SaveSlots[i - save_slot_start].Desc2;
            }
            m_SaveSlotsLoaded = true;
        }

        private void LoadCareerPressed()
        {
            // LoadCareer runs as the loading box's callback, not straight away.
            LoadingBox.Show("Loading ....", new SimpleCallBackFunction(LoadCareer), null);
        }

        void LoadCareer()
        {
            // On a read error the devices are reset and, once the dialog is confirmed, the menu is
            // rebuilt from scratch instead of loading.
            if (SaveGame.HasDeviceError)
            {
                SaveGame.ResetDevices();
                DialogBox.ShowConfirm("There was an error attempting to read the selected device. Please ensure your storage device is plugged in.", Reload);
                return;
            }
            SaveGame.LoadCurrentGame();
            SwitchToMenu(new LeagueMenu());
        }

        private void Reload(object unused)
        {
            SwitchToMenu(new LoadGameMenu());
        }

        private void DeleteGamePressed(object answer)
        {
            // The dialog answers with a string, and only "YES" deletes; the label of the emptied
            // slot is then refreshed from SaveGame.
            if ((string)answer != "YES") return;
            SaveGame.DeleteSaveSlot(m_SelectedSlot);
            int save_slot_start = MenuObjects.IndexOf(GetItemByID(SLOT_INDEX_START));
            ((MenuObjects[save_slot_start + m_SelectedSlot] as DoubleLabel)).CaptionLeft = SaveGame.SaveSlots[m_SelectedSlot].Description;
            ((MenuObjects[save_slot_start + m_SelectedSlot] as DoubleLabel)).CaptionRight = SaveGame.SaveSlots[m_SelectedSlot].Desc2;
        }

        /// <summary>
        /// Used both for empty slots and for the no-saving path after a device error: default clubs
        /// and the league are reset before team selection.
        /// </summary>
        private void NewCareerPressed(object unused)
        {
            ClubManager.LoadDefaultClubs();
            League.Init();
            SwitchToMenu(new PickTeamsMenu(true));
        }

        void NewCareer()
        {
        }

        public override void Update()
        {
            base.Update();
            // Input and device checks run only while this menu is the active screen.
            if (!IsActive()) return;

            if (SaveGame.HasDeviceError)
            {
                SaveGame.ResetDevices();
                DialogBox.ShowConfirm("There was an error attempting to read the selected device. Please ensure your storage device is plugged in. Career mode will continue in no-saving mode.", NewCareerPressed);
                return;
            }
            // Each of these steps returns early, so slots are loaded and input is read only after
            // a device is chosen and ready.
            if (SaveGame.NeedDevice())
            {
                SaveGame.SelectDevice();
                return;
            }
            if (!SaveGame.DeviceReady()) return;
            if (!m_SaveSlotsLoaded) InitSaveSlots();

            int save_slot_start = MenuObjects.IndexOf(GetItemByID(SLOT_INDEX_START));
            m_SelectedSlot = -1;
            for (int i = save_slot_start; i < save_slot_start + NUM_SLOTS; ++i)
            {
                if (MenuObjects[i].Selected)
                {
                    m_SelectedSlot = i - save_slot_start;
                    bool is_empty = SaveGame.SaveSlots[m_SelectedSlot].IsEmpty;
                }
            }

            if (m_SelectedSlot >= 0 && ControllingPad.JustPressed(Actions.MENU_ACCEPT))
            {
                // CurrentSaveSlot is set before either branch, so a new career also writes to the
                // chosen slot.
                SaveGame.CurrentSaveSlot = SaveGame.SaveSlots[m_SelectedSlot];
                if (SaveGame.CurrentSaveSlot.IsEmpty)
                {
                    NewCareerPressed(null);
                }
                else
                {
                    LoadCareerPressed();
                }
            }
            if (ControllingPad.JustPressed(Actions.MENU_BUTTON_3))
            {
                // Empty slots cannot be deleted, and the confirmation is handled in
                // DeleteGamePressed.
                if (m_SelectedSlot >= 0 && !SaveGame.SaveSlots[m_SelectedSlot].IsEmpty)
                {
                    DialogBox.OpenYesNo("Delete save game?", DeleteGamePressed);
                }
            }

            if (ControllingPad.JustPressed(Actions.MENU_BACK))
            {
                SwitchToMenu(new MainMenu());
            }
        }
    }
}
