/*
 * Checks the NetCDF wrapper, MapInfo equality, GeoData with no stage files, and ASCII grid reading
 * and masking, using grids generated from the test data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DalsaLor.Tests
{
    public class GridDataTests : IDisposable
    {
        public void Dispose()
        {
            // Closes any window a test opened, so its leftover messages do not reach the next
            // test.
            Inputs.CloseAll();
        }

        [Fact]
        public void ErrorTextIsReadWithoutFreeingIt()
        {
            Assert.True(NetCDF.CheckDll());
            // Status 0 must come back as the library's text "No error".
            Assert.Equal("No error", NetCDF.nc_strerror(0));
        }

        [Fact]
        public void MapInfosAreEqualByValue()
        {
            MapInfo info = new MapInfo(0, 0, 100);

            Assert.False(info.Equals(null));
            // The set keeps a single entry only when the two instances share a hash code and
            // Equals returns true.
            Assert.Single(new HashSet<MapInfo> { info, new MapInfo(0, 0, 100) });
        }

        [Fact]
        public void MissingVariableIsRefused()
        {
            int ncid;
            NetCDF.nc_open(Path.Combine(Inputs.Grids("depth"), "depth.nc"), NetCDF.cmode.NC_NOWRITE, out ncid);
            try
            {
                // depth.nc has no variable called "dem", so reading it must throw; the finally
                // block still closes the file.
                Assert.ThrowsAny<Exception>(() => NetCDF.readVariable2D(ncid, "dem"));
            }
            finally
            {
                NetCDF.nc_close(ncid);
            }
        }

        [Fact]
        public void NoStageFileInRangeGivesNoStageMap()
        {
            // The folder holds only the DEM, so no date in the range has a stage map.
            GeoData data = new GeoData(Inputs.Grids("dem"), new Date(2007, 12, 30), new Date(2008, 1, 3));

            Assert.Null(data.GetStage(new Date(2007, 12, 31)));
        }

        [Fact]
        public void AsciiGridsRefuseTruncationAndMaskLeavesNoDataOut()
        {
            string header = "ncols 2\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 100\nNODATA_value -9999\n";
            // The header promises two rows but the body has only one, so the read must fail rather
            // than return a partly filled grid.
            Assert.ThrowsAny<Exception>(() => new GeoMap(Inputs.TextFile(header + "5 6\n")));

            string folder = Path.GetDirectoryName(Inputs.TextFile(header + "5 0\n-9999 0\n"));
            // findMask writes mask.asc beside the grid. The cell holding 5 reads 1, and the two
            // other cells checked read NaN.
            GeoMap.findMask(folder);
            GeoMap mask = new GeoMap(Path.Combine(folder, "mask.asc"));
            Assert.Equal(1, mask.GetValue(0, 0));
            Assert.True(double.IsNaN(mask.GetValue(1, 0)));
            Assert.True(double.IsNaN(mask.GetValue(0, 1)));
        }
    }
}
