/*
 * Calls callbacks after a delay, on two clocks. Scheduled items get an absolute due time on
 * MainGame.GameTimeStamp or on MainGame.RealTimeStamp. Update fires and removes due game-time
 * items, then runs UpdateRealTimeEvents for the real-time list. Clear empties only the game-time
 * list; ClearRealTimeEvents empties the real-time one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PRIRATIX
{
    struct ScheduledFunction
    {
        public CallBackFunction function;
        public float timeToCall;
        public object parameter;

        public ScheduledFunction( CallBackFunction func, object param, float time )
        {
            function = func;
            timeToCall = time;
            parameter = param;
        }
    }

    class EventScheduler
    {
        /// <summary>
        /// Lets parameterless callbacks share the queue: the SimpleCallBackFunction is passed as
        /// the parameter, and CallSimpleCallback casts it back and calls it.
        /// </summary>
        static CallBackFunction m_SimpleCaller = new CallBackFunction( CallSimpleCallback );
        const int MAX_FUNCS = 200;
        private static List<ScheduledFunction> removeFuncs = new List<ScheduledFunction>( MAX_FUNCS );
        private static List<ScheduledFunction> removeFuncsRealtime = new List<ScheduledFunction>( MAX_FUNCS );
        /// <summary>
        /// Cleared and refilled on each Update with the indexes of due game-time items.
        /// </summary>
        private static List<int> removeIdx = new List<int>( MAX_FUNCS );

        static List<ScheduledFunction> m_Events = new List<ScheduledFunction>( MAX_FUNCS );

        static List<ScheduledFunction> m_RealTimeEvents = new List<ScheduledFunction>( MAX_FUNCS );

        public static void NullCallback( object param )
        {
        }

        public static void ScheduleFunction( SimpleCallBackFunction func, float timeFromNowToCall )
        {
            ScheduleFunction( m_SimpleCaller, func, timeFromNowToCall );
        }


        static void CallSimpleCallback( object func )
        {
            SimpleCallBackFunction f = func as SimpleCallBackFunction;

            if( f != null ) f();
        }


        public static void ScheduleFunction( CallBackFunction func, object param, float timeFromNowToCall )
        {
            // Due time is now plus the delay, in GameTimeStamp units.
            m_Events.Add( new ScheduledFunction( func, param, timeFromNowToCall + MainGame.GameTimeStamp ) );
        }

        public static void ScheduleFunctionRealTime( CallBackFunction func, object param, float timeFromNowToCall )
        {
            m_RealTimeEvents.Add( new ScheduledFunction( func, param, timeFromNowToCall + MainGame.RealTimeStamp ) );
        }

        public static void Update()
        {
            removeIdx.Clear();
            int idx = 0;
            foreach( ScheduledFunction f in m_Events )
            {
                if( f.timeToCall <= MainGame.GameTimeStamp )
                {
                    // Each earlier removal shifts later items down one place, so indexes are
                    // stored pre-shifted. For example, due items at 1 and 3 are stored as 1 and 2,
                    // and after removing 1, the old item 3 sits at 2.
                    removeIdx.Add( idx - removeIdx.Count ); //Make the index accurate since we remove.
                }

                idx++;
            }

            foreach( int i in removeIdx )
            {
                ScheduledFunction sf = m_Events[i];
                // The callback runs before removal. Anything it schedules is appended past the
                // stored indexes and fires on a later Update, even with zero delay.
                sf.function( sf.parameter );
                m_Events.RemoveAt( i );
            }

            UpdateRealTimeEvents();
        }

        public static void UpdateRealTimeEvents()
        {
            removeFuncsRealtime.Clear();
            // Count is re-read on every pass, so a real-time item added by a callback that is
            // already due fires in this same pass.
            for( int i = 0; i < m_RealTimeEvents.Count; i++ )
            {
                ScheduledFunction f = m_RealTimeEvents[i];
                if( f.timeToCall <= MainGame.RealTimeStamp )
                {
                    f.function( f.parameter );
                    removeFuncsRealtime.Add( f );
                }
            }

            foreach( ScheduledFunction f in removeFuncsRealtime )
            {
                // Remove deletes the first equal struct. Two identical due items are both fired
                // and both queued for removal, so both go.
                m_RealTimeEvents.Remove( f );
            }
        }

        /// <summary>
        /// Only game-time events are cleared; real-time ones survive.
        /// </summary>
        public static void Clear()
        {
            m_Events.Clear();
            removeFuncs.Clear();
        }

        public static void ClearRealTimeEvents()
        {
            m_RealTimeEvents.Clear();
            removeFuncsRealtime.Clear();
        }
    }
}
