/*
 * Checks and reads a small rule language for fractals. Lines beginning with "$" carry "key: value"
 * settings (name, init, angle, length), and every other non-blank line is a rule "X -> therm"
 * whose right side mixes letters with '+', '-' and '|'. FindeErrors walks the text once and
 * returns readable messages without building anything. Parse builds a FraktalDefinitionCollection
 * and does not check the text first. Parse keeps the cleaned lines, the setting lines and its
 * current Line and Char positions in instance fields, so they describe the most recent Parse call.
 */
using UseFullFunctions.Maths.Fraktal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UseFullFunctions.Maths.Fraktal
{
    public class FraktalParser
    {
        /// <summary>
        /// Setting lines from the last Parse call, kept whole with their leading '$'.
        /// </summary>
        private List<string> meta = new List<string>();
        private List<string> Lines = new List<string>();

        /// <summary>
        /// Position reached by Parse, as an index into LinesArray and a character within that line;
        /// if Parse throws on a rule line, they still point where it stopped.
        /// </summary>
        public int            Line { get; private set; }
        public int            Char { get; private set; }

        public string[]       Meta
        {
            get
            {
                return this.meta.ToArray();
            }
        }

        public string[]  LinesArray
        {
            get
            {
                return this.Lines.ToArray();
            }
        }

        /// <summary>
        /// Returns every problem found as a message, or an empty array when nothing is wrong. Lines
        /// are checked in text order, and a letter counts as defined only once a "$length" line for
        /// it has come earlier, so rules must follow the lengths they use.
        /// </summary>
        public string[] FindeErrors(string code)
        {
            List<string> errors     = new List<string>();
            bool         initFound  = false;
            bool         nameFound  = false;
            bool         angleFound = false;
            List<char>   literals   = new List<char>();

            // All line-ending styles become '\n' and blank lines are then dropped, so the line
            // numbers in messages count from 0 over non-blank lines only.
            List<string> codeLines = code.Replace("\n\r", "\n").Replace("\r\n", "\n").Replace("\r", "\n").Split('\n').ToList();

            //Cleaning
            codeLines.RemoveAll(s => string.IsNullOrWhiteSpace(s));

            for (int line = 0; line < codeLines.Count; line++)
            {
                try
                {
                    string lineValue = codeLines[line];

                    if (lineValue.StartsWith("$"))
                    {
                        string meta = lineValue.Substring(1);
                        // Key and value are split at the first ": "; for example "$angle: 90"
                        // gives key "angle" and value "90". Unknown keys pass without a message.
                        int    index = meta.IndexOf(": ");

                        if (index == -1)
                        {
                            errors.Add("Line " + line + ": \": \" was expected, but not found");
                            continue;
                        }

                        string key   = meta.Remove(index);
                        string value = meta.Substring(index + 2);

                        switch (key)
                        {
                            case "name":
                                nameFound = true;
                                break;
                            case "init":
                                initFound = true;
                                if (value.Length != 1)
                                {
                                    errors.Add("Line " + line + " Value: A single char is expected");
                                    continue;
                                }

                                // Accepts ASCII letters in both cases, A–Z and a–z; anything else,
                                // such as a digit, is rejected.
                                if (                       value[0] < 'A' 
                                          || (value[0] > 'Z' && value[0] < 'a')
                                          ||  value[0] > 'z')
                                {
                                    errors.Add("Line " + line + " Value: The Literal must be between 'a' and 'z'");
                                    continue;
                                }
                                break;
                            case "angle":
                                angleFound = true;
                                // Read as a float, as Parse reads the angle.
                                if (!float.TryParse(value, out float angle))
                                    errors.Add("Line " + line + " Value: A valid number is expected");
                                break;
                            case "length":
                                // For "F=10" the parts are "F" and "10"; "F=1=2" gives three parts
                                // and is rejected.
                                string[] valueParts = value.Split('=');

                                if (valueParts.Length != 2) 
                                {
                                    errors.Add("Line " + line + " Value: Only one '=' is expected");
                                    continue;
                                }

                                if (valueParts[0].Length != 1)
                                {
                                    errors.Add("Line " + line + " Value 1: A single char is expected");
                                    continue;
                                }

                                if (                            valueParts[0][0] < 'A'
                                          || (valueParts[0][0] > 'Z' && valueParts[0][0] < 'a')
                                          ||  valueParts[0][0] > 'z')
                                {
                                    errors.Add("Line " + line + " Value 1: The Literal must be between 'a' and 'z'");
                                    continue;
                                }

                                // A bad number is reported, but there is no continue, so the
                                // letter is still recorded as defined below.
                                if (!int.TryParse(valueParts[1], out int length))
                                    errors.Add("Line " + line + " Value 2: A valid number is expected");

                                literals.Add(valueParts[0][0]);
                                break;
                        }
                    }
                    else
                    {
                        // Rule lines need " -> " with a space on each side.
                        int index = lineValue.IndexOf(" -> ");

                        if (index == -1)
                        {
                            errors.Add("Line " + line + ": \" -> \" is expected but not found");
                            continue;
                        }

                        // Index 1 means exactly one character precedes the arrow, as in "F ->
                        // F+F"; leading spaces or a two-character name fail here.
                        if (index != 1)
                        {
                            errors.Add("Line " + line + ": The first Literal must be a single char");
                            continue;
                        }

                        if (             codeLines[line][0] < 'A' 
                              || (codeLines[line][0] > 'Z' && codeLines[line][0] < 'a')
                              ||  codeLines[line][0] > 'z')
                        {
                            errors.Add("Line " + line + ": The first Literal must be a char between 'a' and 'z'");
                            continue;
                        }

                        // The rule's own letter needs an earlier $length line, for example
                        // "$length: F=10".
                        if (!literals.Contains(codeLines[line][0]))
                        {
                            errors.Add("Line " + line + ": The first Literal '" + codeLines[line][0] + "' haven't a defined length. Define it  \"$length: " + codeLines[line][0] + "=10\"");
                            continue;
                        }

                        // Everything after the arrow, with all spaces removed, is the therm.
                        string therm = codeLines[line].Substring(index + 4).Replace(" ", "");

                        if (therm.Length == 0) 
                        {
                            errors.Add("Line " + line + ": The therm length must be higher the 0");
                            continue;
                        }

                        string _therm_validateChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ+-|";

                        // The continue moves on to the next character, so every bad character of a
                        // line is reported, each once.
                        for (int i = 0; i < therm.Length; i++)
                        {
                            if (!_therm_validateChars.Contains(therm[i]))
                            {
                                errors.Add("Line " + line + " Therm: Char " + i + " ('" + therm[i] + "') is not valid");
                                continue;
                            }

                            // Letters other than the operators '+', '-' and '|' must also have an
                            // earlier $length.
                            if (!"+-|".Contains(therm[i]) && !literals.Contains(therm[i]))
                            {
                                errors.Add("Line " + line + " Therm: Literal at char " + i + " has no defined length");
                                continue;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any unexpected exception on a line becomes a message with the full exception
                    // text, and checking goes on with the next line.
                    errors.Add("Line " + line + " Error: " + ex.ToString());
                }
            }

            // Only name, init and angle are required; without any $length line this step passes,
            // but every rule line gets a message above.
            if (!nameFound)  errors.Add("\"$name\"-Tag is missing.");
            if (! initFound) errors.Add("\"$init\"-Tag is missing.");
            if (!angleFound) errors.Add("\"$angle\"-Tag is missing.");

            return errors.ToArray();
        }

        /// <summary>
        /// Builds the collection without checking. Rules are read first, in order, and then the
        /// saved setting lines are applied, so settings may appear anywhere in the text. Exceptions
        /// from rule lines reach the caller.
        /// </summary>
        public FraktalDefinitionCollection Parse(string code)
        {
            this.meta.Clear();
            this.Lines.Clear();

            // Same normalisation and blank-line removal as FindeErrors, so Line matches the line
            // numbers in its messages.
            this.Lines = code.Replace("\n\r", "\n").Replace("\r\n", "\n").Replace("\r", "\n").Split('\n').ToList();

            //Cleaning
            this.Lines.RemoveAll(s => string.IsNullOrWhiteSpace(s));

            FraktalDefinitionCollection _return = new FraktalDefinitionCollection();

            for (this.Line = 0; this.Line < Lines.Count; this.Line++)
            {
                string line = Lines[Line];
                
                // Setting lines are only collected here and are applied after all rules.
                if (line.StartsWith("$"))
                {
                    meta.Add(line);
                    continue;
                }

                //Literal
                for (this.Char = 0; this.Char < line.Length; this.Char++)
                    if (line[this.Char] != ' ') break;

                FraktalLiteral literal = new FraktalLiteral(line[this.Char]);

                //Therm
                this.Char = line.IndexOf("->") + 2;

                FraktalTherm therm = new FraktalTherm();

                // Spaces are skipped. Each remaining character becomes one element: '+' a
                // FraktalMove with true, '-' one with false, '|' a FraktalTurn, and anything else
                // an unchecked FraktalLiteral.
                for (; this.Char < line.Length; this.Char++)
                {
                    for (; this.Char < line.Length; this.Char++)
                        if (line[this.Char] != ' ') break;

                    if (this.Char >= line.Length) break;

                    if (line[this.Char] == '+' || line[this.Char] == '-') therm.Add(new FraktalMove(line[this.Char] == '+'));
                    else if (line[this.Char] == '|') therm.Add(new FraktalTurn());
                    else therm.Add(new FraktalLiteral(line[this.Char]));
                }

                _return.Add(new FraktalDefinition(literal, therm));
            }

            foreach (string line in meta)
            {
                // Each setting line is split at its first ": ", and the key keeps its '$'.
                int index = line.IndexOf(": ");
                // A line without ": " makes Remove throw, as does a bad number in float.Parse.
                // Such a line is skipped, and later lines still apply. Unknown keys are ignored.
                try
                {
                    switch (line.Remove(index))
                    {
                        case "$init":
                            // Only the first character of the value is used, so "$init: FX" gives
                            // F.
                            _return.EntryPoint = new FraktalLiteral(line[index + 2]);
                            break;
                        case "$length":
                            string[] parts = line.Substring(index + 2).Split('=');

                            // For "$length: F=2.5", F maps to 2.5; any parts after a second '='
                            // are ignored.
                            _return.DrawingOptions.LiteralWidth.Add(parts[0][0], float.Parse(parts[1]));
                            break;
                        case "$angle":
                            // A repeated $angle or $name replaces the earlier one, since lines are
                            // applied in order.
                            _return.DrawingOptions.Angle = float.Parse(line.Substring(index + 2));
                            break;
                        case "$name":
                            _return.DrawingOptions.Name = line.Substring(index + 2);
                            break;
                    }
                }
                catch 
                {
                    continue;
                }
            }

            return _return;
        }
    }
}
