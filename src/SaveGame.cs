/*
 * Keeps the game's persistent data: default high scores, per-gamer online records, and career save
 * slots on an XNA storage device. A device is chosen through the asynchronous selector in
 * NeedDevice, SelectDevice and DeviceSelectCallback. Each load or save then opens a storage
 * container, points the shared Filer reader or writer at a file stream, serializes the slot table
 * or the League, and disposes the container again. The slot table in SaveSlots.txt holds one
 * SaveSlot summary per career file. A storage failure in the save, delete and selector paths sets
 * HasDeviceError, which drops the device and container.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using PRIRATIX;

namespace PRIRATIX
{
    public class SaveSlot : IBinarySerializable
    {
        public string FileName;
        public string Description = "-EMPTY-";
        public string Desc2 = "";
        public GameType GameType;
        public bool IsEmpty = true;

        /// <summary>
        /// Field order here is the file format; BinaryRead must read the same fields in the same
        /// order, with GameType stored as an int.
        /// </summary>
        public void BinaryWrite()
        {
            Filer.BinaryWrite(Description);
            Filer.BinaryWrite(Desc2);
            Filer.BinaryWrite(IsEmpty);
            Filer.BinaryWrite(FileName);
            Filer.BinaryWrite((int)GameType);
        }

        public void BinaryRead()
        {
            Description = Filer.BinaryReadString();
            Desc2 = Filer.BinaryReadString();
            IsEmpty = Filer.BinaryReadBool();
            FileName = Filer.BinaryReadString();
            GameType = (GameType)Filer.BinaryReadInt();
        }
    }
    public class SaveGame
    {

        public struct HighScore
        {
            public String Name;
            public int Score;
        }

        public struct OnlineStats
        {
            public String Name;
            public int Wins;
            public int Losses;
        }

        /// <summary>
        /// Parallel to defScores: entry i of each seeds high score i, so both need at least
        /// NUM_HIGHSCORES entries.
        /// </summary>
        static string[] defNames = { "Sam R.",      "Alex T.",      "Stickhandler99",
                                   "Crease2000",    "FaceoffFan",   "Midfielder",
                                   "NetMinder",     "The Cradler",  "PocketAce",
                                   "GoalGetter" };
        static int[] defScores = { 20, 18, 15, 13, 12, 12, 11, 10, 5, 1 };

        public const int NUM_HIGHSCORES = 10;

        static List<OnlineStats> OnlineRecords = new List<OnlineStats>();

        private const string m_SaveSlotFileName = "SaveSlots.txt";
        public static List<HighScore> HighScores;


        public const int NUM_SAVE_SLOTS = 6;

        public static SaveSlot CurrentSaveSlot;
        public static SaveSlot[] SaveSlots;

        /// <summary>
        /// Linear search by name; an unknown gamer gets a new record with zero wins and losses,
        /// which is added to the list. OnlineStats is a struct, so the caller gets a copy and
        /// changes to it do not reach OnlineRecords.
        /// </summary>
        public static OnlineStats GetOnlineStats(string gamer)
        {
            foreach (OnlineStats stat in OnlineRecords)
            {
                if (stat.Name == gamer)
                {
                    return stat;
                }
            }

            //if not found, add it
            OnlineStats newStat = new OnlineStats();
            newStat.Name = gamer;
            OnlineRecords.Add(newStat);
            return newStat;
        }

        /// <summary>
        /// This function gets called when the game is first initialized.
        /// </summary>
        public static void Init()
        {
            //Init high scores
            HighScores = new List<HighScore>();
            // Replaces any previous list with the ten defaults, highest score first.
            for (int i = 0; i < NUM_HIGHSCORES; i++)
            {
                HighScore score = new HighScore();
                score.Name = defNames[i];
                score.Score = defScores[i];
                HighScores.Add(score);
            }
        }


        /// <summary>
        /// This function attempts to load the save slots, which are summaries of the saved games.
        /// </summary>
        public static void InitSaveSlots()
        {
            try
            {
                Stream stream = openFileForBinaryReading(m_SaveSlotFileName);
                // Filer.BinaryReader was set by openFileForBinaryReading, so the list is read from
                // this stream.
                SaveSlots = Filer.BinaryReadList<SaveSlot>().ToArray();
                stream.Close();
                closeStoragePath();
            }
            catch (Exception ex)
            {
                // Any failure, such as the slot file not existing yet, falls back to fresh empty
                // slots.
                PRIRATIX.Debug.ErrorHandler.Log(ex.Message);
                Filer.BinaryReader?.Close();
                SaveSlots = new SaveSlot[NUM_SAVE_SLOTS];
                for (int i = 0; i < NUM_SAVE_SLOTS; i++)
                {
                    SaveSlots[i] = new SaveSlot();
                }
                closeStoragePath();
            }

            // Slot data is normalized whatever was read: slot i uses Career_i.txt and the CAREER
            // type, and empty slots get the placeholder text; e.g. slot 2 maps to Career_2.txt.
            for (int i = 0; i < NUM_SAVE_SLOTS; i++)
            {
                SaveSlot save = SaveSlots[i];

                save.FileName = "Career_" + i + ".txt";
                save.GameType = GameType.CAREER;
                if (save.IsEmpty)
                {
                    save.Description = "-EMPTY-";
                    save.Desc2 = "---";
                }
                SaveSlots[i] = save;
            }

        }

        /// <summary>
        /// Deletes a saved game slot and updates the save file to reflect this change.
        /// </summary>
        /// <param name="index">The index of the saved game to delete.</param>
        public static void DeleteSaveSlot(int index)
        {
            //clear this slot
            try
            {
                // The in-memory slot is cleared first, so it stays cleared even if writing the
                // file fails; the career file itself is not removed here.
                SaveSlots[index].IsEmpty = true;
                SaveSlots[index].Description = "-EMPTY-";
                SaveSlots[index].Desc2 = "---";

                //save to the savegame file
                openStoragePath();
                // FileMode.Create replaces the whole slot table with the current SaveSlots array.
                Stream stream = m_StorageContainer.OpenFile(m_SaveSlotFileName, FileMode.Create);
                Filer.BinaryWriter = new BinaryWriter(stream);
                Filer.BinaryWrite(SaveSlots);
                stream.Close();
                closeStoragePath();
            }
            catch
            {
                Filer.BinaryWriter?.Close();
                HasDeviceError = true;
            }
        }

        public static void SaveCurrentGame()
        {
            //first, write the current save game file
            try
            {
                openStoragePath();
                // The summary is updated before writing, because the slot table written below
                // stores it.
                CurrentSaveSlot.IsEmpty = false;
                Club humanClub = League.GetHumanClub();
                CurrentSaveSlot.Description = humanClub.Name;
                CurrentSaveSlot.Desc2 = League.HumanGames + " games";
                string name = CurrentSaveSlot.FileName;
                Stream stream = m_StorageContainer.OpenFile(name, FileMode.Create);
                Filer.BinaryWriter = new BinaryWriter(stream);
                // The League data goes to the slot's own file, then the slot table is rewritten so
                // that its summary matches.
                League.BinaryWrite();
                stream.Close();

                //save to the savegame file
                stream = m_StorageContainer.OpenFile(m_SaveSlotFileName, FileMode.Create);
                Filer.BinaryWriter = new BinaryWriter(stream);
                Filer.BinaryWrite(SaveSlots);
                stream.Close();
                closeStoragePath();
            }
            catch
            {
                Filer.BinaryWriter?.Close();
                HasDeviceError = true;
            }
            // Cleared whether or not the save succeeded; a failure shows only through
            // HasDeviceError.
            NeedSaving = false;
        }

        /// <summary>
        /// Returns storage to its initial state so that a device can be selected again.
        /// CurrentSaveSlot is also cleared, so a slot must be chosen before the next save or load.
        /// </summary>
        public static void ResetDevices()
        {
            if (m_StorageContainer != null) m_StorageContainer.Dispose();

            m_StorageContainer = null;
            m_Device = null;
            HasDeviceError = false;
            DeviceSelectorInProgress = false;
            CurrentSaveSlot = null;
        }

        public static bool HasDeviceError
        {
            get
            {
                return m_HasDeviceError;
            }
            set
            {
                // Setting the error drops the device and any open container. While the flag is set
                // NeedDevice returns false, so no new selection starts until the flag is cleared,
                // for example by ResetDevices.
                if (value)
                {
                    m_Device = null;
                    if (m_StorageContainer != null) m_StorageContainer.Dispose();
                    m_StorageContainer = null;
                }
                m_HasDeviceError = value;
            }
        }

        private static string FILENAME = "SAVED.DAT";
        public static bool NeedSaving = false;

        static private string STORAGE_CONTAINER = "NLL11";

        //tracks whether there was an error in device setup
        static private bool m_HasDeviceError = false;
        public static bool DeviceSelectorInProgress = false;

        //the important device variables
        static StorageContainer m_StorageContainer = null;
        static IAsyncResult m_DeviceSelectorResult;
        static StorageDevice m_Device;

        private static void DeviceSelectCallback(IAsyncResult selectorresult)
        {
            try
            {
                // Runs when the selector finishes; a thrown exception or a null device both count
                // as an error.
                m_Device = StorageDevice.EndShowSelector(selectorresult);
            }
            catch
            {
                HasDeviceError = true;
                m_Device = null;
            }

            if (m_Device == null)
            {
                HasDeviceError = true;
                m_Device = null;
                // On this path DeviceSelectorInProgress stays true; ResetDevices clears it.
                return;
            }
            DeviceSelectorInProgress = false;
        }

        public static bool NeedDevice()
        {
            // True only when no device is selected, no selector is open and no error is pending,
            // so callers can poll it and then call SelectDevice.
            if (m_Device == null && !DeviceSelectorInProgress && !HasDeviceError)
            {
                return true;
            }
            return false;
        }
        public static void SelectDevice()
        {
            // Starts the selector only when the system guide is not showing and no selector is
            // already running; the result arrives in DeviceSelectCallback.
            if (Guide.IsVisible==false && DeviceSelectorInProgress == false)
            {
                try
                {
                    m_DeviceSelectorResult = StorageDevice.BeginShowSelector(DeviceSelectCallback, null);
                    DeviceSelectorInProgress = true;
                }
                catch
                {
                    HasDeviceError = true;
                    DeviceSelectorInProgress = false;
                }

                return;
            }
        }

        public static bool DeviceReady()
        {
            if (m_Device == null) return false;
            return true;
        }

        private static string getFilePrefix(GameType type)
        {
            if (type == GameType.CAREER)
            {
                return "CAREER_";
            }
            else if (type == GameType.QUICK_LEAGUE)
            {
                return "LEAGUE_";
            }
            else if (type == GameType.QUICK_TOURNAMENT)
            {
                return "TOURNAMENT_";
            }
            else return "NONE_";
        }

        private static void openStoragePath()
        {
            //after the device is selected, prompt for game container?
            if (m_StorageContainer == null)
            {
                // Blocks until the container opens, so this runs synchronously. It needs m_Device
                // to be set, and it reuses a container that is already open.
                IAsyncResult result = m_Device.BeginOpenContainer("LAX11", null, null);
                result.AsyncWaitHandle.WaitOne();
                m_StorageContainer = m_Device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
            }
        }

        private static void closeStoragePath()
        {
            if (m_StorageContainer == null) return;
            m_StorageContainer.Dispose();
            m_StorageContainer = null;
        }

        private static void error(string desc)
        {
            throw new Exception(desc);
        }

        private static Stream openFileForBinaryReading(string filename)
        {
            openStoragePath();
            // Open the file.
            Stream stream = m_StorageContainer.OpenFile(filename, FileMode.Open);
            // The caller owns the returned stream and must close it and call closeStoragePath when
            // done.
            Filer.BinaryReader = new BinaryReader(stream);
            return stream;
        }

        public static void LoadCurrentGame()
        {
            Stream stream = openFileForBinaryReading(CurrentSaveSlot.FileName);
            // The finally block closes the stream and container even if League.BinaryRead throws;
            // the exception still propagates and the success log is skipped.
            try
            {
                League.BinaryRead();
            }
            finally
            {
                stream.Close();
                closeStoragePath();
            }
            PRIRATIX.Debug.ErrorHandler.Log("Load Successful. File: " + CurrentSaveSlot.FileName);
        }
    }
}
