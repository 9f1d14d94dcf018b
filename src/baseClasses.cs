/*
 * Supplies the small types behind the grids. MapInfo is a grid's lower-left corner and cell size
 * with value equality. Compressed2dArray stores columns with their leading and trailing NaN runs
 * trimmed off. Observation is a read-only measurement record. GeoMap uses MapInfo.Equals to decide
 * whether two grids line up, and Compressed2dArray to hold its cells.
 */
using System;

namespace DalsaLor
{
    class MapInfo
    {
        
        public readonly double Xcorner;
        public readonly double Ycorner;
        public readonly double CellSize;

        public MapInfo(double xllcorner, double yllcorner, double cellSize)
        {
            this.Xcorner = xllcorner;
            this.Ycorner = yllcorner;
            this.CellSize = cellSize;
        }

        public MapInfo(MapInfo mapInfo)
            : this(mapInfo.Xcorner, mapInfo.Ycorner, mapInfo.CellSize)
        { }

        public override string ToString()
        {
            return "Xcorner: " + Xcorner + ", Ycorner: " + Ycorner + ", CellSize: " + CellSize;
        }

        /// <summary>
        /// All three fields are compared with exact double equality, with no tolerance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
                return false;

            MapInfo mapInfo = (MapInfo)obj;
            
            if (mapInfo.Xcorner != Xcorner)
                return false;
            if (mapInfo.Ycorner != Ycorner)
                return false;
            if (mapInfo.CellSize != CellSize)
                return false;
            return true;
        }

        /// <summary>
        /// Equal fields give equal XOR hashes, which keeps the hash consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Xcorner.GetHashCode() ^ Ycorner.GetHashCode() ^ CellSize.GetHashCode();
        }

    }

    /// <summary>
    /// Each column keeps only the span from its first to its last non-NaN row, and offsets holds
    /// where that span starts. NaN values inside the span are kept. Example: a column of [NaN, 2,
    /// NaN, 4, NaN] gives offset 1 and data [2, NaN, 4].
    /// </summary>
    class Compressed2dArray
    {
        int xSize;
        int ySize;
        int[] offsets;
        float[][] data;

        public Compressed2dArray(float[,] array2d)
        {
            xSize = array2d.GetLength(0);
            ySize = array2d.GetLength(1);
            this.data = new float[xSize][];
            this.offsets = new int[xSize];
            for (int i = 0; i < xSize; i++)
            {
                int startIndex = -1;
                int endIndex = -1;

                for (int j = 0; j < ySize; j++)
                {
                    if (!float.IsNaN(array2d[i, j]))
                    {
                        if (startIndex == -1)
                            startIndex = j;
                        endIndex = j;
                    }

                }

                // A column of only NaN gets an empty array, and its offset stays 0.
                if (endIndex == -1)
                {
                    data[i] = new float[0];
                    continue;
                }
                else
                    this.offsets[i] = startIndex;
                data[i] = new float[endIndex - startIndex + 1];

                for (int j = 0; j < data[i].Length; j++)
                {
                    data[i][j] = array2d[i, j + startIndex];
                }
            }
        }

        /// <summary>
        /// Indices outside the full size throw. Indices inside the size but outside the stored span
        /// read as NaN. Example with the column above: y = 0 maps to -1 and gives NaN, while y = 3
        /// maps to 2 and gives 4.
        /// </summary>
        public float GetValue(int x, int y)
        {
            if (x < 0 || y < 0 || x >= xSize || y >= ySize)
                throw new ArgumentOutOfRangeException("array index invalid: " + x + ", " + y);

            if (data[x].Length == 0)
                return float.NaN;
            y -= offsets[x];
            if (y >= 0 && y < data[x].Length)
                return data[x][y];
            else
                return float.NaN;
        }

        /// <summary>
        /// dimension 0 = x, dimension 1 = y
        /// </summary>
        /// <param name="dimension"></param>
        /// <returns></returns>
        public int GetLength(int dimension)
        {
            if (dimension == 0)
                return xSize;
            if (dimension == 1)
                return ySize;
            throw new ArgumentOutOfRangeException(dimension + " is an invalid dimension number");
        }

        /// <summary>
        /// Expands back to the full size, with trimmed cells returned as NaN.
        /// </summary>
        public float[,] GetArray()
        {
            float[,] retval = new float[GetLength(0), GetLength(1)];
            for (int j = 0; j < GetLength(1); j++)
            {
                for (int i = 0; i < GetLength(0); i++)
                {
                    retval[i, j] = GetValue(i, j);
                }
            }
            return retval;
        }


    }

    /// <summary>
    /// All fields are readonly and are set only by the constructor.
    /// </summary>
    public class Observation
    {
        public readonly DPoint Location;
        public readonly double Measurement;
        public readonly observationType Type;
        public readonly Date date;

        public Observation(DPoint Location, double Measurement, observationType Type, Date date)
        {
            this.Location = Location;
            this.Measurement = Measurement;
            this.Type = Type;
            this.date = date;
        }
    }

}
