/*
 * Holds one grid of values indexed [column, row], with NaN for no data, together with its
 * lower-left corner, cell size and date. It converts the grid to and from a binary layout, a
 * NetCDF variable and a header-plus-rows ASCII grid. Cells are stored in a Compressed2dArray, and
 * every read goes through GetValue, which turns out-of-range indices into NaN. Max, Min, Average
 * and NumCells are computed together on the first access to any of them and then cached. findMask
 * and the subtraction operator build new grids from existing ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DalsaLor
{
    class GeoMap : IComparable
    {
        Compressed2dArray map;
        Date date;
        MapInfo mapInfo;
        private string name;
        private double max;
        private double min;
        private double average;
        private int numCells;
        private bool statsCalculated;

        /// <summary>
        /// Reads the layout that ToFileBinary writes: date type, year, month, a day only for
        /// YearMonthDay dates, then ncols, nrows, the x corner, y corner and cell size, then
        /// ncols*nrows floats with y as the outer loop. The name field is not read.
        /// </summary>
        public GeoMap(BinaryReader br)
        {
            Date.DateType dateType = (Date.DateType)br.ReadInt32();
            int year = br.ReadInt32();
            int month = br.ReadInt32();
            int day;
            if (dateType == Date.DateType.YearMonthDay)
            {
                day = br.ReadInt32();
                this.date = new Date(year, month, day);
            }
            else
                this.date = new Date(year, month);

            int ncols = br.ReadInt32();
            int nrows = br.ReadInt32();
            double xcorner = br.ReadDouble();
            double ycorner = br.ReadDouble();
            double cellsize = br.ReadDouble();
            this.mapInfo = new MapInfo(xcorner, ycorner, cellsize);
            // The array is indexed [x, y], so each row of the stream fills one y across all
            // columns.
            float[,] map = new float[ncols, nrows];
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    map[x, y] = br.ReadSingle();
                }
            }
            this.map = new Compressed2dArray(map);
            this.statsCalculated = false;
        }

        /// <summary>
        /// creates a *GeoMap* object from a NetCDF file
        /// </summary>
        /// <param name="netCdfFile">the location of the netCDF file containing the data</param>
        /// <param name="variableName">the variable to be extracted from the netCDF file</param>
        public GeoMap(string netCdfFile, string variableName)
        {
            this.name = variableName;
            int ncid;
            NetCDF.nc_open(netCdfFile, NetCDF.cmode.NC_NOWRITE, out ncid);
            float[,] map = NetCDF.readVariable2D(ncid, variableName);
            this.mapInfo = NetCDF.getMapInfo(ncid);
            NetCDF.nc_close(ncid);
            this.date = Date.NOT_A_DATE;

            // This check runs after nc_close, so the file handle is released before the exception
            // is thrown.
            if (mapInfo == null)
                throw new Exception("Unable to construct GeoMap from NetCDF file: " + netCdfFile);
            this.map = new Compressed2dArray(map);
        }

        public GeoMap(string fileName)
        {
            this.readASCIIFile(fileName);
        }

        public GeoMap(float[,] map, MapInfo mapInfo, Date date)
        {
            this.map = new Compressed2dArray(map);
            this.mapInfo = new MapInfo(mapInfo);
            this.date = date;
            this.statsCalculated = false;
        }

        public GeoMap(GeoMap map) : this(map.Map, map.MapInfo, map.Date)
        {}

        /// <summary>
        /// The date comes from the file name, and any failure there falls back to NOT_A_DATE.
        /// GetMapInfo consumes the six header lines and leaves the reader at the first data row.
        /// </summary>
        private void readASCIIFile(string fileName)
        {
            try
            {
                this.date = Date.fromFileName(fileName);
            }
            catch
            {
                this.date = Date.NOT_A_DATE;
            }
            StreamReader file = new FileInfo(fileName).OpenText();
            int ncols, nrows, noData;
            this.mapInfo = GetMapInfo(file, out ncols, out nrows, out noData);
            if (mapInfo == null)
            {
                file.Close();
                throw new Exception("Unable to construct GeoMap from ASCII file: " + fileName);
            }
            float[,] m = new float[ncols, nrows];

            char[] delimiter = { ' ' };
            try
            {
                string[] splitStr;
                float val;
                for (int y = 0; y < nrows; y++)
                {
                    // A row with fewer than ncols entries makes the indexing throw. The catch
                    // closes the reader and rethrows.
                    splitStr = file.ReadLine().Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                    for (int x = 0; x < ncols; x++)
                    {
                        val = float.Parse(splitStr[x]);
                        // The comparison truncates toward zero. Example: with noData -9999, a
                        // value of -9999.5 truncates to -9999 and is also stored as NaN.
                        if ((int)val == noData)
                            m[x, y] = float.NaN;
                        else
                            m[x, y] = val;
                    }
                }
            }
            catch
            {
                file.Close();
                throw;
            }
            file.Close();
            
            map = new Compressed2dArray(m);
        }

        /// <summary>
        /// iterates through the whole map and finds a value that is not in the map.
        /// 
        /// If the map is empty, findNoDataValue returns "-1" 
        /// </summary>
        /// <returns></returns>
        private int findNoDataValue()
        {
            // Finds an integer below every non-NaN cell. It starts one below cell (0,0), or at 0
            // if that cell is NaN, then lowers the candidate to truncated value minus two whenever
            // a cell's truncated value minus one reaches it. Example: cells 5, 3, 4 give a start
            // of 4, then 5 lowers it to 3, 3 lowers it to 1, and 4 leaves it; the result is 1.
            int retval;
            if (double.IsNaN(GetValue(0, 0)))
                retval = 0;
            else
                retval = (int)GetValue(0, 0) - 1;
            int x_len = this.NCols;
            int y_len = this.NRows;
            for (int j = 0; j < y_len; j++)
            {
                for (int i = 0; i < x_len; i++)
                {
                    if (!double.IsNaN(this.GetValue(i, j)))
                    {
                        if ((int)this.GetValue(i, j) - 1 <= retval)
                            retval = (int)this.GetValue(i, j) - 2;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The header lines are written in the fixed order that GetMapInfo reads. NaN cells are
        /// written as the computed noData value, and rows run from y = 0, each value followed by a
        /// space.
        /// </summary>
        public void ToFileASCII(string fileName)
        {
            int noData = this.findNoDataValue();

            FileInfo newFile = new FileInfo(fileName);
            StreamWriter file = newFile.CreateText();
            file.WriteLine("ncols         " + this.NCols);
            file.WriteLine("nrows         " + this.NRows);
            file.WriteLine("xllcorner     " + this.MapInfo.Xcorner);
            file.WriteLine("yllcorner     " + this.MapInfo.Ycorner);
            file.WriteLine("cellsize      " + this.MapInfo.CellSize);
            file.WriteLine("NODATA_value  " + noData);
            int x_len = this.NCols;
            int y_len = this.NRows;
            string outputStr;
            for (int j = 0; j < y_len; j++)
            {
                outputStr = "";
                for (int i = 0; i < x_len; i++)
                {
                    if (double.IsNaN(GetValue(i, j)))
                        outputStr += noData + " ";
                    else
                        outputStr += GetValue(i, j) + " ";
                }
                file.WriteLine(outputStr);
            }
            file.Close();
        }

        /// <summary>
        /// Field order must match the binary constructor, and the day is written only for
        /// YearMonthDay dates.
        /// </summary>
        public void ToFileBinary(BinaryWriter bw)
        {
            bw.Write((int)this.date.TypeOfDate);
            bw.Write(this.date.Year);
            bw.Write(this.date.Month);
            if (this.date.TypeOfDate == Date.DateType.YearMonthDay)
                bw.Write(this.date.Day);
            bw.Write(this.NCols);
            bw.Write(this.NRows);
            bw.Write(this.MapInfo.Xcorner);
            bw.Write(this.MapInfo.Ycorner);
            bw.Write(this.MapInfo.CellSize);

            int xLen = this.NCols;
            int yLen = this.NRows;
            for (int j = 0; j < yLen; j++)
            {
                for (int i = 0; i < xLen; i++)
                {
                    bw.Write((float)this.GetValue(i, j));
                }
            }            
        }

        /// <summary>
        /// Out-of-range indices return NaN here. Compressed2dArray itself would throw for them.
        /// </summary>
        public double GetValue(int x, int y)
        {
            if (x < 0 || x > this.NCols - 1 || y < 0 || y > this.NRows - 1)
                return double.NaN;
            return map.GetValue(x, y);
        }

        /// <summary>
        /// Returns null when the file cannot be opened or its header does not parse.
        /// </summary>
        public static MapInfo GetMapInfo(string fileName)
        {
            StreamReader file;
            try
            {
                file = new FileInfo(fileName).OpenText();
            }
            catch
            {
                return null;
            }
            MapInfo m = GetMapInfo(file);
            file.Close();
            return m;
        }

        /* NOTE: this does not close the stream when it's done */
        private static MapInfo GetMapInfo(StreamReader file)
        {
            int ncols, nrows, noData;
            return GetMapInfo(file, out ncols, out nrows, out noData);
        }


        /* NOTE: this does not close the stream when it's done */
        private static MapInfo GetMapInfo(StreamReader file, out int ncols, out int nrows, out int noData)
        {
            try
            {
                char[] delimiter = { ' ' };
                // Each of the first six lines is split into at most two parts, and the second part
                // is parsed. The label text is never checked, so only line order matters. Any
                // parse failure sets all outs to zero and returns null.
                ncols = int.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                nrows = int.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                double xCorner = double.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                double yCorner = double.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                double cellSize = double.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                noData = int.Parse(file.ReadLine().Split(delimiter, 2 /* HACK: only parse the first two elements */, StringSplitOptions.RemoveEmptyEntries)[1]);
                return new MapInfo(xCorner, yCorner, cellSize);

            }
            catch
            {
                ncols = 0;
                nrows = 0;
                noData = 0;
                return null;
            }
        }

        // writes a mask map (1 where any map in the folder has a non-zero value) to mask.asc in the folder
        public static void findMask(string folder)
        {
            // Files that do not load as ASCII grids are skipped. The first map that loads fixes
            // the grid size and MapInfo, and maps whose MapInfo differs are ignored.
            string[] files = Directory.GetFiles(folder);
            List<GeoMap> maps = new List<GeoMap>();

            for (int i = 0; i < files.Length; i++)
            {
                Console.WriteLine(files[i]);
                try
                {
                    maps.Add(new GeoMap(files[i]));
                }
                catch
                { }
            }

            if (maps.Count == 0)
                return;

            float[,] newMap = new float[maps[0].NCols, maps[0].NRows];

            for (int j = 0; j < newMap.GetLength(1); j++)
            {
                for (int i = 0; i < newMap.GetLength(0); i++)
                {
                    // Cells start as NaN and become 1 only where some map has a value that is not
                    // zero and not NaN. When written, the NaN cells use the value from
                    // findNoDataValue, which is -1 for a mask of only NaN and 1 cells.
                    newMap[i, j] = float.NaN;
                }
            }

            for (int i = 0; i < maps.Count; i++)
            {
                if (maps[i].MapInfo.Equals(maps[0].MapInfo))
                {
                    for (int j = 0; j < maps[i].NRows; j++)
                    {
                        for (int k = 0; k < maps[i].NCols; k++)
                        {
                            if (maps[i].GetValue(k, j) != 0 && !double.IsNaN(maps[i].GetValue(k, j)))
                                newMap[k, j] = 1;
                        }
                    }
                }
            }
            GeoMap tmp = new GeoMap(newMap, maps[0].MapInfo, null);
            tmp.ToFileASCII(folder + "\\mask.asc");

        }

        /// <summary>
        /// NaN cells are skipped, and min and max take the first valid cell before any comparing is
        /// done. With no valid cells, average is 0/0, which is NaN.
        /// </summary>
        private void calculateStatistics()
        {
            double sum = 0;
            this.numCells = 0;
            this.min = double.NaN;
            this.max = double.NaN;
            double tmp;
            int x_len = this.NCols;
            int y_len = this.NRows;
            for (int y = 0; y < y_len; y++)
            {
                for (int x = 0; x < x_len; x++)
                {
                    tmp = this.GetValue(x, y);
                    if (!double.IsNaN(tmp))
                    {
                        this.numCells++;
                        if (double.IsNaN(this.max))
                            this.max = tmp;
                        else if (tmp > this.max)
                            this.max = tmp;
                        if (double.IsNaN(this.min))
                            this.min = tmp;
                        else if (tmp < this.min)
                            this.min = tmp;
                        sum += tmp;
                    }
                }
            }
            this.average = sum / this.numCells;
            this.statsCalculated = true;
        }


        public double Max
        {
            get
            {
                if (!this.statsCalculated)
                    this.calculateStatistics();
                return this.max;
            }
        }

        public double Min
        {
            get
            {
                if (!this.statsCalculated)
                    this.calculateStatistics();
                return this.min;
            }
        }

        public double Average
        {
            get
            {
                if (!this.statsCalculated)
                    this.calculateStatistics();
                return this.average;
            }
        }

        public int NumCells
        {
            get
            {
                if (!this.statsCalculated)
                    this.calculateStatistics();
                return this.numCells;
            }
        }

        public int NCols
        {
            get { return map.GetLength(0); }
        }

        public int NRows
        {
            get { return map.GetLength(1); }
        }

        /// <summary>
        /// Returns a copy, so callers cannot share this map's MapInfo instance.
        /// </summary>
        public MapInfo MapInfo
        {
            get { return new MapInfo(this.mapInfo); }
        }

        public Date Date
        {
            get { return this.date; }
        }

        /// <summary>
        /// Rebuilds a full array on each call, so editing it does not change this map.
        /// </summary>
        public float[,] Map
        {
            get { return this.map.GetArray(); }
        }

        /// <summary>
        /// Orders maps by date. A null or a different type puts this map after it.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj.GetType() != this.GetType())
                return 1;
            GeoMap gmap = (GeoMap)obj;
            if (this.Date.isAfter(gmap.Date))
                return 1;
            if (this.Date.isBefore(gmap.Date))
                return -1;
            return 0;
        }


        /// <summary>
        /// The row is flipped because row 0 is the top. Example: Ycorner 0, cell size 10 and 5 rows
        /// give row 4 for Y = 3 and row 0 for Y = 49. Points outside the grid give NaN.
        /// </summary>
        public double GetValue(DPoint utmPoint)
        {
            int x = (int)Math.Floor((utmPoint.X - this.mapInfo.Xcorner) / this.mapInfo.CellSize);
            int y = this.NRows - (int)Math.Floor((utmPoint.Y - this.mapInfo.Ycorner) / this.MapInfo.CellSize) - 1;
            return GetValue(x, y);
        }

        /// <summary>
        /// Both maps must have equal MapInfo and size. A NaN on either side gives NaN in that cell,
        /// and the result takes the minuend's date.
        /// </summary>
        public static GeoMap operator -(GeoMap minuend, GeoMap subtrahend)
        {
            if (!minuend.MapInfo.Equals(subtrahend.MapInfo) || minuend.NCols != subtrahend.NCols || minuend.NRows != subtrahend.NRows)
                throw new ArgumentException("spatial properties of maps must be the same");
            int x_len = minuend.NCols;
            int y_len = minuend.NRows;
            float[,] map = new float[x_len, y_len];
            for (int j = 0; j < y_len; j++)
            {
                for (int i = 0; i < x_len; i++)
                {
                    map[i, j] = (float)(minuend.GetValue(i, j) - subtrahend.GetValue(i, j));
                }
            }
            return new GeoMap(map, minuend.MapInfo, minuend.Date);
        }

    }
}
