/*
 * Static text table for menus, online session messages, quotes for a large on-screen display and
 * in-game email messages. Every member is a public static field that is not readonly, so any code
 * can replace a value while the game runs and all later readers see the new one. Markers that
 * start with a tilde stay inside the text values, so whatever draws or measures a string handles
 * them as part of it.
 */
namespace PRIRATIX
{
    class Strings
    {
        /// <summary>
        /// The tilde marker and the letter after it are part of the value, so length and width
        /// calculations include them.
        /// </summary>
        public static string A_NEW_GAME             = "~A New Game";
        public static string A_LOAD_GAME            = "~A Load Game";
        public static string DEVICE_ERROR           = "Error reading the selected memory device.";
        public static string PURCHASE_FOR_ONLINE    = "You must purchase the full version of the game to play online.";

        /// <summary>
        /// Four entries, where the third and fourth together make one sentence; code showing a
        /// single entry at a time shows only half of that sentence.
        /// </summary>
        public static string[] BIG_SCREEN_QUOTES =
        {
            "TIME IS MONEY.",
            "WE LOVE YOU, SO WORK HARDER.",
            "ALWAYS DO WHAT'S",
            "BEST FOR THE COMPANY.",
        };
        public static string A_SELECT_B_BACK        = "~A Select  ~B Back";
        /// <summary>
        /// The eight leading spaces are part of the value and count toward any measured width.
        /// </summary>
        public static string READY                  = "        Ready!";
        public static string PRESS_START            = "Press ~S or ~A";
        /// <summary>
        /// The online session messages from here down are plain strings with no markers.
        /// </summary>
        public static string STARTING_HOST          = "Creating Game...";
        public static string WAITING_FOR_PLAYERS    = "Waiting for opponent...";
        public static string SEARCH_FOR_GAMES       = "Searching for games...";
        public static string SELECT_ONLINE_SESSION  = "Select a host...";
        public static string NO_GAMES_FOUND         = "No games were found.";
        public static string ATTEMPT_JOIN_ONLINE_GAME = "Joining Game...";
        public static string CONNECTION_ERROR       = "ERROR!!";
        /// <summary>
        /// Shown when a controller is not signed in with the account level that online play needs.
        /// </summary>
        public static string GOLD_NEEDED            = "Controller must be signed in with an Xbox Live Gold account.";

        public static string Blank = "";
        
        /// <summary>
        /// Jagged array of eleven messages. Each inner array opens with three header lines, read as
        /// sender, recipient and subject, followed by body and signature lines. Inner arrays hold
        /// between 7 and 11 lines, so readers must use each one's own Length. Ten entries carry the
        /// literal text "GamerName" as the second line. Empty strings inside a message are separate
        /// entries that add blank lines to the body.
        /// </summary>
        public static string[][] EMAIL =
        {
            new string[]{ "Mr. Evil",
                          "EvilTech Employees", 
                          "New Conflict Resolution Policy",
                          "Effective immediately, all employee conflicts",
                          "will be resolved with a fight to the death.",
                          "",
                          "Mr. Evil" },

            new string[]{ "Mike from Accounting",
                          "GamerName",  
                          "Missing Stapler",
                          "You stole my stapler...",
                          "Prepare to die!",
                          "",
                          "-Mike" },

            new string[]{ "The Cook",
                          "GamerName",  
                          "You don't like my food",
                          "Lunchtime Larry told me that you don't like",
                          "my food! Meet me in the cafeteria after work",
                          "and you can talk it over with my FIST.",
                          "",
                          "-The Cook" },

            new string[]{ "The Mail Guy",
                          "GamerName",  
                          "Mail Issue",
                          "I've heard you talking about the company mail",
                          "system. We do our best, and I don't appreciate",
                          "your negative attitude. As per company policy,",
                          "prepare for battle!",
                          "",
                          "-The Mail Guy" },

            new string[]{ "Cartwheel Annie",
                          "GamerName",  
                          "You beat up my boyfriend",
                          "I can't believe what you did to my boyfriend. I",
                          "love The Mail Guy very much! You'll pay for this.",
                          "",
                          "-Cartwheel Annie" },

            new string[]{ "Bill Lumberg",
                          "GamerName",  
                          "TPS Reports",
                          "I've heard your having problems with your",
                          "TPS Reports. You really have to use the",
                          "new cover sheets. We can talk about during",
                          "coffee break, while I beat you up.",
                          "",
                          "Bill Lumberg, Manager" },

            new string[]{ "Security Guard",
                          "GamerName",  
                          "Cafeteria Fighting",
                          "It has come to my attention that you have been",
                          "fighting in the cafeteria. The cafeteria is",
                          "strictly off-limits for this behavior. I will",
                          "have to resolve this issue at once.... with my", 
                          "baton!",
                          "",
                          "-The Security Guard" },

            new string[]{ "Lunch Time Larry",
                          "GamerName",  
                          "You've ruined lunch",
                          "Ever since you beat up The Cook lunchtime",
                          "has not been the same! You've ruined my",
                          "favorite part of the day!",
                          "",
                          "-Lunchtime Larry",
                          "",
                          "PS. Prepare to die" },

            new string[]{ "The Janitor",
                          "GamerName",  
                          "Big Mess",
                          "I'm tired of cleaning up after all of your",
                          "fights. I'm going to have to crush you so",
                          "I can stop mopping up after you.",
                          "",
                          "-The Janitor" },

            new string[]{ "IT Guy",
                          "GamerName",  
                          "Email issues",
                          "There seems to be a problem with your email.",
                          "You've received far too many emails lately.",
                          "I think the best way to solve this is to knock",
                          "you unconcious.",
                          "Regards,",
                          "The IT Guy" },

            new string[]{ "Mr.Evil",
                          "GamerName",
                          "Insubordination",
                          "Dear Slave,",
                          "Employees have become scared of you.",
                          "I am the ONLY ONE who is to be feared",
                          "in this company! Report to my office",
                          "immediately so we can settle this once",
                          "and for all.",
                          "",
                          "-Mr. EVIL" },
        };
    }
}
