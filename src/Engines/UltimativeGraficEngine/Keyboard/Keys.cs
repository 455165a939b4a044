namespace UseFullFunctions.Engines.UltimativeGraficEngine.Keyboard
{
    /// <summary>
    /// Key codes with the values of System.Windows.Forms.Keys, so the window's KeyData casts to them
    /// </summary>
    public enum Keys
    {
        Back = 8,
        Enter = 13
    }

    public delegate bool KeyUpDownHandle(Keys key);

    public delegate bool KeyPressHandle(char key);
}
