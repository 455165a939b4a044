/*
 * A console screen held as a character matrix, text and colours per cell, which Draw puts on the
 * real console. Writers such as EasyWriterAsync write into its Matrix.
 */
using System;

namespace UseFullFunctions.Console.ExtendedConsole
{
    /// <summary>
    /// Die Konsolenfarben; die ersten 16 Werte entsprechen denen von System.ConsoleColor.
    /// </summary>
    public enum ExtendedConsoleColor
    {
        Black, DarkBlue, DarkGreen, DarkCyan, DarkRed, DarkMagenta, DarkYellow, Gray,
        DarkGray, Blue, Green, Cyan, Red, Magenta, Yellow, White
    }

    public class ConsoleMatrix
    {
        public readonly int Width;
        public readonly int Height;
        public readonly char[,] Chars;
        public readonly ExtendedConsoleColor[,] Fore;
        public readonly ExtendedConsoleColor[,] Back;

        public ConsoleMatrix(int Width, int Height)
        {
            this.Width = Width;
            this.Height = Height;
            Chars = new char[Width, Height];
            Fore = new ExtendedConsoleColor[Width, Height];
            Back = new ExtendedConsoleColor[Width, Height];
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                {
                    Chars[x, y] = ' ';
                    Fore[x, y] = ExtendedConsoleColor.Gray;
                }
        }
    }

    public class ExtendedConsole
    {
        public readonly ConsoleMatrix Matrix;

        public ExtendedConsole(int Width, int Height)
        {
            Matrix = new ConsoleMatrix(Width, Height);
        }

        /// <summary>
        /// Gibt die Matrix auf der Konsole aus
        /// </summary>
        public void Draw()
        {
            for (int y = 0; y < Matrix.Height; y++)
            {
                System.Console.SetCursorPosition(0, y);
                // Each run of cells with the same colours is written at once.
                for (int x = 0, start = 0; x < Matrix.Width; start = x)
                {
                    while (x < Matrix.Width && Matrix.Fore[x, y] == Matrix.Fore[start, y] && Matrix.Back[x, y] == Matrix.Back[start, y])
                        x++;
                    char[] run = new char[x - start];
                    for (int i = 0; i < run.Length; i++)
                        run[i] = Matrix.Chars[start + i, y];
                    System.Console.ForegroundColor = (ConsoleColor)Matrix.Fore[start, y];
                    System.Console.BackgroundColor = (ConsoleColor)Matrix.Back[start, y];
                    System.Console.Write(run);
                }
            }
            System.Console.ResetColor();
        }
    }
}
