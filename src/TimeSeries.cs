using System.Collections.Generic;

namespace DalsaLor
{
    /// <summary>
    /// The maps of one (time, y, x) variable, one GeoMap a date, in date order.
    /// </summary>
    class TimeSeries
    {
        private List<GeoMap> maps = new List<GeoMap>();

        /// <param name="unused">every caller passes false; it selects nothing here</param>
        public TimeSeries(string file, string variable, bool unused)
        {
            int ncid;
            NetCDF.nc_open(file, NetCDF.cmode.NC_NOWRITE, out ncid);
            float[,,] data = NetCDF.readVariable3D(ncid, variable);
            List<Date> dates = NetCDF.getDates(ncid);
            MapInfo mapInfo = NetCDF.getMapInfo(ncid);
            NetCDF.nc_close(ncid);

            for (int t = 0; t < dates.Count; t++)
            {
                float[,] map = new float[data.GetLength(0), data.GetLength(1)];
                for (int y = 0; y < map.GetLength(1); y++)
                {
                    for (int x = 0; x < map.GetLength(0); x++)
                    {
                        map[x, y] = data[x, y, t];
                    }
                }
                maps.Add(new GeoMap(map, mapInfo, dates[t]));
            }
        }

        public TimeSeries(TimeSeries first, TimeSeries second)
        {
            maps.AddRange(first.maps);
            maps.AddRange(second.maps);
            maps.Sort();
        }

        /// <summary>
        /// The map of that date, or null.
        /// </summary>
        public GeoMap getMap(Date date)
        {
            return maps.Find(delegate(GeoMap m) { return m.Date.Equals(date); });
        }
    }
}
