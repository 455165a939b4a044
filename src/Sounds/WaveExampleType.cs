/*
 * The kinds of wave a WaveGenerator starts from.
 */
namespace UseFullFunctions.Sounds
{
    public enum WaveExampleType
    {
        /// <summary>
        /// No example wave: the wave comes from what is generated, e.g. GenerateFromPlay.
        /// </summary>
        NotPredefined
    }
}
