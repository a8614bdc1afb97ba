// Log output of the loaders: every line goes to the Unity console through Debug.Log.
using System;
using UnityEngine;

namespace com.evnero.util
{
    public class CVLog
    {
        /// <summary>
        /// Write a line to the log
        /// </summary>
        /// <param name="s">Text to log</param>
        public static void log(String s)
        {
            Debug.Log(s);
        }
    }
}
