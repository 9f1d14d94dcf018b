/*
 * Drives the input window as a user would. It types folder and file paths, picks list entries and
 * clicks Load, then checks the date lists, the column lists, each validation message in order, and
 * the outcomes of a successful load and a failed one. Controls are private fields reached by
 * reflection through Inputs. Modal message boxes are answered and counted by Inputs.Answering.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DalsaLor.Tests
{
    public class InputWindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a fresh, shown
        /// input window.
        /// </summary>
        readonly Form1 form = Inputs.InputWindow();

        public void Dispose()
        {
            Inputs.CloseAll();
        }

        ComboBox List(string name)
        {
            return Inputs.Get<ComboBox>(form, name);
        }

        TextBox Box(string name)
        {
            return Inputs.Get<TextBox>(form, name);
        }

        static string[] Items(ComboBox list)
        {
            return list.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void InputWindowOpens()
        {
            Assert.True(form.Visible);
            Assert.Equal("DalsaLor Plotter", form.Text);
            Assert.Equal("Load", Inputs.Get<Button>(form, "load").Text);
            Assert.NotNull(Inputs.Get<Button>(form, "netCdfPathBrowse").Image);
        }

        [Fact]
        public void GridFolderFillsDateRange()
        {
            string folder = Inputs.Grids("a_stage", "b_stage", "dem");
            Box("netCdfPath").Text = folder;

            // Both stage files together span five days, and the start list lists all of them in
            // display form.
            Assert.Equal(new[] { "12/30/2007", "12/31/2007", "1/1/2008", "1/2/2008", "1/3/2008" }, Items(List("startDate")));
            Assert.Equal(0, List("startDate").SelectedIndex);
            Assert.Equal("1/3/2008", List("endDate").SelectedItem);
            // Reading the dates must leave no file under the grid folder open.
            Assert.Equal(0, Inputs.OpenFiles(folder));

            // A folder with only the DEM has no stage dates, so both lists are cleared.
            Box("netCdfPath").Text = Inputs.Grids("dem");
            Assert.Empty(List("startDate").Items);
            Assert.Empty(List("endDate").Items);
        }

        [Fact]
        public void PickingStartRebuildsEndList()
        {
            Box("netCdfPath").Text = Inputs.Grids("a_stage", "b_stage", "dem");

            // Picking start index 2 (1/1/2008) rebuilds the end list to start at that date, and
            // the end moves to the last date.
            List("startDate").SelectedIndex = 2;
            Assert.Equal(new[] { "1/1/2008", "1/2/2008", "1/3/2008" }, Items(List("endDate")));
            Assert.Equal("1/3/2008", List("endDate").SelectedItem);

            // End is 1/1/2008; moving the start earlier to 12/31/2007 keeps that end, because it
            // is still in the new list.
            List("endDate").SelectedIndex = 0;
            List("startDate").SelectedIndex = 1;
            Assert.Equal("1/1/2008", List("endDate").SelectedItem);

            // Start 1/2/2008 falls after the chosen end, so the end resets to the last date.
            List("startDate").SelectedIndex = 3;
            Assert.Equal(new[] { "1/2/2008", "1/3/2008" }, Items(List("endDate")));
            Assert.Equal("1/3/2008", List("endDate").SelectedItem);
        }

        [Fact]
        public void BrowsedTransectFileFillsColumns()
        {
            string points = Path.Combine(Inputs.Data, "transect.csv");
            // The open-file dialog is answered with the path, as if a user had typed it and
            // pressed Open.
            Inputs.Answering(() => Inputs.Call(form, "TransectPathBrowse_Click", null, EventArgs.Empty), Inputs.FileAnswer(points));

            Assert.Equal(points, Box("TransectFilePath").Text);
            Assert.Equal(new[] { "X", "Y" }, Items(List("TransectX")));
            Assert.Equal(0, List("TransectX").SelectedIndex);
            Assert.Equal(1, List("TransectY").SelectedIndex);
        }

        [Fact]
        public void ObservationFilesFillFiveColumnLists()
        {
            Box("stageObsFilePath").Text = Path.Combine(Inputs.Data, "stageobs.txt");
            Box("depthFilePath").Text = Path.Combine(Inputs.Data, "depthobs.txt");

            foreach (string column in new[] { "X", "Y", "ObserverName", "Date", "Measurement" })
            {
                // Every one of the five lists for each file gets that file's header columns.
                Assert.Equal(new[] { "X", "Y", "Observer", "Date", "Value" }, Items(List("Stage" + column)));
                Assert.Equal(new[] { "X", "Y", "Observer", "Date", "Depth" }, Items(List("Depth" + column)));
            }
            Assert.Equal(0, List("StageX").SelectedIndex);
            Assert.Equal(1, List("DepthY").SelectedIndex);
            // Nothing in the header names a date column the way X and Y are matched, so the date
            // list stays unselected.
            Assert.Equal(-1, List("DepthDate").SelectedIndex);
        }

        [Fact]
        public void ColumnPicksTakeTheLastNameWithXOrY()
        {
            // "Index" contains an x and comes after "x_coord", so X picks index 2; Y picks
            // "y_coord" at index 1.
            Box("TransectFilePath").Text = Inputs.TextFile("x_coord,y_coord,Index\n1,2,3\n");
            Assert.Equal(2, List("TransectX").SelectedIndex);
            Assert.Equal(1, List("TransectY").SelectedIndex);

            // Neither name contains an X or a Y, so both transect lists fall back to index 0.
            Box("TransectFilePath").Text = Inputs.TextFile("Easting,Northing\n1,2\n");
            Assert.Equal(0, List("TransectX").SelectedIndex);
            Assert.Equal(0, List("TransectY").SelectedIndex);

            // The stage lists, unlike the transect lists, stay unselected when no column matches.
            Box("stageObsFilePath").Text = Inputs.TextFile("Easting\tNorthing\tWho\tWhen\tStage\n");
            Assert.Equal(-1, List("StageX").SelectedIndex);
            Assert.Equal(-1, List("StageY").SelectedIndex);
        }

        string LoadAnswer()
        {
            // Single makes the test fail unless the click opens exactly one modal box.
            return Inputs.Answering(() => Inputs.Get<Button>(form, "load").PerformClick()).Single();
        }

        [Fact]
        public void LoadRefusesEachBadInputWithItsOwnMessage()
        {
            // The checks run in a fixed order, and each step here fixes one input so that the next
            // message appears.
            Assert.Equal("DRASARIO grid folder not selected", LoadAnswer());

            Box("netCdfPath").Text = Inputs.Grids("b_stage", "dem");
            Assert.Equal("Points file not loaded", LoadAnswer());

            Box("TransectFilePath").Text = Inputs.TextFile("Easting,Northing\n1,2\n");
            Box("stageObsFilePath").Text = Path.Combine(Inputs.Data, "stageobs.txt");
            // Choosing an observation file calls for a date column, and none has been picked yet.
            Assert.Equal(" stage date not selected", LoadAnswer());

            List("StageDate").SelectedIndex = 3;
            List("StageObserverName").SelectedIndex = 2;
            List("StageMeasurement").SelectedIndex = 3;
            // With the columns picked, the empty width box is rejected next.
            Assert.Equal(" transect width is not valid", LoadAnswer());

            Box("TransectWidthTextBox").Text = "60";
            Box("slopeTextBox").Text = "steep";
            Assert.Equal(" slope is not valid", LoadAnswer());

            // An empty slope passes, while "steep" does not.
            Box("slopeTextBox").Text = "";
            // "Easting,Northing" left both transect lists at index 0, and the same column for X
            // and Y is refused.
            Assert.Equal(" Transect X and Y Collision", LoadAnswer());

            Box("TransectFilePath").Text = Path.Combine(Inputs.Data, "transect.csv");
            // The date and measurement columns are both index 3, so they collide.
            Assert.Equal(" Stage Date Collision", LoadAnswer());
        }

        [Fact]
        public void LoadWithGoodInputsOpensThePlotWindow()
        {
            // Fill supplies valid inputs everywhere, with an empty slope.
            Inputs.Fill(form, "");
            Assert.Empty(Inputs.Answering(() => Inputs.Get<Button>(form, "load").PerformClick()));

            Assert.False(form.Visible);
            // A successful load hides the input window and shows exactly one plot window.
            Assert.True(Application.OpenForms.OfType<Dalsalor>().Single().Visible);
        }

        [Fact]
        public void LoadWithOnePointStopsAtItsMessage()
        {
            Inputs.Fill(form, "", Inputs.TextFile("X,Y\n50,150\n"));

            Exception shown = null;
            // Catches any exception that escapes an event handler on the message loop, so the test
            // can require that none does.
            ThreadExceptionEventHandler failed = (sender, e) => shown = e.Exception;
            Application.ThreadException += failed;
            Assert.Equal(new[] { "Error loading points" }, Inputs.Answering(delegate
            {
                Inputs.Get<Button>(form, "load").PerformClick();
                // Runs the messages posted by the failed load before the check.
                Application.DoEvents();
            }));
            Application.ThreadException -= failed;
            Assert.Null(shown);
            // After the message the input window is disposed, not just hidden.
            Assert.True(form.IsDisposed);
        }
    }
}
