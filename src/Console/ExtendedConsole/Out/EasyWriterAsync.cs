/*
 * Writes text into an ExtendedConsole's matrix at its own writer position; EndWrite puts the matrix
 * on the console. Cells outside the matrix are dropped.
 */
using System;

namespace UseFullFunctions.Console.ExtendedConsole.Out
{
    public class EasyWriterAsync
    {
        public readonly ExtendedConsole Owner;

        public int WriterLeft;
        public int WriterTop;

        public EasyWriterAsync(ExtendedConsole Owner)
        {
            this.Owner = Owner;
        }

        /// <summary>
        /// Writes go straight into the owner's matrix, so a batch needs no preparing.
        /// </summary>
        public void BeginWrite()
        {
        }

        public void EndWrite()
        {
            Owner.Draw();
        }

        public void Clear()
        {
            for (int y = 0; y < Owner.Matrix.Height; y++)
            {
                SetWriterPos(0, y);
                Write(new string(' ', Owner.Matrix.Width));
            }
        }

        public void SetWriterPos(int left, int top)
        {
            WriterLeft = left;
            WriterTop = top;
        }

        public void Write(string text)
        {
            Write(text, (ExtendedConsoleColor)ConsoleColor.Gray, (ExtendedConsoleColor)ConsoleColor.Black);
        }

        public void Write(string text, ExtendedConsoleColor fore, ExtendedConsoleColor back)
        {
            ConsoleMatrix m = Owner.Matrix;
            foreach (char c in text)
            {
                if (WriterLeft >= 0 && WriterLeft < m.Width && WriterTop >= 0 && WriterTop < m.Height)
                {
                    m.Chars[WriterLeft, WriterTop] = c;
                    m.Fore[WriterLeft, WriterTop] = fore;
                    m.Back[WriterLeft, WriterTop] = back;
                }
                WriterLeft++;
            }
        }
    }
}
