using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UseFullFunctions.Maths.Vector;
using System.Drawing;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
    /// <summary>
    /// Static entry point for the engine: Init must run once before Start, and Start only once
    /// until Stop resets it. Segments stays null until Init, so loaders that add segments must run
    /// inside or after Init.
    /// </summary>
    public static class MainGraphic
    {
        /// <summary>
        /// Is renderprocess already initialisated
        /// </summary>
        private static bool AlreadyInit = false;
        /// <summary>
        /// Is thew Application already started
        /// </summary>
        private static bool AlreadyStarted = false;
        /// <summary>
        /// Thread to execute the drawing loop
        /// </summary>
        private static Thread ExecuteDrawing;
        /// <summary>
        /// Main Display-device
        /// </summary>
        public static Display Display { get; private set; }
        /// <summary>
        /// Main display-manager
        /// </summary>
        public static GraphicsManager Manager { get; private set; }

        /// <summary>
        /// Initialisate the main graphic process
        /// </summary>
        /// <param name="Options">Options to crate the main-display</param>
        /// <param name="InitMethod">A method to control the initialistaion process</param>
        public static void Init(DisplayOptions Options, Action<Initialisator> InitMethod)
        {
            // Check if initialisation was called twice
            if (AlreadyInit)
                throw new InvalidOperationException();

            // Create the segment dictionary
            Segments = new Dictionary<object, Segment>();

            // Save the manager and create the main display
            Manager = Options.MainGraphic;
            // The display is created from the options' own manager, so Manager must be set first;
            // Stop is hooked to DisplayClosed so closing the window ends drawing and the
            // application.
            Display = Manager.CreateDisplay(Options);

            // Add handel to close method
            Display.DisplayClosed += Stop;

            // Invoke initmethod
            InitMethod(new Initialisator());

            // Initialisation finished
            AlreadyInit = true;
        }
        /// <summary>
        /// Start the rendering process
        /// </summary>
        /// <param name="SegmentKey"></param>
        public static void Start(Object SegmentKey)
        {
            // Check if application was already started
            if (AlreadyStarted)
                throw new InvalidOperationException();

            // Application started
            AlreadyStarted = true;

            // Start the disposing process if needed
            if (Display.Options.OptionsFile == null || Display.Options.OptionsFile.GetBool("Render.AutoDispose", true))
                Manager.DisposeWorkerStart();

            // Set active element and start drawing loop
            ActiveKey = SegmentKey;
            // The drawing loop runs on its own thread because RunApplication below blocks this
            // thread with the window message loop until the display closes.
            ExecuteDrawing = new Thread(DrawingMethod);
            // Highest priority keeps frame timing steady; the loop sleeps every frame, so it does
            // not starve other threads outright.
            ExecuteDrawing.Priority = ThreadPriority.Highest;
            ExecuteDrawing.Name = "DrawingPump";
            ExecuteDrawing.Start();
            // Start rendering loop
            Display.RunApplication();
            // The window is closed: free the manager and everything it holds here, not later on
            // the finalizer thread.
            Manager.Dispose();
        }
        /// <summary>
        /// Stop and close the rendering process
        /// </summary>
        public static void Stop()
        {
            // Safe call
            if (!AlreadyStarted)
                return;

            // Application stopped
            AlreadyStarted = false;

            // Stop dispose-process
            Manager.DisposeWorkerStop();

            // Close render-process
            ExecuteDrawing.Abort();
            // Join waits at most 200 ms so Stop returns even if the drawing thread does not finish
            // its abort in time.
            ExecuteDrawing.Join(200);
            // Close display
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Thread method to draw the global graphics on the display device
        /// </summary>
        private static void DrawingMethod()
        {
            // Font and brush are created once per thread run and reused by every debug overlay
            // frame.
            Graphic.Font InfoFont = Manager.CreateFont(Graphic.Font.FontGenerics.SansSerif, 10f);
            Graphic.Brush InfoBrush = Manager.CreateBrush(Color.Black);
            // The loop only ends through Abort or by returning once the manager is disposed.
            while (true)
            {
                // Save starttime
                int StartTime = Environment.TickCount;

                // Update Buffer from rendering Thread
                Display.UpdateBuffer();

                // Obtain graphics
                Graphic.Graphics graphics = Display.GetGraphics();

                // Clear buffer
                graphics.Clear(Color.White);

                // Draw active segement
                Active.Draw(graphics);

                // The overlay is drawn into the same buffer after the segment so it appears on
                // top.
                if (Display.Options.ShowDebug)
                {
                    // Draw framerate and dispose-worker-information
                    graphics.DrawString($"{FrameFPS}\r\n{Manager.DisposeWorkerItems:#,#0}\r\n{Manager.DisposeWorkerItemAnalysisString}", InfoFont, InfoBrush, new Vector2());
                }

                // Try rendering the graphics for the current segement
                if (!Manager.IsDisposed)
                {
                    // Render errors are swallowed so one failed frame does not end the drawing
                    // thread; the loop simply tries again next frame.
                    try
                    {
                        Display.Render();
                    }
                    catch
                    {
                    }
                }
                else
                    return;


                // Save endtime
                int EndTime = Environment.TickCount;

                // Calculate time between start and end
                FrameTime = EndTime - StartTime;

                // Pause rest of FrameMaxTime
                int WaitTime = FrameMaxTime - (FrameTime % FrameMaxTime);
                // Sleeping the remainder keeps frames on 40 ms boundaries: a 15 ms frame sleeps 25
                // ms, and a 55 ms frame sleeps 40 - 15 = 25 ms, landing on the next boundary.
                Thread.Sleep(WaitTime);

            }
        }

        /// <summary>
        /// Time used for the last frame
        /// </summary>
        public static int FrameTime { get; private set; }
        /// <summary>
        /// Max frame time
        /// </summary>
        public static int FrameMaxTime = 40; // 1000 / 40 = 25 max FPS
        /// <summary>
        /// Frames per second
        /// </summary>
        public static float FrameFPS
        {
            // Derived from the last frame's work time, not including the sleep: a 10 ms frame
            // reports 100, not 25.
            get
            {
                // Before the first frame FrameTime is 0, and float division gives Infinity rather
                // than throwing.
                return 1000F / FrameTime;
            }
        }

        /// <summary>
        /// Stored segments of the mainGraphic
        /// </summary>
        internal static Dictionary<Object, Segment> Segments { get; private set; }
        /// <summary>
        /// Get or set active segement by key
        /// </summary>
        public static Object ActiveKey { get; set; }
        /// <summary>
        /// Get active segement
        /// </summary>
        public static Segment Active
        {
            get
            {
                // Throws KeyNotFoundException when ActiveKey has no segment, and
                // ArgumentNullException when it is null.
                return Segments[ActiveKey];
            }
        }
        /// <summary>
        /// Ammount of segements
        /// </summary>
        public static Int32 SegmentCount
        {
            get
            {
                return Segments.Count;
            }
        }
        /// <summary>
        /// Gets the segement key from the segment by its index
        /// </summary>
        public static Object GetKeyByIndex(Int32 index)
        {
            // ElementAt walks the dictionary, so the index follows the dictionary's enumeration
            // order and each call costs linear time.
            return Segments.ElementAt(index).Key;
        }
        /// <summary>
        /// Gets the Segment from the segment by its index
        /// </summary>
        public static Segment GetSegmentByIndex(Int32 index)
        {
            return Segments.ElementAt(index).Value;
        }
        /// <summary>
        /// Gets the segement from the segmentdictionary with the given key
        /// </summary>
        public static Segment GetSegmentByKey(Object Key)
        {
            // Only this accessor checks initialisation; the index and Active accessors fail with a
            // null reference instead.
            if (!AlreadyInit)
                throw new InvalidOperationException();

            return Segments[Key];
        }
    }
}
