/*
 * Logs to the Unity console, filtered by level: a message prints only when its level is at or
 * above the static level. Debug messages are also appended to the console text of the Game
 * component found by the "Game" tag. Any failure there is swallowed, so the message still reaches
 * Debug.Log.
 */
using Okey.Business.util;
using System;
using UnityEngine;

namespace Okey.Business.util
{
    public class Log : MonoBehaviour
    {
        public enum Level { DEBUG, INFO, WARN, ERROR, FATAL }

        /// <summary>
        /// This is the lowest level that prints; raising it to WARN silences debug and info
        /// messages.
        /// </summary>
        public static Level level = Level.DEBUG;

        public static void debug(string s)
        {
            if (Level.DEBUG.CompareTo(level) >= 0)
            {
                try
                {
                    Game gameHandler = GameObject.FindGameObjectWithTag("Game").GetComponent<Game>();
                    gameHandler.txtConsole.text += s + "\n";
                }
                catch
                {
                    ;
                }
                Debug.Log("DEBUG : " + s);
            }
        }
    

        public static void info(string s)
    {

        if (Level.INFO.CompareTo(level) >= 0)
        {
            Debug.Log("INFO  : " + s);

        }
    }

    public static void warn(string s)
    {

        if (Level.WARN.CompareTo(level) >= 0)
        {
            Debug.Log("WARN  : " + s);
    }
}

    public static void error(string s)
{

        if (Level.ERROR.CompareTo(level) >= 0)
        {
            Debug.Log("ERROR  : " + s);
    }
}

}
}
