/*
 * Small helpers for the transport: the millisecond clock delegate, and repeating calls on
 * background threads (the ping and the fallback send thread), each known by a byte id.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BeamNetworking
{
    public static class SupportClass
    {
        public delegate int IntegerMillisecondsDelegate();

        private static readonly Dictionary<byte, Thread> backgroundThreads = new Dictionary<byte, Thread>();
        private static byte nextThreadId;

        /// <summary>
        /// Calls method every millisecondsInterval on a background thread until it returns false
        /// or StopBackgroundCalls is called with the returned id, which is never 255.
        /// </summary>
        public static byte StartBackgroundCalls(Func<bool> method, int millisecondsInterval)
        {
            lock (backgroundThreads)
            {
                do
                {
                    nextThreadId = (byte)((nextThreadId + 1) % byte.MaxValue);
                }
                while (backgroundThreads.ContainsKey(nextThreadId));

                byte id = nextThreadId;
                Thread thread = new Thread(() =>
                {
                    while (IsRunning(id) && method())
                    {
                        Thread.Sleep(millisecondsInterval);
                    }
                    StopBackgroundCalls(id);
                });
                thread.IsBackground = true;
                backgroundThreads[id] = thread;
                thread.Start();
                return id;
            }
        }

        public static bool StopBackgroundCalls(byte id)
        {
            lock (backgroundThreads)
            {
                return backgroundThreads.Remove(id);
            }
        }

        private static bool IsRunning(byte id)
        {
            lock (backgroundThreads)
            {
                return backgroundThreads.ContainsKey(id);
            }
        }
    }
}
