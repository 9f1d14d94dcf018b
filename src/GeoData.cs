/*
 * Gathers NetCDF files from a folder tree and keeps two kinds: files with a "stage" variable that
 * have at least one date inside the inclusive start–end window, and files with a "dem" variable.
 * From the kept files it builds one merged stage time series and a DEM map. The constructor does
 * this in three steps: a filtering pass over every file, a loading pass that shows a progress form
 * while joining matching stage files onto the time series, and a createDem call that reads only
 * the already filtered ncFiles. GetStage answers queries only inside the same inclusive window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DalsaLor
{
    class GeoData
    {
        private string path;
        private Date StartDate;
        private Date EndDate;
        private GeoMap DEM_map;
        private TimeSeries timeseries;
        private string[] ncFiles;


        /// <summary>
        /// initiate a GeoData object as if you were importing netcdf files from a calibration run
        /// </summary>
        /// <param name="path"></param>
        /// <param name="startDate">the start date of the run</param>
        /// <param name="endDate">the end date of the run</param>
        public GeoData(string path, Date startDate, Date endDate)
        {
            this.path = path;
            this.StartDate = startDate;
            this.EndDate = endDate;
            List<Date> dates = new List<Date>();
            this.timeseries = null;

            // A missing folder fails here, before any file is opened.
            if (!System.IO.Directory.Exists(path))
                throw new System.IO.DirectoryNotFoundException();

            // The search is recursive, so .nc files in every subfolder are considered.
            ncFiles = System.IO.Directory.GetFiles(path, "*.nc", System.IO.SearchOption.AllDirectories);
            int ncid;
            List<string> tmpNcFiles = new List<string>();
            List<Date> tmpDates = null;

            for (int i = 0; i < ncFiles.Length; i++)
            {
                NetCDF.nc_open(ncFiles[i], NetCDF.cmode.NC_NOWRITE, out ncid);
                if (NetCDF.CheckVariable(ncid, "stage"))
                {
                    tmpDates = NetCDF.getDates(ncid);
                    
                    for (int j = 0; j < tmpDates.Count; j++)
                    {
                        // The window is inclusive at both ends, and one matching date is enough.
                        // Example: with start January and end March, a file dated December and
                        // February is kept because February passes.
                        if( (tmpDates[j].isAfter(startDate) && tmpDates[j].isBefore(endDate)) || tmpDates[j].Equals(startDate) || tmpDates[j].Equals(endDate))
                        {
                            tmpNcFiles.Add(ncFiles[i]);
                            // Setting j to Count ends the date loop at the first match, so each
                            // file is added at most once.
                            j = tmpDates.Count; /* break out of the loop */
                        }
                    }
                }
                else if (NetCDF.CheckVariable(ncid, "dem"))
                {
                    // DEM files are kept whatever their dates are.
                    tmpNcFiles.Add(ncFiles[i]);
                }
                NetCDF.nc_close(ncid);
            }
            // ncFiles now holds only the kept files, and createDem scans this reduced list.
            ncFiles = tmpNcFiles.ToArray();
            Progress form = new Progress(false);
            form.StartPosition = FormStartPosition.CenterScreen;
            form.Show();

            for (int i = 0; i < ncFiles.Length; i++)
            {
                form.Update("reading " + ncFiles[i]);
                NetCDF.nc_open(ncFiles[i], NetCDF.cmode.NC_NOWRITE, out ncid);
                if (NetCDF.CheckVariable(ncid, "stage"))
                {
                    dates = NetCDF.getDates(ncid);
                    bool done = false;
                    for (int j = 0; j < dates.Count && !done; j++)
                    {
                        if ((dates[j].isAfter(startDate) && dates[j].isBefore(endDate)) || dates[j].Equals(startDate) || dates[j].Equals(endDate))
                        {
                            // The first matching file starts the series. Each later one is joined
                            // to the existing series with the two-series constructor, in the order
                            // GetFiles returned the files.
                            if (this.timeseries == null)
                                this.timeseries = new TimeSeries(ncFiles[i], "stage", false);
                            else
                                this.timeseries = new TimeSeries(this.timeseries, new TimeSeries(ncFiles[i], "stage", false));
                            done = true; /* break out of the loop */
                        }
                    }
                }
                NetCDF.nc_close(ncid);
            }
            form.Update("Loading DEM");
            // The DEM is loaded after the stage files. createDem throws FileNotFoundException when
            // no kept file has a "dem" variable.
            createDem();
            form.Hide();
        }

        /// <summary>
        /// Opens each kept file in turn, and the first one with a "dem" variable wins. The handle
        /// is closed before the GeoMap constructor opens the same file again.
        /// </summary>
        private void createDem()
        {
            int ncid;
            for (int i = 0; i < this.ncFiles.Length; i++)
            {
                NetCDF.nc_open(ncFiles[i], NetCDF.cmode.NC_NOWRITE, out ncid);
                if (NetCDF.CheckVariable(ncid, "dem"))
                {
                    NetCDF.nc_close(ncid);
                    this.DEM_map = new GeoMap(ncFiles[i], "dem");
                    return;
                }
                NetCDF.nc_close(ncid);
            }
            throw new System.IO.FileNotFoundException();
        }

        public GeoMap DEM_MAP
        {
            get { return this.DEM_map; }
        }

        /// <summary>
        /// Returns null when no stage file matched the window, or when the date falls outside the
        /// inclusive window.
        /// </summary>
        public GeoMap GetStage(Date StageDate)
        {
            if (timeseries != null && ((StageDate.isAfter(StartDate) && StageDate.isBefore(EndDate)) || this.StartDate.Equals(StageDate) || this.EndDate.Equals(StageDate)))
            {
                return timeseries.getMap(StageDate); 
            }
            return null;
        }
    }
}
