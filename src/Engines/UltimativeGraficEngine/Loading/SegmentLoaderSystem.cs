using System;
using System.Collections.Generic;
using System.IO;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Loading
{
    /// <summary>
    /// Manage segement loading process
    /// </summary>
    public static class SegmentLoaderSystem
    {
        /// <summary>
        /// List with every segment-worker;
        /// </summary>
        private static List<iSegementWorker> segmentWorker = new List<iSegementWorker>();
        /// <summary>
        /// List with every segment-worker;
        /// </summary>
        public static List<iSegementWorker> SegmentWorker { get { return segmentWorker; } }
        /// <summary>
        /// List with cell-paths, need to be loaded after global load;
        /// </summary>
        private static List<SegmentLoader.CellLoadOptions> CellsToLoad = new List<SegmentLoader.CellLoadOptions>();


        /// <summary>
        /// Load a main segement file
        /// </summary>
        /// <param name="path">Path fo file</param>
        public static Segment LoadSegmentFile(String path)
        {
            // Create file loader
            SegmentLoader file_loader = new SegmentLoader();
            // Load returns null when the key type is not found; such a file loads nothing.
            Segment segment = file_loader.Load(path);
            if (segment == null)
                return null;

            // Segment finisched, send set methods to segment-worker
            List<iSegementWorker> workers = segmentWorker.FindAll(sw => sw.SegmentKey.Equals(segment.Key));
            // Workers whose SegmentKey matches the loaded segment are told about it before any of
            // its cells load.
            workers.ForEach(sw => sw.LoadSegment(segment));

            // Pump out all normal cells and collect eof cells
            foreach (SegmentLoader.CellLoadOptions option in file_loader.CellPaths)
            {
                // Check for init loading
                if (option.InitLoad)
                    CellsToLoad.Add(option);
                else
                {
                    // Other, load cell image
                    NormalCellLoader loader = new NormalCellLoader();
                    // Cells with InitLoad false are loaded right now; InitLoad true, the default,
                    // defers them to LoadAllCells.
                    Cell nc = loader.Load(option.FilePath);

                    // Add Cells to layer
                    option.TargetLayer.Cells.Add(nc);

                    // Set Subelements
                    option.Elements = loader.Elements;

                    // Send subelements to workers
                    workers.ForEach(sw => sw.LoadCell(nc, option));
                }
            }

            // Return segment
            return segment;
        }
        /// <summary>
        /// Load all segment files in a directory
        /// </summary>
        /// <param name="directory">target directory</param>
        /// <param name="includeSubdirectories">Load subsegments recursiv?</param>
        public static Segment[] LoadSegmentDirectory(String directory, Boolean includeSubdirectories)
        {
            // Create segment list
            List<Segment> segmentList = new List<Segment>();

            // Load files
            foreach (String file in Directory.GetFiles(directory))
                if (Path.GetExtension(file).ToLower().EndsWith("ini"))
                    segmentList.Add(LoadSegmentFile(file));
            // A file whose key type is not found gives no segment
            segmentList.RemoveAll(segment => segment == null);

            // when needed load segments from subdirectories
            if (includeSubdirectories)
                foreach (String subDirectory in Directory.GetDirectories(directory))
                    segmentList.AddRange(LoadSegmentDirectory(subDirectory, true));

            // Transform segment List in array
            return segmentList.ToArray();
        }
        /// <summary>
        /// This method needs to be invoked after all possible cells are loaded from fileIO
        /// </summary>
        public static void LoadAllCells()
        {
            // Obtain cells to load
            foreach (SegmentLoader.CellLoadOptions option in CellsToLoad.ToArray())
            {
                // Get inside-segments from cache
                List<iSegementWorker> workers = segmentWorker.FindAll(sw => sw.SegmentKey.Equals(option.TargetSegment.Key));

                // Load cell
                NormalCellLoader loader = new NormalCellLoader();
                // Deferred cells are loaded after every segment file, so workers for every segment
                // are already found and notified.
                Cell nc = loader.Load(option.FilePath);

                // Add Cells to layer
                option.TargetLayer.Cells.Add(nc);

                // Set Subelements
                option.Elements = loader.Elements;

                // Send subelements to workers
                workers.ForEach(sw => sw.LoadCell(nc, option));
            }

            // Load first segment
            MainGraphic.GetSegmentByIndex(0);

            // Clear list
            CellsToLoad.Clear();

            // Send finish-method to workers
            SegmentWorker.ForEach(sw => sw.LoadFinish());
        }
    }
}
