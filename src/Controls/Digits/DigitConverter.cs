namespace UseFullFunctions.Controls.Digits
{
    /// <summary>
    /// Turns a character into the segments DigitViewer lights for it.
    /// </summary>
    public abstract class DigitConverter
    {
        public abstract Digit Convert(char c);
    }
}
