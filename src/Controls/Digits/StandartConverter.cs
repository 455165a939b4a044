/*
 * Turns a character into a bitmask of sixteen-segment bits. The constants join pairs of half
 * segments into whole edges, bars and the centre stem, and Convert ORs them with single segments
 * for each character. Because Convert upper-cases first, 'a' and 'A' give the same bits.
 */
namespace UseFullFunctions.Controls.Digits
{
    /// <summary>
    /// The default converter: the digits 0-9 and the letters A-Z (either case) in their usual
    /// sixteen-segment shapes; any other character gives None.
    /// </summary>
    public class StandartConverter : DigitConverter
    {
        /// <summary>
        /// Every edge and bar of the figure is split into two half segments, so a whole stroke
        /// needs both bits; Top is bits 0 and 1, value 3.
        /// </summary>
        const Digit Top = Digit.TopHorzLeft | Digit.TopHorzRight;
        const Digit Bottom = Digit.BotHorzLeft | Digit.BotHorzRight;
        const Digit Middle = Digit.MiddleHorzLeft | Digit.MiddleHorzRight;
        const Digit Left = Digit.LeftVertTop | Digit.LeftVertBot;
        const Digit Right = Digit.RightVertTop | Digit.RightVertBot;
        /// <summary>
        /// Center joins the two halves of the centre vertical, bits 4 and 11, which I, T, B and D
        /// use as a stem.
        /// </summary>
        const Digit Center = Digit.MiddleVertTop | Digit.MiddleVertBot;

        public override Digit Convert(char c)
        {
            // ToUpperInvariant does not depend on the current culture, so 'i' always becomes 'I'
            // and lowercase letters reach the same cases as capitals.
            switch (char.ToUpperInvariant(c))
            {
                // Zero is the outer box plus the diagonal from the bottom-left corner through the
                // centre to the top-right corner, which tells it apart from O.
                case '0': return Top | Left | Right | Bottom | Digit.SlashTopRight | Digit.SlashBotLeft;
                case '1': return Right;
                case '2': return Top | Digit.RightVertTop | Middle | Digit.LeftVertBot | Bottom;
                case '3': return Top | Right | Middle | Bottom;
                case '4': return Digit.LeftVertTop | Middle | Right;
                case '5': return Top | Digit.LeftVertTop | Middle | Digit.RightVertBot | Bottom;
                case '6': return Top | Left | Middle | Digit.RightVertBot | Bottom;
                case '7': return Top | Right;
                case '8': return Top | Left | Right | Middle | Bottom;
                case '9': return Top | Digit.LeftVertTop | Right | Middle | Bottom;
                case 'A': return Top | Left | Right | Middle;
                // B and D close their right side against the centre vertical, which sets them
                // apart from 8 and O.
                case 'B': return Top | Right | Bottom | Digit.MiddleHorzRight | Center;
                case 'C': return Top | Left | Bottom;
                case 'D': return Top | Right | Bottom | Center;
                case 'E': return Top | Left | Bottom | Digit.MiddleHorzLeft;
                case 'F': return Top | Left | Digit.MiddleHorzLeft;
                case 'G': return Top | Left | Bottom | Digit.RightVertBot | Digit.MiddleHorzRight;
                case 'H': return Left | Right | Middle;
                case 'I': return Top | Center | Bottom;
                case 'J': return Right | Bottom | Digit.LeftVertBot;
                case 'K': return Left | Digit.MiddleHorzLeft | Digit.SlashTopRight | Digit.SlashBotRight;
                case 'L': return Left | Bottom;
                case 'M': return Left | Right | Digit.SlashTopLeft | Digit.SlashTopRight;
                case 'N': return Left | Right | Digit.SlashTopLeft | Digit.SlashBotRight;
                case 'O': return Top | Left | Right | Bottom;
                case 'P': return Top | Left | Digit.RightVertTop | Middle;
                case 'Q': return Top | Left | Right | Bottom | Digit.SlashBotRight;
                case 'R': return Top | Left | Digit.RightVertTop | Middle | Digit.SlashBotRight;
                // S returns the same bits as 5, so the two look alike on the display.
                case 'S': return Top | Digit.LeftVertTop | Middle | Digit.RightVertBot | Bottom;
                case 'T': return Top | Center;
                case 'U': return Left | Right | Bottom;
                case 'V': return Left | Digit.SlashBotLeft | Digit.SlashTopRight;
                case 'W': return Left | Right | Digit.SlashBotLeft | Digit.SlashBotRight;
                // X lights only the four diagonals, which meet at the centre.
                case 'X': return Digit.SlashTopLeft | Digit.SlashTopRight | Digit.SlashBotLeft | Digit.SlashBotRight;
                case 'Y': return Digit.SlashTopLeft | Digit.SlashTopRight | Digit.MiddleVertBot;
                case 'Z': return Top | Digit.SlashTopRight | Digit.SlashBotLeft | Bottom;
                // Any other character, such as a space or punctuation, lights no segment.
                default: return Digit.None;
            }
        }
    }
}
