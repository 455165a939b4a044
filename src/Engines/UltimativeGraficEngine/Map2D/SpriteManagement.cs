/*
 * Holds a map's sprites, both in a flat list and in a list of lists. Draw visits the flat list
 * first and then each inner list in order, so later sprites are drawn after earlier ones. The
 * indexers give direct access to both.
 */
using System.Collections.Generic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    public class SpriteManagement<T>
       where T : MapCell, new()
    {
        public List<Sprite<T>> SimpleSprites { get; private set; }
        public List<List<Sprite<T>>> SpriteLists { get; private set; }

        internal void Draw(UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics g)
        {
            for (int i = 0; i < SimpleSprites.Count; i++)
                SimpleSprites[i].DoDraw(g);

            for (int i = 0; i < SpriteLists.Count; i++)
            {
                for (int j = 0; j < SpriteLists[i].Count; j++)
                    SpriteLists[i][j].DoDraw(g);
            }
        }

        internal SpriteManagement()
        {
            SimpleSprites = new List<Sprite<T>>();
            SpriteLists = new List<List<Sprite<T>>>();
        }

        public Sprite<T> this[int i]
        {
            get
            {
                return SimpleSprites[i];
            }
            set
            {
                SimpleSprites[i] = value;
            }
        }

        /// <summary>
        /// i1 selects the inner list and i2 the sprite within it. Either index out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Sprite<T> this[int i1, int i2]
        {
            get
            {
                return SpriteLists[i1][i2];
            }
            set
            {
                SpriteLists[i1][i2] = value;
            }
        }
    }
}
