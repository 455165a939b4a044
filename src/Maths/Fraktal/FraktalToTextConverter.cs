/*
 * Writes a FraktalDefinitionCollection back into the text form that FraktalParser reads. With
 * settings on, AdditionalMeta entries come first as "$key: value" lines, then $name, $init, one
 * $length per literal width and $angle. Each definition then becomes an "X -> therm" line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UseFullFunctions.Maths.Fraktal
{
    public class FraktalToTextConverter
    {
        /// <summary>
        /// Parse applies setting lines in order, so a "name" or "angle" entry here is overridden by
        /// the collection's own value written after it.
        /// </summary>
        public Dictionary<string, string> AdditionalMeta {get; private set;}
        public bool UseMeta { get; set; }

        public FraktalToTextConverter()
        {
            this.AdditionalMeta = new Dictionary<string, string>();
        }

        public string Convert(FraktalDefinitionCollection fraktal, bool useMeta)
        {
            string _return = "";

            if (useMeta) 
            {
                foreach (KeyValuePair<string, string> c in AdditionalMeta)
                    _return += string.Format("${0}: {1}{2}", c.Key, c.Value, Environment.NewLine);

                _return += string.Format("$name: {0}{1}$init: {2}{1}", fraktal.DrawingOptions.Name, Environment.NewLine, fraktal.EntryPoint.Value);

                foreach (KeyValuePair<char, float> c in fraktal.DrawingOptions.LiteralWidth)
                    _return += string.Format("$length: {0}={1}{2}", c.Key, c.Value, Environment.NewLine);

                _return += string.Format("$angle: {0}{1}", fraktal.DrawingOptions.Angle, Environment.NewLine);
            }

            for (int i = 0; i < fraktal.Count; i++)
            {
                string therm = "";

                for (int j = 0; j < fraktal[i].Therm.Count; j++)
                {
                    IFraktalElement e = fraktal[i].Therm[j];

                    if (e is FraktalLiteral) therm += (e as FraktalLiteral).Value;
                    if (e is FraktalMove) therm += (e as FraktalMove).Plus ? '+' : '-';
                    if (e is FraktalTurn) therm += '|';
                }
                _return += string.Format("{0} -> {1}{2}", fraktal[i].Literal.Value, therm, Environment.NewLine);
            }

            return _return;
        }

        /// <summary>
        /// When UseMeta is false, the text has no setting lines, and FindeErrors would report name,
        /// init and angle as missing.
        /// </summary>
        public string Convert(FraktalDefinitionCollection fraktal)
        {
            return this.Convert(fraktal, UseMeta);
        }
    }
}
