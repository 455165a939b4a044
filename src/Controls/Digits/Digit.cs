using System;

namespace UseFullFunctions.Controls.Digits
{
    /// <summary>
    /// The segments of a sixteen-segment figure, one bit each; DigitViewer lights those set.
    /// </summary>
    [Flags]
    public enum Digit
    {
        None = 0,
        /// <summary>Left half of the top edge.</summary>
        TopHorzLeft = 1 << 0,
        /// <summary>Right half of the top edge.</summary>
        TopHorzRight = 1 << 1,
        /// <summary>Upper half of the left edge.</summary>
        LeftVertTop = 1 << 2,
        /// <summary>Diagonal from the top-left corner to the centre.</summary>
        SlashTopLeft = 1 << 3,
        /// <summary>Upper half of the centre vertical.</summary>
        MiddleVertTop = 1 << 4,
        /// <summary>Diagonal from the centre to the top-right corner.</summary>
        SlashTopRight = 1 << 5,
        /// <summary>Upper half of the right edge.</summary>
        RightVertTop = 1 << 6,
        /// <summary>Left half of the middle bar.</summary>
        MiddleHorzLeft = 1 << 7,
        /// <summary>Right half of the middle bar.</summary>
        MiddleHorzRight = 1 << 8,
        /// <summary>Lower half of the left edge.</summary>
        LeftVertBot = 1 << 9,
        /// <summary>Diagonal from the bottom-left corner to the centre.</summary>
        SlashBotLeft = 1 << 10,
        /// <summary>Lower half of the centre vertical.</summary>
        MiddleVertBot = 1 << 11,
        /// <summary>Diagonal from the centre to the bottom-right corner.</summary>
        SlashBotRight = 1 << 12,
        /// <summary>Lower half of the right edge.</summary>
        RightVertBot = 1 << 13,
        /// <summary>Left half of the bottom edge.</summary>
        BotHorzLeft = 1 << 14,
        /// <summary>Right half of the bottom edge.</summary>
        BotHorzRight = 1 << 15,
    }
}
