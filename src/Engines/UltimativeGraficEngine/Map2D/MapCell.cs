using System.IO;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    /// <summary>
    /// One cell of a <see cref="Map{T}"/>; subclasses hold the cell's data, read and write it
    /// as bytes and draw it layer by layer.
    /// </summary>
    public abstract class MapCell
    {
        /// <summary>
        /// Reads the cell from its byte block (exactly ConstantCellDataSize bytes); reader reads
        /// the same bytes as data.
        /// </summary>
        public abstract void Load(BinaryReader reader, byte[] data);

        /// <summary>
        /// Writes the cell; shorter output is padded with zeros to ConstantCellDataSize, longer
        /// output is cut.
        /// </summary>
        public abstract void Save(BinaryWriter writer);

        /// <summary>
        /// Draws one layer of the cell at (0,0) in options.DrawCellSize; the transform is already
        /// placed and zoomed.
        /// </summary>
        public abstract void Draw(Graphic.Graphics g, int layer, MapDrawingOptions options);
    }
}
