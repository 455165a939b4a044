/*
 * Writes text to the real console in batches: the writes between BeginWrite and EndWrite are
 * collected and put on the console together at EndWrite. Text falling outside the area ConsoleHelper
 * gives is dropped.
 */
using System;
using System.Collections.Generic;

namespace UseFullFunctions.Console.ConsoleHelper
{
    /// <summary>
    /// Die Größe der Konsole
    /// </summary>
    public class ConsoleHelper
    {
        public int width = System.Console.WindowWidth;
        public int height = System.Console.WindowHeight;
    }

    public class ConsoleWriterAsync
    {
        public ConsoleHelper ConsoleHelper = new ConsoleHelper();

        public int WriterLeft;
        public int WriterTop;

        private List<Action> batch = new List<Action>();

        public void BeginWrite()
        {
            batch.Clear();
        }

        /// <summary>
        /// Schreibt alles seit BeginWrite auf die Konsole
        /// </summary>
        public void EndWrite()
        {
            foreach (Action a in batch)
                a();
            batch.Clear();
            System.Console.ResetColor();
        }

        public void SetCursorPos(int left, int top)
        {
            WriterLeft = left;
            WriterTop = top;
        }

        public void Write(string text)
        {
            Write(text, ConsoleColor.Gray, ConsoleColor.Black);
        }

        public void Write(string text, ConsoleColor fore, ConsoleColor back)
        {
            // Only the part inside the console's width on a row inside its height is kept.
            int from = Math.Max(0, -WriterLeft);
            int to = Math.Min(text.Length, ConsoleHelper.width - WriterLeft);
            if (WriterTop >= 0 && WriterTop < ConsoleHelper.height && from < to)
            {
                int left = WriterLeft + from, top = WriterTop;
                string part = text.Substring(from, to - from);
                batch.Add(() =>
                {
                    System.Console.SetCursorPosition(left, top);
                    System.Console.ForegroundColor = fore;
                    System.Console.BackgroundColor = back;
                    System.Console.Write(part);
                });
            }
            WriterLeft += text.Length;
        }

        public void Clear(int left, int top, int width, int height)
        {
            for (int i = 0; i < height; i++)
            {
                SetCursorPos(left, top + i);
                Write(new string(' ', width));
            }
        }
    }
}
