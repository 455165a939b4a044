/*
 * Recognizes a mouse-drawn stroke by comparing it with a list of sample graphs. Points are
 * appended to Pattern through AddNode, and ProcessData asks Pattern to score itself against every
 * CheckPatterns entry. It then adds up the scores of samples sharing a name into Matching, sorted
 * best first, and appends text for the winner to ViewText. Draw paints the stroke, the four best
 * matches and ViewText, and relies on ProcessData having filled Matching first. SaveCheckPatterns
 * and LoadCheckPatterns store and restore CheckPatterns and GraphInfo in one binary layout, so the
 * two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using System.Windows.Forms;
using System.IO;

namespace UseFullFunctions.Controls.MouseDrawingMuster
{
    /// <summary>
    /// Основная информация для данного алгоритма распознования,
    /// представление списка паттернов, проверка на соотвествие и представление
    /// </summary>
    public class MainRecognizer
    {
        /// <summary>
        /// Данный паттерн
        /// </summary>
        public Graph Pattern = new Graph ();
        /// <summary>
        /// Грани с которыми будем сравнивать паттерн
        /// </summary>
        public List<Graph> CheckPatterns = new List<Graph>();

		/// <summary>
		/// Дополнительная информация по граням, для изменения текста в ViewText, например при изображении цифр от 0 до 9
		/// </summary>
        public List<PresentingGraphInfo> GraphInfo = new List<PresentingGraphInfo>();

        /// <summary>
        /// Расчитанные совпадения (название графа и суммарное сходство)
        /// </summary>
        public List<Tuple<string, double>> Matching = null;
        /// <summary>
        /// Сумма совпадений
        /// </summary>
        public double SumScore = 0;
        /// <summary>
        /// Текст, отображаемый в <see cref="Draw"/>
        /// </summary>
        public string ViewText = "";

        /// <summary>
        /// Сохранить паттреновый список в место, указанной по пути
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="clearList"></param>
        public void SaveCheckPatterns(string Path, bool clearList)
        {

            // Layout: a length-prefixed header string, an Int32 version 0, the graph count and
            // graphs, then the GraphInfo count and pairs; LoadCheckPatterns reads them back in
            // exactly this order.
            using (FileStream fs = new FileStream(Path, FileMode.OpenOrCreate))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                //заголовок
                bw.Write("PatternList");
                //версия файла
                bw.Write(0);
                //Графы, упорядоченные по названию и числу точек
                var patterns = CheckPatterns.ToList();
                // Sorting a copy orders the file by name, then by point count, without reordering
                // CheckPatterns itself.
                patterns.Sort((g1, g2) =>
                {
                    int cmp = g1.Name.CompareTo(g2.Name);
                    if (cmp != 0) return cmp;
                    return g1.Nodes.Count.CompareTo(g2.Nodes.Count);
                });
                // Число графов:
                bw.Write(patterns.Count);
                //Перебор по представлению графиков
                foreach (var graph in patterns)
                {
                    //Название графика
                    bw.Write(graph.Name);
                    //Число блоков (точек)
                    bw.Write(graph.Nodes.Count);
                    //Перевод для каждой блоков (точки X, Y)
                    for (int j = 0; j < graph.Nodes.Count; j++)
                    {
                        // Each point is stored as X then Y; the loader reads both with ReadSingle,
                        // so they must be written as 4-byte floats.
                        bw.Write(graph.Nodes[j].Position.X);
                        bw.Write(graph.Nodes[j].Position.Y);
                    }
                }
                // Only GraphName and ViewText are written, so an AlternateViewText delegate is not
                // stored and is absent after a reload.
                bw.Write(GraphInfo.Count);
                for (int i = 0; i < GraphInfo.Count; i++)
                {
                    bw.Write(GraphInfo[i].GraphName);
                    bw.Write(GraphInfo[i].ViewText);
                }
            }
            // The lists are cleared only after the file has been written and closed, so an
            // exception during writing leaves them intact.
            if (clearList)
            {
                CheckPatterns.Clear();
                GraphInfo.Clear();
            }
        }
        /// <summary>
        /// Загрузить паттреновый список из места, указанной по пути
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="clearList"></param>
        public void LoadCheckPatterns(string Path, bool clearList)
        {
            // Clearing happens before the file is opened, so with clearList set a failed open
            // leaves both lists empty; without it, loaded items are appended to the existing ones.
            if (clearList)
            {
                CheckPatterns.Clear();
                GraphInfo.Clear();
            }
            // FileMode.Open throws if the file does not exist.
            using (FileStream fs = new FileStream(Path, FileMode.Open))
            using (BinaryReader br = new BinaryReader(fs))
            {

                // Заголовок (уже не читаем)
                br.ReadString();
                // Номер версии:
                switch (br.ReadInt32())
                {
                    // Only version 0 is read; any other version matches no case, so nothing more
                    // is read and the lists stay as they were after the optional clear.
                    case 0:
                        int count = br.ReadInt32();
                        //Создаем представления граней (паттернов)
                        for (int i = 0; i < count; i++)
                        {
                            //Сами графики
                            var cGraph = new Graph();
                            //Название графа (уникальное)
                            cGraph.Name = br.ReadString();
                            //Блоки/точки графа
                            int nodescount = br.ReadInt32();
                            //Точки графов добавление в список графа
                            for (int j = 0; j < nodescount; j++) cGraph.Nodes.Add(new Node(new Vector2(br.ReadSingle(), br.ReadSingle())));
                            // Each loaded graph gets FinishNew and then NormLength before it joins
                            // CheckPatterns.
                            cGraph.FinishNew();
                            cGraph.NormLength();
                            CheckPatterns.Add(cGraph);
                        }
                        // The same count variable is reused for the GraphInfo pairs that follow
                        // the graphs.
                        count = br.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            var info = new PresentingGraphInfo();
                            info.GraphName = br.ReadString();
                            info.ViewText = br.ReadString();
                            GraphInfo.Add(info);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Добавить точку
        /// </summary>
        /// <param name="position"></param>
        public void AddNode(Vector2 position)
        {
            // Points accumulate in drawing order; Draw labels each by this index and joins it to
            // the previous one.
            Pattern.Nodes.Add(new Node(position));
        }
        /// <summary>
        /// Отрисовать Основной граффик <see cref="Pattern"/> поверх, а также <see cref="Matching"/> в виде текста
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g)
        {
            // Each point gets its index label, and from the second point on a red line back to its
            // predecessor, so a single point shows only its label.
            using (Font font = new Font("Arial", 6))
                // Выводим точки логического перехода
                for (int i = 0; i < Pattern.Nodes.Count; i++)
                {
                    g.DrawString(i.ToString(), font, Brushes.Red, Pattern.Nodes[i].Position);
                    if (i >= 1)
                    {
                        //чиркаем линии перехода
                        g.DrawLine(Pens.Red, Pattern.Nodes[i - 1].Position, Pattern.Nodes[i].Position);
                    }
                }
            //результаты распознавания
            if (this.Matching != null && this.Matching.Count > 0)
            {
                // At most four rows are drawn, at y 20, 40, 60 and 80, each holding the summed
                // score, its share of SumScore as a percentage and the name; with scores 3 and 1,
                // SumScore is 4 and the first row shows 75%.
				//Высвечивание 4 лучших соотвествий 
                
                using (Font font = new Font("Arial", 8))
                    for (int i = 0; i < (Matching.Count > 4 ? 4 : Matching.Count); i++)
                        g.DrawString(Matching[i].Item2 + " (" + (Matching[i].Item2 / SumScore).ToString("#0,#%") +") | "+ Matching[i].Item1, font, Brushes.Red, 10, 20 * (i + 1));
                // Matching[0] is the best match because ProcessData sorts in descending order; it
                // is repeated below the rows in a larger font at y 120.
                using (Font font = new Font("Arial", 12))
                    g.DrawString(Matching[0].Item1, font, Brushes.Red, 10, 120);
            }

            // ViewText is drawn in the top-left corner on every call, even before any recognition.
            using (Font font = new Font("Arial", 8))
                g.DrawString(ViewText, font, Brushes.Green, 2, 2);
        }


        /// <summary>
        /// Обработка данных, введённые с окна с плоскостным представлением, сравнение графа с представленными в списке
        /// Заполнение вывода <see cref="Matching"/> (по схожести) и <see cref="ViewText"/> (выводится сверху плоскости)
        /// </summary>
        public void ProcessData()
        {
            ///Пересчитываем сходство
            Pattern.ProcessNew(CheckPatterns.ToArray());

			//Пересчитываем матрицу совпадений
            Matching = new List<Tuple<string, double>>();

            // Samples with the same name are summed, so a name with several stored variants
            // collects all their scores; samples A, A and B scoring 0.5, 0.3 and 0.6 give A 0.8
            // and B 0.6.
            Dictionary<string, double> dm = new Dictionary<string, double>();
            // Matchings is indexed in step with CheckPatterns, so the i-th score belongs to the
            // i-th sample.
            for (int i = 0; i < Pattern.Matchings.Length; i++)
            {
                var name = CheckPatterns[i].Name;
                if (!dm.ContainsKey(name))
                    dm.Add(name, Pattern.Matchings[i]);
                else
                    dm[name] += Pattern.Matchings[i];
            }
            Matching = dm.ToList().ConvertAll(kp => new Tuple<string, double>(kp.Key, kp.Value));

            // Comparing t2 to t1 gives descending order, so Matching[0] is the best name; in the
            // example A comes first and SumScore becomes 1.4.
            Matching.Sort((t1, t2) => t2.Item2.CompareTo(t1.Item2));
            SumScore = Matching.Sum(t => t.Item2);
            // With no samples there is no winner, and ViewText stays as it is.
            if (Matching.Count == 0)
                return;
			//Изменение текста сверху
            if (GraphInfo.Exists(gi => gi.GraphName == Matching[0].Item1))
            {
                // Only the first GraphInfo entry with the winning name is used.
                PresentingGraphInfo info = GraphInfo.Find(gi => gi.GraphName == Matching[0].Item1);
                // ViewText only grows: each call appends the winner's text, and AlternateViewText,
                // when set, is called with the graph name and replaces ViewText; a name without
                // GraphInfo is appended in parentheses, e.g. "(A)".
                ViewText += info.AlternateViewText == null ? info.ViewText : info.AlternateViewText(info.GraphName);
            }
            else
                ViewText += "(" + Matching[0].Item1 + ")";

        }

    }

	/// <summary>
	/// Вывести дополнительную информацию в случае успешного определения графика <see cref="MainRecognizer.Matching"/> 
	/// </summary>
    public class PresentingGraphInfo
    {
        /// <summary>
        /// Название графика
        /// </summary>
        public string GraphName { get; set; }
        /// <summary>
        /// Вывести текст, в данном случае его вывод замениться на название графика
        /// </summary>
        public string ViewText { get; set; }
        /// <summary>
        /// Вывести не по умолчанию текст
        /// </summary>
        public Func<string, string> AlternateViewText { get; set; }

        /// <summary>
        /// Shows the mapping as "name -&gt; text"; AlternateViewText is not included.
        /// </summary>
        public override string ToString()
        {
            return $"{GraphName} -> {ViewText}";
        }

    }
}
