/*
 * Opens the plot window from a filled input window and checks what it draws and how its controls
 * respond. The controls cover stepping and animating through dates, font size, slope lines,
 * observation display, distance units, slope export and the about box. Drawing is checked by
 * sampling pixels of the plot bitmap, either near geographic points through Inputs.Drawn or over
 * screen areas through Shows. Each test opens its own window, and Dispose closes all windows
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DalsaLor.Tests
{
    public class PlotWindowTests : IDisposable
    {
        /// <summary>
        /// Set by each test through Inputs.PlotWindow, with the slope text and grid files that the
        /// test needs.
        /// </summary>
        Dalsalor window;

        public void Dispose()
        {
            Inputs.CloseAll();
        }

        T Control<T>(string name)
        {
            return Inputs.Get<T>(window, name);
        }

        string ShownDate
        {
            get { return Control<Label>("DateLabel").Text; }
        }

        /// <summary>
        /// Whether a pixel of the picture in the area passes the test; the whole picture by default.
        /// </summary>
        bool Shows(string picture, Func<Color, bool> test, Rectangle area = default(Rectangle))
        {
            // The picture box's Image is a Bitmap, which lets GetPixel be used.
            return Shows((Bitmap)Control<PictureBox>(picture).Image, test, area);
        }

        static bool Shows(Bitmap image, Func<Color, bool> test, Rectangle area = default(Rectangle))
        {
            // The default Rectangle is empty, so no area given means the whole image.
            if (area.IsEmpty)
                area = new Rectangle(0, 0, image.Width, image.Height);
            // Stops at the first pixel that passes, so a single pixel is enough.
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (test(image.GetPixel(x, y)))
                        return true;
            return false;
        }

        void Click(string button)
        {
            Assert.Empty(Inputs.Answering(() => Control<Button>(button).PerformClick()));
        }

        void Step(string button, string days)
        {
            // The step mode has to be checked before the box is typed in and the button clicked.
            Control<RadioButton>("step").Checked = true;
            Control<TextBox>("stepTextBox").Text = days;
            Click(button);
        }

        [Fact]
        public void PlotShowsProfilesOfTheFirstDate()
        {
            window = Inputs.PlotWindow("");

            // The loading window stays open but hidden, and its one label keeps the last message,
            // "Loading DEM".
            Form loading = Application.OpenForms.OfType<Progress>().Single();
            Assert.False(loading.Visible);
            Assert.Equal("Loading DEM", Inputs.All<Label>(loading).Single().Text);
            Assert.Equal("12/30/2007", ShownDate);
            // The ground profile starts at 110 and ends at 124 at 423.6 m, the transect's length;
            // the stage profile runs 100 above it.
            Assert.True(Inputs.Drawn(window, 0, 110, Color.Brown));
            Assert.True(Inputs.Drawn(window, 423.6, 124, Color.Brown));
            Assert.True(Inputs.Drawn(window, 0, 210, Color.Blue));
            Assert.True(Inputs.Drawn(window, 423.6, 224, Color.Blue));
            Assert.True(Inputs.Drawn(window, 70, 400, Color.Gray));
            // The stations file beside the program puts S1 and S2 on two legs, with one station
            // each.
            List<Leg> legs = Control<List<Leg>>("List_Of_TransectLegs");
            Assert.Equal(new[] { "S1", "S2" }, legs.Select(l => l.GetStationName(0)));
            Assert.Equal(2, legs.Sum(l => l.StationCount));
            int line = (int)((PointF)Inputs.Call(window, "MapGeoToScreen", new DPoint(70, 0))).X;
            // Dark pixels just right of the line at 70 m, near the top, show the station's text is
            // drawn.
            Assert.True(Shows("graph", c => c.GetBrightness() < 0.3, new Rectangle(line + 1, 0, 12, 60)));
            Assert.True(Shows("YLabel", c => c.A > 0));
            // Seven labels split 110 to 630 into six steps of 86.67, so 196.67 shows as 197.
            Assert.Equal(new[] { "110", "197", "283", "370", "457", "543", "630" }, Control<Label[]>("yLabels").Select(l => l.Text));
            // Four labels split 423.6 m into thirds of 141.2, shown rounded: 282.4 gives 282,
            // 423.6 gives 424.
            Assert.Equal(new[] { "0 m", "141 m", "282 m", "424 m" }, Control<Label[]>("xLabels").Select(l => l.Text));
            // With an empty slope there is nothing to save, so the slope button stays disabled.
            Assert.False(Control<Button>("slopeButton").Enabled);
            // Loading must leave no grid file under the folder open.
            Assert.Equal(0, Inputs.OpenFiles(Control<string>("netCdfPath")));
        }

        [Fact]
        public void StepMovesByTheDaysInTheStepBox()
        {
            window = Inputs.PlotWindow("");
            TextBox box = Control<TextBox>("stepTextBox");
            // Renders the step box to a bitmap, so a dark pixel proves its text is readable and
            // not greyed out.
            Bitmap shown = new Bitmap(box.Width, box.Height);
            box.DrawToBitmap(shown, new Rectangle(Point.Empty, box.Size));
            Assert.Equal("1", box.Text);
            Assert.True(Shows(shown, c => c.GetBrightness() < 0.3));

            Click("stepFwd");
            Assert.Equal("12/31/2007", ShownDate);
            Step("stepFwd", "2");
            Assert.Equal("1/2/2008", ShownDate);
            // "-1" is refused and the box returns to "1", so stepping back moves one day, from
            // 1/2/2008 to 1/1/2008.
            Step("stepBwd", "-1");
            Assert.Equal("1", box.Text);
            Assert.Equal("1/1/2008", ShownDate);
            // Text that is not a number is also refused.
            box.Text = "two";
            Assert.Equal("1", box.Text);
        }

        [Fact]
        public void StepStopsAtTheRangeEnds()
        {
            window = Inputs.PlotWindow("");

            // A step of 10 days from 12/30/2007 would pass 1/3/2008, so it stops at the last date;
            // stepping back stops at the first.
            Step("stepFwd", "10");
            Assert.Equal("1/3/2008", ShownDate);
            Step("stepBwd", "10");
            Assert.Equal("12/30/2007", ShownDate);
        }

        [Fact]
        public void StepToNextDateWithObservations()
        {
            window = Inputs.PlotWindow("");
            Control<RadioButton>("step2NextDate").Checked = true;

            // Only 12/31/2007 and 1/2/2008 are reached in this mode, and a step with no later or
            // earlier such date stays put.
            Click("stepFwd");
            Assert.Equal("12/31/2007", ShownDate);
            Click("stepFwd");
            Assert.Equal("1/2/2008", ShownDate);
            Click("stepFwd");
            Assert.Equal("1/2/2008", ShownDate);
            Click("stepBwd");
            Assert.Equal("12/31/2007", ShownDate);
            Click("stepBwd");
            Assert.Equal("12/31/2007", ShownDate);
        }

        [Fact]
        public void AnimationRunsToTheEndsOrLoops()
        {
            window = Inputs.PlotWindow("");
            Timer timer = Control<Timer>("delayTimer");
            Control<TrackBar>("trackbar").Value = Control<TrackBar>("trackbar").Maximum;
            // With the track bar at its maximum, the timer fires every millisecond, so the
            // animations finish within PumpUntil's limit.
            Assert.Equal(1, timer.Interval);

            Click("animateFwd");
            // The animation stops on its own at the range end.
            Inputs.PumpUntil(() => !timer.Enabled);
            Assert.Equal("1/3/2008", ShownDate);
            Click("animateBwd");
            Inputs.PumpUntil(() => !timer.Enabled);
            Assert.Equal("12/30/2007", ShownDate);

            Control<CheckBox>("loopCheckBox").Checked = true;
            // With looping on, going back from 12/30/2007 wraps round to 1/3/2008, and the timer
            // keeps running.
            Click("animateBwd");
            Inputs.PumpUntil(() => ShownDate == "1/3/2008");
            Assert.True(timer.Enabled);
            Click("stopAnimate");
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void DisplayOptionsRedrawThePlot()
        {
            window = Inputs.PlotWindow("100");
            Click("stepFwd");

            // The font starts at 7, so one plus gives 8 and two minuses give 6.
            Click("plusButton");
            Assert.Equal(8, Control<Font>("LABEL_FONT").Size);
            Click("minusButton");
            Click("minusButton");
            Assert.Equal(6, Control<Font>("LABEL_FONT").Size);

            // Slope segments are drawn in green only when the slope box is checked.
            Assert.False(Shows("graph", c => c.ToArgb() == Color.Green.ToArgb()));
            Control<CheckBox>("slopeCheckBox").Checked = true;
            Assert.True(Shows("graph", c => c.ToArgb() == Color.Green.ToArgb()));

            Panel legend = Control<Panel>("observersPanel");
            Assert.Equal(2, legend.Controls.Count);
            Control shown = legend.Controls[0];
            // Hiding observations removes the legend's two entries, disposes them, and disables
            // the depth options.
            Control<CheckBox>("ObservationCheckBox").Checked = false;
            Assert.Empty(legend.Controls);
            Assert.True(shown.IsDisposed);
            Assert.False(Control<GroupBox>("depthObservation").Enabled);

            // 423.6 m shows as 0.4 km, and as 0.3 mi because 423.6 / 1609.344 is about 0.26.
            Control<RadioButton>("kmRadioButton").Checked = true;
            Assert.Equal("0.4 km", Control<Label[]>("xLabels")[3].Text);
            Control<RadioButton>("mi_RadioButton").Checked = true;
            Assert.Equal("0.3 mi", Control<Label[]>("xLabels")[3].Text);
        }

        [Fact]
        public void DepthObservationHangsBelowStageOrStandsOnGround()
        {
            window = Inputs.PlotWindow("");
            Click("stepFwd");

            // By default the depth observation at 100 m is drawn down from the stage at 301; with
            // aboveGround it is drawn up from the ground at 121.
            Assert.True(Inputs.Drawn(window, 100, 301, Color.Purple));
            Assert.False(Inputs.Drawn(window, 100, 121, Color.Purple));
            Control<RadioButton>("aboveGround").Checked = true;
            Assert.True(Inputs.Drawn(window, 100, 121, Color.Purple));
            Assert.False(Inputs.Drawn(window, 100, 301, Color.Purple));
        }

        [Fact]
        public void DepthObservationOnADateWithoutStageIsLeftOut()
        {
            // gap_stage has no stage map on 12/31/2007, so that date's depth observation cannot be
            // placed; the window must still step there and draw the ground.
            window = Inputs.PlotWindow("", "gap_stage", "dem");

            Click("stepFwd");
            Assert.Equal("12/31/2007", ShownDate);
            Assert.True(Inputs.Drawn(window, 0, 110, Color.Brown));
        }

        [Fact]
        public void SaveSlopesWritesARowPerDateAndSegment()
        {
            window = Inputs.PlotWindow("100");
            string file = Path.Combine(Inputs.Grids(), "slopes.txt");

            // The file dialog is given the path, and the confirmation box titled "Success" is
            // closed.
            List<string> answered = Inputs.Answering(() => Click("slopeButton"), dialog =>
            {
                if (dialog.Text == "Success")
                    dialog.Close();
                else
                    Inputs.FileAnswer(file)(dialog);
            });

            Assert.Equal("Success", answered.Last());
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("The slope interval used to create this file was 100 m", lines[0]);
            Assert.Equal("Date\tX_StartUTM\tY_StartUTM\tX_EndUTM\tY_EndUTM\tSlope (cm/m)", lines[2]);
            // Three header lines plus one row for each of the five dates and five segments gives
            // 28 lines.
            Assert.Equal(3 + 5 * 5, lines.Length);
            // The first segment runs 100 m east from (50,150) to (150,150), with a slope of 0.01
            // cm/m on the first date.
            Assert.Equal("12/30/2007\t50\t150\t150\t150\t0.01", lines[3]);
            Assert.StartsWith("1/3/2008\t428.", lines.Last());
        }

        [Fact]
        public void SlopePointsFollowTheBentTransect()
        {
            window = Inputs.PlotWindow("150");

            List<DPoint> points = Control<List<DPoint>>("slopePointsList");
            // Points fall every 150 m along the path. (200,150) is 150 m east of (50,150).
            // (339.44,194.72) is 150 m along when the path bends at (250,150): 50 m to the bend
            // plus 100 m along its 2:1 direction. The last point is the end, (450,250).
            Assert.Equal(new[] { 50.0, 200, 339.44, 450 }, points.Select(p => Math.Round(p.X, 2)));
            Assert.Equal(new[] { 150.0, 150, 194.72, 250 }, points.Select(p => Math.Round(p.Y, 2)));
        }

        [Fact]
        public void AboutShowsTheProgramText()
        {
            window = Inputs.PlotWindow("");

            // Calls the handler directly by reflection, since the test has no menu to click.
            Inputs.Call(window, "about_Click", null, EventArgs.Empty);

            // The about text reuses a Progress window, the only one that is visible at this point.
            Form about = Application.OpenForms.OfType<Progress>().Single(f => f.Visible);
            Assert.StartsWith("DalsaLor Plotter (v1.0)", Inputs.All<Label>(about).Single().Text);
        }
    }
}
