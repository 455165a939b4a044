/*
 * Keeps a 4×4 window of map segments around the view position, loading them from per-segment files
 * and saving them back on a background thread, and also draws the visible cells and turns mouse
 * points into cell positions. MoveToPosition shifts the window and queues the segments that drop
 * out of it. The worker saves those first, then scans the window for empty slots and fills each
 * one from the file of the segment that belongs there, worked out relative to a segment already
 * placed. SaveAndDisposeData doubles as the lock that MoveToPosition and segment placement take
 * around changes to the window. Reading and writing go through replaceable delegates whose
 * defaults store a header, metadata bytes and fixed-size cell records. MapPos pairs a segment
 * coordinate with a cell inside it and can fold out-of-range cell indices into the segment
 * coordinate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.Statistics;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Map2D
{
    /// <summary>
    /// A visual cell that shows a tiled map of T cells. Only the 4×4 segments in RealMap are in
    /// memory, and each slot's neighbours hold the neighbouring segment locations.
    /// </summary>
    public class Map<T>:Cell,IDisposable where T:MapCell,new()
    {
        /// <summary>
        /// Read on every call of the default path function, so changing it later redirects both
        /// loads and saves.
        /// </summary>
        public string StandardFolderForSegmentFiles = Application.StartupPath + Path.DirectorySeparatorChar;
        /// <summary>
        /// Maps a segment location to its file. File.Exists, LoadSegment and SaveSegment all go
        /// through it, so one file holds one segment.
        /// </summary>
        public Func<Point, string> GetSegmentLocationPath;

        /// <summary>
        /// Set by DoUpdate and cleared by the worker. It forces a rescan from slot (0,0) even when
        /// AutoUpdateMap is off.
        /// </summary>
        bool DoUpdateRealy = false;

        /// <summary>
        /// Holds segments that left the window in MoveToPosition. They are saved before any empty
        /// slot is filled, because the same segment may be needed again at once.
        /// </summary>
        Queue<MapSegment<T>> SaveAndDisposeData = new Queue<MapSegment<T>>();
        /// <summary>
        /// Filled by SaveMap. Segments here are written but stay in the window.
        /// </summary>
        Queue<MapSegment<T>> SaveData = new Queue<MapSegment<T>>();
        /// <summary>
        /// Saved departed segments pass through here and are dequeued one per worker pass.
        /// </summary>
        Queue<MapSegment<T>> DisposeData = new Queue<MapSegment<T>>();

        Thread BGWorker;

        /// <summary>
        /// Set when the window shifts or a departed segment has been saved. It makes the next scan
        /// start again from slot (0,0).
        /// </summary>
        bool UpdatedSegments = false;

        /// <summary>
        /// When false, write errors inside SaveSegment are swallowed.
        /// </summary>
        public bool ForceSaveMap = false;

        /// <summary>
        /// When false, empty slots are filled only after DoUpdate.
        /// </summary>
        public bool AutoUpdateMap = true;

        #region MapSegmentSerializer
        public Func<BinaryReader, MapSegmentData> ReadBinaryDataFromFile;
        public Func<BinaryReader, byte[], object> LoadMetaObject;
        public Func<MapSegmentData, MapSegment<T>> LoadRealMapFromData;

        public Func<MapSegment<T>, MapSegmentData> SaveRealMapToData;
        public Action<object, BinaryWriter> SaveMetaObject;
        public Action<MapSegmentData, BinaryWriter> WriteBinaryDataToFile;
        #endregion

        /// <summary>
        /// Slot (x,y) holds the segment at anchor location plus (x, y) minus the anchor's slot. The
        /// first segment placed into an empty window defines this offset.
        /// </summary>
        MapSegment<T>[,] RealMap = new MapSegment<T>[4, 4];

        /// <summary>
        /// The worker starts at the end of the constructor and immediately scans the empty window
        /// for segment files.
        /// </summary>
        public Map(VisualOptions CellOptions,MapDrawingOptions DrawingOptions)
            : base(CellOptions)
        {
            this.DrawingOptions = DrawingOptions;

            // With the defaults, segment (3,-1) maps to "md_3_-1.rmd" in the startup folder.
            GetSegmentLocationPath = (p) => { return StandardFolderForSegmentFiles + "md_" + p.X + "_" + p.Y + ".rmd"; };
            ReadBinaryDataFromFile = readBinaryDataFromFile;
            // By default the metadata object is just the raw meta bytes, and the reader is
            // ignored.
            LoadMetaObject = (r, b) => { return b; };
            LoadRealMapFromData = loadRealMapFromData;
            SaveRealMapToData = saveRealMapToData;
            // The default writer casts Meta to byte[], so Meta must be a byte array or null. Null
            // writes nothing and reads back as zero meta bytes.
            SaveMetaObject = (o, w) => { if (o != null) w.Write((byte[])o); };
            WriteBinaryDataToFile = writeBinaryDataToFile;

            Disposed = false;

            BGWorker = new Thread(new ThreadStart(BGWorkerMethod));
            BGWorker.Name = "BGWorker for Map (Celltype="+typeof(T).ToString()+")";
            // As a background thread it does not keep the process alive, so queued saves can be
            // lost at exit unless Dispose has run.
            BGWorker.IsBackground = true;
            BGWorker.Start();

            Stats = new StatisticManager();
            Sprites = new SpriteManagement<T>();
        }

        /// <summary>
        /// The worker handles at most one load, or one item from each queue, per pass. It exits
        /// when Disposed is set.
        /// </summary>
        void BGWorkerMethod()
        {
            // The next slot to check. Y equal to 4 means the current scan is finished.
            var scanStart = new Point(0, 0);

            while (!Disposed)
            {
                // Work on empty slots while a scan is unfinished, after the window has changed, or
                // when DoUpdate was called, but only once the segments that left the window are
                // saved, as one may come straight back. Otherwise fall through to the save queues.
                // MoveToPosition waits on this lock, so the window neither changes nor gets new
                // segments to save while the worker scans it and loads a segment into it.
                lock (SaveAndDisposeData)
                {
                    if (SaveAndDisposeData.Count == 0 && ((AutoUpdateMap && ((scanStart.Y != 4) || UpdatedSegments)) || DoUpdateRealy))
                    {
                        // A forced update is treated like a window change, so the scan restarts at
                        // (0,0).
                        if (DoUpdateRealy)
                        {
                            UpdatedSegments = true;
                            DoUpdateRealy = false;
                        }

                        bool nullfound = false;

                        Point nullpos = new Point();

                        if (UpdatedSegments)
                        {
                            scanStart = new Point(0, 0);
                            UpdatedSegments = false;
                        }

                        // Scan the 4×4 window row by row, with x running fastest, starting at slot scanStart.
                        // When x wraps from 3 to 0, y advances, so the loop ends once y reaches 4.
                        for (int x = scanStart.X, y = scanStart.Y; y < 4; x = ((x + 1 == 4) ? 0 : x + 1), y += (x == 0) ? 1 : 0)
                        {
                            if (RealMap[x, y] == null)
                            {
                                nullfound = true;
                                nullpos = new Point(x, y);

                                // Moves past the empty slot whether or not its load succeeds. With
                                // the empty slot at (3,1), the next pass starts at (0,2). A
                                // missing file therefore does not stall the scan.
                                scanStart = new Point((x + 1 == 4) ? 0 : x + 1, y + ((x + 1 == 4) ? 1 : 0));

                                break;
                            }
                        }

                        if (nullfound)
                        {
                            bool setnearchunk = false;
                            bool loadedchunk = false;

                            // The first occupied slot acts as the anchor. The missing segment's
                            // location is the anchor's location plus the slot offset: with the
                            // anchor at slot (1,1) holding (5,7), empty slot (0,0) asks for
                            // segment (4,6).
                            for (int x = 0, y = 0; y < 4; x = ((x + 1 == 4) ? 0 : x + 1), y += (x == 0) ? 1 : 0)
                            {
                                if (RealMap[x, y] != null)
                                {
                                    var reladdx = nullpos.X - x;
                                    var reladdy = nullpos.Y - y;

                                    // If no file exists the slot stays empty until the next
                                    // rescan.
                                    if (File.Exists(GetSegmentLocationPath(new Point(RealMap[x, y].Location.X + reladdx, RealMap[x, y].Location.Y + reladdy))))
                                    {
                                        // A file that cannot be read leaves its slot empty.
                                        try
                                        {
                                            // LoadSegment takes the same lock again. Monitor locks
                                            // are reentrant, so the worker does not block itself.
                                            LoadSegment(new Point(RealMap[x, y].Location.X + reladdx, RealMap[x, y].Location.Y + reladdy), false);
                                        }
                                        catch
                                        {

                                        }
                                        loadedchunk = true;
                                    }

                                    setnearchunk = true;
                                    break;
                                }
                            }

                            // With the window empty, slot (x,y) gets segment (x-2, y-2), so slot
                            // (2,2) holds segment (0,0). The slot is passed as the fallback target
                            // because LoadSegment finds no anchor either.
                            if (!setnearchunk)
                                if (File.Exists(GetSegmentLocationPath(new Point(nullpos.X - 2, nullpos.Y - 2))))
                                {
                                    try
                                    {
                                        LoadSegment(new Point(nullpos.X - 2, nullpos.Y - 2), false, nullpos.X, nullpos.Y);
                                    }
                                    catch
                                    {

                                    }
                                    loadedchunk = true;
                                }

                            // Skipping the queue work here means loading empty slots takes priority
                            // over SaveMap's saves for as long as empty slots keep turning up.
                            continue;
                        }
                    }
                }

                // The count is checked outside the lock, but only this thread dequeues, so the
                // queue cannot empty between the check and the dequeue.
                if (SaveData.Count > 0)
                {
                    MapSegment<T> seg;
                    lock (SaveData)
                        seg = SaveData.Dequeue();

                    SaveSegment(seg);
                }

                if (SaveAndDisposeData.Count > 0)
                {
                    MapSegment<T> seg;
                    lock (SaveAndDisposeData)
                        seg = SaveAndDisposeData.Dequeue();

                    SaveSegment(seg);
                    DisposeData.Enqueue(seg);
                    // Once the departures are saved, the scan restarts and fills the slots the
                    // shift opened.
                    UpdatedSegments = true;
                }

                if (DisposeData.Count > 0)
                {
                    DisposeData.Dequeue();
                }

                // The worker waits 500 ms when all three queues are empty and 100 ms while any has
                // work. A pass that loaded a slot skips this wait.
                Thread.Sleep((SaveData.Count == 0 && SaveAndDisposeData.Count == 0)&&DisposeData.Count==0?500:100);
            }
        }

        /// <summary>
        /// Takes effect on the worker's next pass that has no departed segments waiting.
        /// </summary>
        public void DoUpdate()
        {
            DoUpdateRealy = true;
        }

        public bool Disposed { get; private set; }

        public StatisticManager Stats { get; private set; }

        /// <summary>
        /// Builds a segment of msd.DataSize, turns the meta bytes into Meta, then creates a T per
        /// cell and lets it read its own byte block. Each cell gets a fresh reader over its own
        /// bytes, so it cannot read into a neighbour's record.
        /// </summary>
        MapSegment<T> loadRealMapFromData(MapSegmentData msd)
        {
            MapSegment<T> seg = new MapSegment<T>(msd.DataSize);
            seg.Location = msd.SegmentLocation;

            BinaryReader br = new BinaryReader(new MemoryStream(msd.Meta));

            seg.Meta = LoadMetaObject(br, msd.Meta);

            br.BaseStream.Dispose();
            br.Dispose();

            // Walks y fastest and advances x when y wraps. For a 2×3 segment the order is
            // (0,0),(0,1),(0,2),(1,0), and the loop ends when x reaches the width.
            int x = 0, y = 0;

            while (x < msd.DataSize.Width)
            {
                T cell = new T();

                br = new BinaryReader(new MemoryStream(msd[x, y]));
                cell.Load(br, msd[x, y]);

                br.BaseStream.Dispose();
                br.Dispose();

                seg.SetCell(x, y, cell);

                y = ((y + 1 == msd.DataSize.Height) ? 0 : y + 1);
                x += (y == 0) ? 1 : 0;
            }

            seg.ConstantCellDataSize = msd.ConstantCellDataSize;

            return seg;
        }
        /// <summary>
        /// Reads the layout written by writeBinaryDataToFile, in this order: location X and Y,
        /// width and height, meta length and meta bytes, the cell record size, then width×height
        /// records with x outer and y inner.
        /// </summary>
        MapSegmentData readBinaryDataFromFile(BinaryReader r)
        {
            var msd = new MapSegmentData();

            // C# evaluates arguments left to right, so X is read before Y.
            msd.SegmentLocation = new Point(r.ReadInt32(), r.ReadInt32());
            msd.InitialCells(r.ReadInt32(), r.ReadInt32());
            msd.Meta = r.ReadBytes(r.ReadInt32());
            int CDS= msd.ConstantCellDataSize = r.ReadInt32();

            for (int x = 0; x < msd.DataSize.Width; x++)
                for (int y = 0; y < msd.DataSize.Height;y++)
                    msd.SetCell(x, y,r.ReadBytes(CDS));

            return msd;
        }

        /// <summary>
        /// Every cell is stored as exactly ConstantCellDataSize bytes. Shorter output is padded
        /// with zeros, and only the first ConstantCellDataSize bytes are kept. The loop walks
        /// DrawingOptions.SegmentSize, so it relies on the segment having that size. An empty
        /// (null) cell is stored as zeros.
        /// </summary>
        MapSegmentData saveRealMapToData(MapSegment<T> d)
        {
            MapSegmentData msd = new MapSegmentData();

            msd.ConstantCellDataSize = d.ConstantCellDataSize;

            msd.SegmentLocation = d.Location;

            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // Metadata is written to a memory stream and read back as a byte array, so any
            // SaveMetaObject output fits the length-prefixed meta field.
            SaveMetaObject(d.Meta, bw);

            // Rewinds so the reader starts at the first written byte.
            ms.Position = 0;
            
            BinaryReader br = new BinaryReader(ms);

            msd.Meta = br.ReadBytes((int)ms.Length);

            br.Dispose();
            ms.Dispose();
            bw.Dispose();

            // The cell table is sized from the segment's own array, while the loop below walks
            // DrawingOptions.SegmentSize.
            msd.InitialCells(new Size(d.Data.GetLength(0),d.Data.GetLength(1)));

            int x = 0, y = 0;

            // Row by row with x fastest. y goes up only when x wraps to 0, so the loop ends after
            // the last row.
            while (y < DrawingOptions.SegmentSize.Height) {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);

                if (d.Data[x, y] != null)
                    d.Data[x, y].Save(bw);

                while (ms.Length < d.ConstantCellDataSize)
                    bw.Write((byte)0);

                ms.Position = 0;

                br = new BinaryReader(ms);

                // Reads exactly ConstantCellDataSize bytes from the start. Longer output is cut,
                // and padded output is read in full.
                msd.SetCell(x, y, br.ReadBytes(d.ConstantCellDataSize));

                br.Dispose();
                bw.Dispose();
                ms.Dispose();

                x = ((x + 1 == DrawingOptions.SegmentSize.Width) ? 0 : x + 1);
                y += (x == 0) ? 1 : 0;
            }

            return msd;

        }
        /// <summary>
        /// Cell records are written without a length prefix, so the reader can only find them
        /// because every record has ConstantCellDataSize bytes.
        /// </summary>
        void writeBinaryDataToFile(MapSegmentData msd, BinaryWriter w)
        {
            w.Write(msd.SegmentLocation.X);
            w.Write(msd.SegmentLocation.Y);

            w.Write(msd.DataSize.Width);
            w.Write(msd.DataSize.Height);

            w.Write(msd.Meta.Length);
            w.Write(msd.Meta);

            w.Write(msd.ConstantCellDataSize);

            for (int x = 0; x < msd.DataSize.Width; x++)
                for (int y = 0; y < msd.DataSize.Height; y++)
                {
                    w.Write(msd.GetCell(x, y));
                }
        }

        /// <summary>
        /// Only queues the occupied slots. The worker writes them later, one per pass, after any
        /// pending loads.
        /// </summary>
        public void SaveMap()
        {
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 4; y++)
                {
                    var seg = RealMap[x, y];

                    if (seg != null)
                        lock (SaveData)
                            SaveData.Enqueue(seg);
                }
        }

        /// <summary>
        /// The window moves by whole segments: moving the view from segment (0,0) to (1,0) gives
        /// addx = -1, so slot x's segment moves to slot x-1. The old slot-0 column is dropped and
        /// the slot-3 column is left empty for the worker.
        /// </summary>
        public void MoveToPosition(MapPosF NewPos, bool MoveMap = true)
        {
            if (MoveMap){
                var addx = (-NewPos.SegmentPos.X) + ActualLocation.SegmentPos.X;
                var addy = (-NewPos.SegmentPos.Y) + ActualLocation.SegmentPos.Y;

                if(addx!=0||addy!=0)
                {
                    // The background thread takes and places segments under the same lock, so none
                    // is placed in the old window while the new one is built.
                    lock (SaveAndDisposeData)
                    {
                        var uploadtomap = new MapSegment<T>[4, 4];

                        for (int x = 0, y = 0; y < 4; x = ((x + 1 == 4) ? 0 : x + 1), y += (x == 0) ? 1 : 0)
                        {
                            // Segments shifted past the window edge are not copied.
                            if ((x + addx < 0 || x + addx >= 4) || (y + addy < 0 || y + addy >= 4)) continue;

                            uploadtomap[x + addx, y + addy] = RealMap[x, y];
                        }

                        // An old segment that is not in the new window is queued for saving and
                        // removal. Empty old slots are never queued, because a nonzero shift
                        // always leaves at least one empty slot in the new array for them to
                        // match.
                        for (int x = 0; x < 4; x++)
                            for (int y = 0; y < 4; y++)
                            {
                                var seg = RealMap[x, y];
                                bool cont = false;

                                for (int x2 = 0, y2 = 0; y2 < 4; x2 = ((x2 + 1 == 4) ? 0 : x2 + 1), y2 += (x2 == 0) ? 1 : 0)
                                {
                                    if (uploadtomap[x2, y2] == seg)
                                    {
                                        cont = true;
                                        break;
                                    }
                                }

                                if (cont) continue;

                                SaveAndDisposeData.Enqueue(seg);
                            }

                        RealMap = uploadtomap;
                        // Makes the worker rescan from (0,0) once the queued segments are saved.
                        UpdatedSegments = true;
                    }
                }
            }

            // The view position is updated even when the window is not shifted, or when it stays
            // in the same segment.
            ActualLocation = NewPos;
        }

        /// <summary>
        /// Reads one segment file and places it. With deleteOld it becomes the only segment, at the
        /// target slot. Otherwise it goes where the first occupied slot's offset puts it, and into
        /// the target slot only if the window is empty.
        /// </summary>
        public void LoadSegment(Point Segment, bool deleteOld = false, int targetIfNothingFoundX=2, int targetIFNothingFoundY=2)
        {
            // The window is cleared before the file is read, so a failed read leaves it empty.
            if(deleteOld)
                RealMap = new MapSegment<T>[4, 4];

            // FileMode.Open throws if the file does not exist.
            var fs = new FileStream(GetSegmentLocationPath(Segment), FileMode.Open);
            var br = new BinaryReader(fs);

            MapSegmentData seg;
            MapSegment<T> map;

            // A file that cannot be read is closed before the error goes on.
            try
            {
                seg = ReadBinaryDataFromFile(br);
                map = LoadRealMapFromData(seg);
            }
            finally
            {
                br.Dispose();
                fs.Dispose();
            }

            // Placed under the lock MoveToPosition takes, so the slot is found in the current
            // window.
            lock (SaveAndDisposeData)
            {
                if (deleteOld)
                    RealMap[targetIfNothingFoundX, targetIFNothingFoundY] = map;
                else
                {
                    bool setnearchunk = false;

                    for(int x=0,y=0;y<4;x=((x+1==4)?0:x+1),y+=(x==0)?1:0)
                    {
                        if (RealMap[x, y] != null)
                        {
                            var reladdx = map.Location.X - RealMap[x, y].Location.X;
                            var reladdy = map.Location.Y - RealMap[x, y].Location.Y;

                            // A segment that falls outside the window is not stored. With the
                            // anchor at slot (1,1) holding (5,7), segment (8,7) would need slot x
                            // = 4 and is dropped.
                            if (x + reladdx >= 0 && x + reladdx < 4 && y + reladdy >= 0 && y + reladdy < 4)
                                RealMap[x + reladdx, y + reladdy] = map;

                            setnearchunk = true;
                            break;
                        }
                    }

                    if (!setnearchunk)
                        RealMap[targetIfNothingFoundX, targetIFNothingFoundY] = map;
                }
            }
        }
        /// <summary>
        /// FileMode.Create replaces any existing file for that location. The folder is created
        /// first for custom path functions that point into subfolders. Errors in SaveRealMapToData
        /// are not caught here.
        /// </summary>
        void SaveSegment(MapSegment<T> seg)
        {
            var msd = SaveRealMapToData(seg);

            var path = GetSegmentLocationPath(seg.Location);
            var folder = new FileInfo(path).DirectoryName;

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            var str = new FileStream(path, FileMode.Create);
            var w = new BinaryWriter(str);                    
            
            // With ForceSaveMap set, write errors reach the caller. Otherwise they are ignored.
            // Either way the streams are closed.
            try
            {
                if (ForceSaveMap)
                    WriteBinaryDataToFile(msd, w);
                else
                {
                    try
                    {
                        WriteBinaryDataToFile(msd, w);
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                w.Dispose();
                str.Dispose();
            }
        }

        /// <summary>
        /// Direct slot access. Null means the slot is empty, and indices outside 0..3 throw as for
        /// any array.
        /// </summary>
        public MapSegment<T> GetSlot(Point Slot)
        {
            return RealMap[Slot.X,Slot.Y];
        }
        /// <summary>
        /// With no slot given, the new segment is placed relative to the first occupied slot, like
        /// LoadSegment does, or takes slot (0,0) when the window is empty.
        /// </summary>
        public MapSegment<T> CreateSegment(int CellDataSize,object Meta,Point Location)
        {
            var Slot=new Point(0,0);

            for (int x = 0, y = 0; y < 4; x = ((x + 1 == 4) ? 0 : x + 1), y += (x == 0) ? 1 : 0)
            {
                if (RealMap[x, y] != null)
                {
                    // A Location more than the window's reach from the anchor gives a slot outside
                    // 0..3, and the indexing in the other overload then throws.
                    Slot = new Point(x + Location.X - RealMap[x, y].Location.X, y + Location.Y - RealMap[x, y].Location.Y);
                    break;
                }
            }

            return CreateSegment(CellDataSize, Meta, Location, Slot);
        }
        /// <summary>
        /// Creates an empty segment of SegmentSize and puts it straight into the slot. The worker
        /// never loads over an occupied slot, but whatever was in the slot is replaced without
        /// being queued for saving.
        /// </summary>
        public MapSegment<T> CreateSegment(int CellDataSize,object Meta,Point Location,Point Slot)
        {
            var seg = new MapSegment<T>(DrawingOptions.SegmentSize);
            seg.ConstantCellDataSize = CellDataSize;
            seg.Meta = Meta;
            seg.Location = Location;

            RealMap[Slot.X, Slot.Y] = seg;

            return seg;
        }

        public MapDrawingOptions DrawingOptions { get; private set; }
        public MapPosF ActualLocation { get; private set; }

        /// <summary>
        /// Looks up the loaded segment whose location equals pos.SegmentPos. pos is used as given,
        /// because CellPos is not passed through Optimize here.
        /// </summary>
        public T this[MapPos pos]
        {
            get
            {
                for (int x = 0, y = 0; y < 4; x = (x + 1 == 4) ? 0 : x + 1, y += (x == 0) ? 1 : 0)
                {
                    if (RealMap[x, y] != null && RealMap[x, y].Location == pos.SegmentPos)
                        return RealMap[x, y].GetCell(pos.CellPos);
                }
                // A segment that is not loaded reads as default(T).
                return default(T);
            }
            set
            {
                // Setting a cell in a segment that is not loaded does nothing.
                for (int x = 0, y = 0; y < 4; x = (x + 1 == 4) ? 0 : x + 1, y += (x == 0) ? 1 : 0)
                {
                    if (RealMap[x, y] != null && RealMap[x, y].Location == pos.SegmentPos)
                        RealMap[x, y].SetCell(pos.CellPos,value);
                }
            }
        }

        /// <summary>
        /// Clips to the control, moves the origin to its centre and scales by Zoom, then draws each
        /// visible cell at its offset from ActualLocation. The transform and clip are restored at
        /// the end, and Stats times the whole draw.
        /// </summary>
        internal override void DoDraw(Graphic.Graphics g)
        {
            if (!Visible)
                return;

            Stats.Start();
            var t = g.Transform.StoreTransform();
            g.Clip.AppendClip(new RectangleF(absoluteOptions.Location, absoluteOptions.Size));

            g.Transform.TranslateTransform(absoluteOptions.Location.X + absoluteOptions.Size.Width / 2f, absoluteOptions.Location.Y + absoluteOptions.Size.Height / 2f);
            g.Transform.ScaleTransform(DrawingOptions.Zoom.Width, DrawingOptions.Zoom.Height);

            MapRect VisibleArea = VisPort();

            var sct = g.Transform.StoreTransform();

            // Layers form the outer loop, so a layer is drawn for every segment before the next
            // layer starts, and higher layers come out on top.
            for (int l = 0; l < DrawingOptions.LayerCount; l++)
            {
                foreach (var seg in RealMap)
                    if (seg != null && VisibleArea.Contains(seg.Location))
                        for (int cx = 0, cy = 0; cy < DrawingOptions.SegmentSize.Height; cx = (cx + 1 == DrawingOptions.SegmentSize.Width) ? 0 : cx + 1, cy += (cx == 0) ? 1 : 0)
                        {
                            if (seg[cx, cy] != null&&VisibleArea.Contains(new MapPos(seg.Location,new Point(cx,cy))))
                            {
                                // The cell's offset from ActualLocation, counted in cells and
                                // scaled by DrawCellSize, places it relative to the centre.
                                var dist = MapPosF.DistSize(ActualLocation, (MapPosF)new MapPos(seg.Location,new Point(cx,cy)), DrawingOptions.SegmentSize);

                                g.Transform.TranslateTransform(dist.Width * DrawingOptions.DrawCellSize.Width, dist.Height * DrawingOptions.DrawCellSize.Height);
                                seg[cx, cy].Draw(g, l, DrawingOptions);

                                // Reset to the centred, zoomed transform so each cell's offset is
                                // not added to the one before.
                                g.Transform.ReloadTransform(sct);
                            }
                        }
            }

            // Sprites are drawn after all layers, inside the same clip and transform.
            Sprites.Draw(g);

            g.Clip.RemoveClip();
            g.Transform.ReloadTransform(t);
            Stats.Stop();
        }
        /// <summary>
        /// Counts how many cells fit across the control at the current zoom, plus 2. A 400×300
        /// control at zoom 2 with 10×10 cells gives 200×150, then 20×15, then 22×17. Abs means a
        /// negative zoom gives the same count.
        /// </summary>
        public Size MaxSize()
        {
            var Zoom = new SizeF(Math.Abs(DrawingOptions.Zoom.Width), Math.Abs(DrawingOptions.Zoom.Height));
            var ZoomedSize = new SizeF(absoluteOptions.Size.Width / Zoom.Width, absoluteOptions.Size.Height / Zoom.Height);
            var AmountSize = new SizeF(ZoomedSize.Width / DrawingOptions.DrawCellSize.Width,ZoomedSize.Height/DrawingOptions.DrawCellSize.Height);

            return new Size(2 +(int)Math.Ceiling(AmountSize.Width),2+(int)Math.Ceiling(AmountSize.Height));
        }
        /// <summary>
        /// Halves MaxSize with shifts (22×17 gives 11×8) and spans that many cells on each side of
        /// the view position. Both corners are normalised into valid segment and cell pairs.
        /// </summary>
        public MapRect VisPort()
        {
            var size = MaxSize();
            var msize = new Size(size.Width >> 1, size.Height >> 1);
            var pos1 = (MapPos)ActualLocation;
            var pos2 = (MapPos)ActualLocation;

            pos1.CellPos -= msize;
            pos2.CellPos += msize;

            pos1.Optimize(DrawingOptions.SegmentSize);
            pos2.Optimize(DrawingOptions.SegmentSize);

            return new MapRect(pos1,pos2);
        }

        /// <summary>
        /// Background work stops here once the segment in hand is done, and queued saves that have
        /// not run yet are not written.
        /// </summary>
        public void Dispose()
        {
            // The worker checks the flag only at the top of its loop, so Join can wait through up
            // to one 500 ms sleep.
            Disposed = true;
            BGWorker.Join();
        }

        #region Events
        public event MouseOnCellHandler MDownCell;
        public event MouseOnCellHandler MMoveCell;
        public event MouseOnCellHandler MUpCell;

        /// <summary>
        /// Turns a control-space point into a map position. The offset from the centre is undone
        /// for zoom and divided by cell size, then added to ActualLocation and rounded down to the
        /// cell under the point.
        /// </summary>
        MapPos ComputePos(Point p)
        {
            PointF pos = ((PointF)p) - new SizeF(absoluteOptions.Location) - new SizeF(absoluteOptions.Size.Width / 2f, absoluteOptions.Size.Height / 2f);

            // Negating here and subtracting below cancel out, so the net effect adds the offset.
            // With the control at (0,0), size 200×200, zoom 1 and 10-pixel cells, a click at
            // (125,100) gives offset 2.5 cells, and from cell 0 Floor lands on cell 2.
            pos = new PointF(-pos.X / DrawingOptions.Zoom.Width, -pos.Y / DrawingOptions.Zoom.Height);
            pos = new PointF(pos.X / DrawingOptions.DrawCellSize.Width, pos.Y / DrawingOptions.DrawCellSize.Height);

            // Floor, not truncation, so a point just left of cell 0 maps to cell -1, which
            // Optimize then moves into the previous segment.
            var retPos = new MapPos(ActualLocation.SegmentPos, new Point((int)Math.Floor(ActualLocation.CellPos.X - pos.X), (int)Math.Floor(ActualLocation.CellPos.Y - pos.Y)));

            retPos.Optimize(DrawingOptions.SegmentSize);

            return retPos;
        }

        /// <summary>
        /// Returning true marks the press as handled by this map. The event gets the cell under the
        /// point, even if that cell's segment is not loaded.
        /// </summary>
        internal override bool DoMDown(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            if(p.Inner(new RectangleF(absoluteOptions.Location,absoluteOptions.Size)))
            {
                if (MDownCell != null)
                    MDownCell(ComputePos(p),e);

                return true;
            }

            return false;
        }
        internal override bool DoMMove(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            if (p.Inner(new RectangleF(absoluteOptions.Location, absoluteOptions.Size)))
            {
                if (MMoveCell != null)
                    MMoveCell(ComputePos(p), e);

                return true;
            }

            return false;
        }
        internal override bool DoMUp(Point p, MouseEvents e)
        {
            if (!Visible)
                return false;

            if (p.Inner(new RectangleF(absoluteOptions.Location, absoluteOptions.Size)))
            {
                if (MUpCell != null)
                    MUpCell(ComputePos(p), e);

                return true;
            }

            return false;
        }
        #endregion

        public SpriteManagement<T> Sprites { get; private set; }
    }

    /// <summary>
    /// Settings shared by drawing, hit testing and saving.
    /// </summary>
    public class MapDrawingOptions
    {
        const int Standard_LayerCount = 1;
        /// <summary>
        /// Not yet used
        /// </summary>
        public Point ActiveSegment;
        /// <summary>
        /// Not yet used
        /// </summary>
        public PointF ActiveLocation;

        /// <summary>
        /// Cells per segment along each axis. Drawing, VisPort, ComputePos and saveRealMapToData
        /// all rely on it.
        /// </summary>
        public Size SegmentSize;
        /// <summary>
        /// Pixel size of one cell at zoom 1.
        /// </summary>
        public SizeF DrawCellSize;
        
        /// <summary>
        /// Scale per axis around the control centre. A negative value mirrors the axis, and MaxSize
        /// uses its absolute value.
        /// </summary>
        public SizeF Zoom;

        /// <summary>
        /// Number of passes DoDraw makes over every visible cell, each passing its layer index to
        /// the cell's Draw.
        /// </summary>
        public int LayerCount = Standard_LayerCount;

        public MapDrawingOptions(int LayerCount, Size SegmentSize, SizeF DrawCellSize,SizeF Zoom){
            this.LayerCount = LayerCount;
            this.SegmentSize = SegmentSize;
            this.DrawCellSize = DrawCellSize;

            this.Zoom = Zoom;
        }
    }

    /// <summary>
    /// A map coordinate given as a segment plus a cell inside it. It is in normal form when 0 ≤
    /// CellPos &lt; SegmentSize on both axes.
    /// </summary>
    public struct MapPos
    {
        public Point SegmentPos;
        public Point CellPos;

        public MapPos(Point SegmentPos, Point CellPos)
        {
            this.SegmentPos = SegmentPos;
            this.CellPos = CellPos;
        }

        /// <summary>
        /// Moves whole segments out of CellPos into SegmentPos. With size 16, X = -1 becomes cell
        /// 15 of the segment one to the left, X = -17 becomes cell 15 two segments left, and X = 35
        /// becomes cell 3 two segments right.
        /// </summary>
        public void Optimize(Size SegmentSize)
        {
            int i;
            if (CellPos.X < 0)
            {
                // Floor on the float quotient rounds negative values down, so the cell ends at 0
                // or above. Plain integer division would round toward zero.
                i = (int)Math.Floor(CellPos.X / (float)SegmentSize.Width);

                CellPos.X -= i* SegmentSize.Width;
                SegmentPos.X += i;
            }

            if(CellPos.X>=SegmentSize.Width)
            {
                i = CellPos.X / SegmentSize.Width;

                CellPos.X -= i* SegmentSize.Width;
                SegmentPos.X += i;
            }

            if (CellPos.Y < 0)
            {
                i = (int)Math.Floor(CellPos.Y / (float)SegmentSize.Height);

                CellPos.Y -= i * SegmentSize.Height;
                SegmentPos.Y += i;
            }

            if (CellPos.Y >= SegmentSize.Height)
            {
                i = CellPos.Y / SegmentSize.Height;

                CellPos.Y -= i * SegmentSize.Height;
                SegmentPos.Y += i;
            }
        }
        /// <summary>
        /// Signed cell distance from p1 to p2, with each segment step counted as SegmentSize cells.
        /// With size 16, cell 15 of segment 0 to cell 0 of segment 1 gives 16 - 15 = 1.
        /// </summary>
        public static Size DistSize(MapPos p1, MapPos p2, Size SegmentSize)
        {
            var ret = new Size(0, 0);

            ret.Width += (p2.SegmentPos.X - p1.SegmentPos.X) * SegmentSize.Width;
            ret.Height += (p2.SegmentPos.Y - p1.SegmentPos.Y) * SegmentSize.Height;

            ret.Width += p2.CellPos.X - p1.CellPos.X;
            ret.Height += p2.CellPos.Y - p1.CellPos.Y;

            return ret;
        }

        /// <summary>
        /// Compares the fields as stored, so unnormalised positions that name the same cell can
        /// compare unequal: (0,0)/(16,0) versus (1,0)/(0,0) with size 16.
        /// </summary>
        public static bool operator ==(MapPos mp1, MapPos mp2)
        {
            return mp1.SegmentPos == mp2.SegmentPos && mp1.CellPos == mp2.CellPos;
        }
        public static bool operator !=(MapPos mp1, MapPos mp2)
        {
            return !(mp1 == mp2);
        }
        /// <summary>
        /// ValueType.Equals compares the struct's fields, which matches the operator above.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
    }
}
