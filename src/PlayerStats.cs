namespace PRIRATIX
{
    /// <summary>
    /// PlayerStats.
    /// Through a series of games, this keeps track of statistics on a per-skater basis.
    /// </summary>
    public class PlayerStats:IBinarySerializable
    {
        //The stored member variables
        public int
        Goals,
        Assists,
        BodyChecks,
        Saves,
        GoalsAllowed,
        Games;

        //Derived properties
        public int Points { get { return Goals + Assists; } }


        /// <summary>
        /// Resets this instance.
        /// </summary>
        /// <returns> </returns>
        public void Reset()
        {
            Goals = Assists = BodyChecks = Saves = GoalsAllowed = 0;
            Games = 1;
        }


        /// <summary>
        /// Adds the specified stat against this one.
        /// </summary>
        /// <returns> </returns>
        public void Add(PlayerStats stat)
        {
            Goals += stat.Goals;
            Assists += stat.Assists;
            BodyChecks += stat.BodyChecks;
            Saves += stat.Saves;
            GoalsAllowed += stat.GoalsAllowed;
            Games += stat.Games;
        }


        public void BinaryWrite()
        {
            Filer.BinaryWrite(Goals);
            Filer.BinaryWrite(Assists);
            Filer.BinaryWrite(BodyChecks);
            Filer.BinaryWrite(Saves);
            Filer.BinaryWrite(GoalsAllowed);
            Filer.BinaryWrite(Games);
        }

        public void BinaryRead()
        {
            Goals = Filer.BinaryReadInt();
            Assists = Filer.BinaryReadInt();
            BodyChecks = Filer.BinaryReadInt();
            Saves = Filer.BinaryReadInt();
            GoalsAllowed = Filer.BinaryReadInt();
            Games = Filer.BinaryReadInt();
        }
    }

}
