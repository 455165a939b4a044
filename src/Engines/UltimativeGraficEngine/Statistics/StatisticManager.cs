/*
 * Measures the milliseconds between Start and Stop with Environment.TickCount and keeps the last
 * value in FrameTime.
 */
using System;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Statistics
{
    public sealed class StatisticManager
    {
        internal StatisticManager()
        {

        }

        /// <summary>
        /// This is static, so turning it off stops measuring for every instance, and FrameTime then
        /// keeps its last value.
        /// </summary>
        public static bool AllowStatics = true;

        private int Started = 0;

        internal void Start()
        {
            if (AllowStatics) Started = Environment.TickCount;
        }

        internal void Stop()
        {
            if (AllowStatics) FrameTime = Environment.TickCount - Started;
        }

        private int frameTime;

        public int FrameTime
        {
            get { return frameTime; }
            internal set { frameTime = value; }
        }
    }
}
