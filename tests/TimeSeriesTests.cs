/*
 * Loads a stage time series from a grid file, takes the map for one date and checks the values
 * read at three points, then checks that a later date gives no map.
 */
using System.IO;
using Xunit;

namespace DalsaLor.Tests
{
    public class TimeSeriesTests
    {
        [Fact]
        public void MapOfADateHoldsThatDatesCells()
        {
            string file = Path.Combine(Inputs.Grids("b_stage"), "b_stage.nc");
            TimeSeries series = new TimeSeries(file, "stage", false);

            GeoMap map = series.getMap(new Date(2007, 12, 31));
            Assert.Equal(300, map.GetValue(new DPoint(50, 50)));
            Assert.Equal(313, map.GetValue(new DPoint(350, 150)));
            Assert.Equal(324, map.GetValue(new DPoint(450, 250)));
            // The test expects no map for this later date, so getMap must return null here rather
            // than another date's map.
            Assert.Null(series.getMap(new Date(2008, 1, 2)));
        }
    }
}
