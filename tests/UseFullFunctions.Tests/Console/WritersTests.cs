/*
 * Checks that both console writers drop every character falling outside their area, using one
 * shared sequence of out-of-range writes. EasyWriterAsync must also keep colours per cell, and
 * ConsoleWriterAsync must hold its text back until EndWrite. ConsoleOutput redirects Console.Out
 * into output for the life of each test instance and restores the old writer in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using UseFullFunctions.Console.ConsoleHelper;
using UseFullFunctions.Console.ExtendedConsole;
using UseFullFunctions.Console.ExtendedConsole.Out;
using Xunit;

namespace UseFullFunctions.Tests.Console
{
    /// <summary>
    /// Catches what a test writes to the console in output.
    /// </summary>
    public abstract class ConsoleOutput : IDisposable
    {
        /// <summary>
        /// The field initializer captures the old writer before the constructor body replaces
        /// Console.Out.
        /// </summary>
        private readonly TextWriter oldOut = System.Console.Out;
        protected readonly StringWriter output = new StringWriter();

        protected ConsoleOutput()
        {
            System.Console.SetOut(output);
        }

        public void Dispose()
        {
            System.Console.SetOut(oldOut);
        }
    }

    public class WritersTests : ConsoleOutput
    {
        // After "abcdef" from two columns left of a 10 x 3 area: past the right edge, above and below.
        static void WritePastTheEdges(Action<int, int> setPos, Action<string> write)
        {
            // On row 1, x and y land in columns 8 and 9, and z would fall in column 10, one past
            // the width. Rows -1 and 3 lie above and below the three rows.
            setPos(8, 1);
            write("xyz");
            setPos(0, -1);
            write("q");
            setPos(0, 3);
            write("q");
        }

        [Fact]
        public void EasyWriterDropsCellsOutsideTheMatrix()
        {
            ExtendedConsole owner = new ExtendedConsole(10, 3);
            EasyWriterAsync w = new EasyWriterAsync(owner);
            w.BeginWrite();
            w.Clear();
            w.SetWriterPos(-2, 0);
            w.Write("abcdef", ExtendedConsoleColor.Red, ExtendedConsoleColor.Blue);
            // The write position advances over all six characters, -2 + 6 = 4, even though a and b
            // were dropped.
            Assert.Equal(4, w.WriterLeft);
            WritePastTheEdges(w.SetWriterPos, w.Write);
            w.EndWrite();

            string[] rows = Enumerable.Range(0, 3).Select(y => new string(Enumerable.Range(0, 10).Select(x => owner.Matrix.Chars[x, y]).ToArray())).ToArray();
            Assert.Equal(new[] { "cdef      ", "        xy", "          " }, rows);
            Assert.Equal(ExtendedConsoleColor.Red, owner.Matrix.Fore[0, 0]);
            Assert.Equal(ExtendedConsoleColor.Blue, owner.Matrix.Back[3, 0]);
            // Column 4 was never written, so it keeps the default gray.
            Assert.Equal(ExtendedConsoleColor.Gray, owner.Matrix.Fore[4, 0]);
            // EndWrite prints the whole 10 x 3 matrix as 30 characters with no line breaks.
            Assert.Equal(string.Concat(rows), output.ToString());
        }

        [Fact]
        public void ConsoleWriterDropsTextOutsideTheConsole()
        {
            ConsoleWriterAsync w = new ConsoleWriterAsync();
            w.ConsoleHelper.width = 10;
            w.ConsoleHelper.height = 3;
            w.BeginWrite();
            w.SetCursorPos(-2, 0);
            w.Write("abcdef", ConsoleColor.Red, ConsoleColor.Blue);
            Assert.Equal(4, w.WriterLeft);
            WritePastTheEdges(w.SetCursorPos, w.Write);
            // Nothing reaches the console before EndWrite.
            Assert.Equal("", output.ToString());
            w.EndWrite();
            // Only the cells that landed inside the area are printed.
            Assert.Equal("cdefxy", output.ToString());
        }
    }
}
