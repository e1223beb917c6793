/*
 * Static entry points for warnings, assertions, errors and logs. Every method body is empty, so
 * each call returns at once and has no effect.
 */
using PRIRATIX;
using System;


namespace PRIRATIX.Debug
{
    class ErrorHandler
    {
        public static void Warning(string str)
        {
        }

        public static void Assert(bool test)
        {
        }

        public static void Error(string str)
        {
        }

        public static void Log(string str)
        {
        }

        public static void Error(Exception e)
        {
        }
    }
}
