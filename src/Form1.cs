/*
 * Collects the inputs for a transect plot and opens the plot window with them. Changing a path box
 * re-reads its source at once: the grid folder fills the start and end date lists, and each point
 * or observation file fills its column lists from its header line. Choosing a start date rebuilds
 * the end date list. Both date handlers keep StartDate and EndDate in step with the two lists.
 * Load checks every choice in a fixed order and passes the folder, dates, file paths, column
 * indexes, width and slope to Dalsalor. LayoutForm places every control by hand, both at
 * startup and on each resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DalsaLor
{
    /// <summary>
    /// Main input form with a left column (grid folder, dates, stage observations, width) and a
    /// right column (transect points, depth observations, slope), and the Load button centred under
    /// both.
    /// </summary>
    public class Form1 : Form
    {
        private const int CONTROL_GAP_H = 10;
        private const int CONTROL_GAP_V_LARGE = 16;
        private const int CONTROL_GAP_V_MEDIUM = 5;
        private const int CONTROL_GAP_V_SMALL = 2;
        private const int FORM_BORDER_WIDTH = 10;
        private const int BUTTON_WIDTH = 90;
        private const int BUTTON_HEIGHT = 35;
        /// <summary>
        /// Side of the square browse buttons. It also sizes their folder icon (25 * 0.7 gives 17
        /// pixels), sets the height of the width and slope boxes, and narrows each path box so its
        /// button fits beside it.
        /// </summary>
        private const int BROWSE_BUTTON_SIDE = 25;
        private const int MINIMUM_FORM_WIDTH = 715;
        /// <summary>
        /// Widest the control panel may grow; on wider forms LayoutForm centres the panel instead
        /// of stretching it.
        /// </summary>
        private const int MAXIMUM_PANEL_WIDTH = 1600;
        /// <summary>
        /// Height given to every label, also used as the gap above the Load button and as extra
        /// room in the form's minimum height.
        /// </summary>
        private const int LABEL_HEIGHT = 20;
        private const int MESSAGE_WAIT_TIME = 3000;
        //Default font
        static readonly Font DEFAULT_FONT = new Font(FontFamily.GenericSansSerif, 8F);

        // Back color for the form
        static readonly Color BACK_COLOR = Color.Beige;

        // Text color
        static readonly Color TEXT_COLOR = Color.Black;

        // For text boxes
        static readonly Color TEXT_BOX_COLOR = Color.White;

        /// <summary>
        /// 12-pixel font that myLabel gives every label.
        /// </summary>
        static readonly Font Form1Labels = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// Every date read from the grid files in the chosen folder, sorted; null until a folder
        /// with at least one matching file is loaded.
        /// </summary>
        List<Date> dates;

        private Panel leftControlPanel;
        private Panel rightControlPanel;
        /// <summary>
        /// Outer panel holding the left and right column panels and the Load button.
        /// </summary>
        private Panel controlPanel;
        private Label netCdfPathLabel; //Label for the folder containing the netCDF files
        private TextBox netCdfPath; //For the netCDF files
        private Button netCdfPathBrowse; //For the folder import button
        private Label TransectPointLabel;
        private TextBox TransectFilePath;
        private Button TransectPathBrowse;
        private Label StageXLabel;
        private Label TransectXLabel;
        private Label DepthXLabel;
        private ComboBox StageX;
        private ComboBox TransectX;
        private ComboBox DepthX;
        private Label StageYLabel;
        private Label TransectYLabel;
        private Label DepthYLabel;
        private ComboBox StageY;
        private ComboBox TransectY;
        private ComboBox DepthY;
        private Label dateRange; //Label for date range
        private ComboBox startDate; //Combo box to select start date
        private Label dateRangeTo; //the "To" label
        private ComboBox endDate; //Combo box to select end date
        private Label StageObsFileLabel;
        private TextBox stageObsFilePath;
        private Button stagePathBrowse;
        private Label depthFileLabel;
        private TextBox depthFilePath;
        private Button depthFilePathBrowse;

        private Label StageObserverNameLabel;
        private Label DepthObserverNameLabel;
        private ComboBox StageObserverName;
        private ComboBox DepthObserverName;

        /// <summary>
        /// Parsed back from the display strings of the selected start and end items each time
        /// either date list changes selection, and passed to Dalsalor on Load.
        /// </summary>
        private Date StartDate;
        private Date EndDate;

        private Label StageDateLabel;
        private Label DepthDateLabel;
        private ComboBox StageDate;
        private ComboBox DepthDate;

        private Label StageMeasurementLabel;
        private Label DepthMeasurementLabel;
        private ComboBox StageMeasurement;
        private ComboBox DepthMeasurement;

        /// <summary>
        /// One scaled icon shared by all four browse buttons.
        /// </summary>
        private Image folderImage;

        private Button load;
        private TextBox slopeTextBox;
        private TextBox TransectWidthTextBox;

        private Label slopeTextLabel;
        private Label TransectWidthLabel;
        private Label slopeUnitsLabel; //Meters
        private Label widthUnitsLabel; //Meters

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;

        public Form1()
        {
            Icon = Properties.Resources.e_icon;

            // InitializeComponent builds, wires and lays out every control before the border and
            // maximize settings are applied.
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MaximizeBox = false;
        }

        private void netCdfPathBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            // Cancel leaves the box unchanged. Setting Text raises TextChanged, which reloads the
            // dates.
            if (DialogResult.OK == fbd.ShowDialog())
            {
                netCdfPath.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// Runs on every change to the folder box, including each keystroke. A partial path makes
        /// loadDates return early, which leaves both lists empty so that Load_Click refuses to
        /// continue.
        /// </summary>
        private void netCDFpath_TextChanged(object sender, EventArgs e)
        {
            startDate.Items.Clear();
            startDate.Text = "";
            endDate.Items.Clear();
            endDate.Text = "";

            // loadDates refills only startDate. endDate is filled when loadDates selects the first
            // start date.
            loadDates(netCdfPath.Text);
        }

        private void TransectPathBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "all files (*.*) | *.*";

            // Setting the path raises TransectFilePath_TextChanged, which reads the header and
            // refills the X and Y lists.
            if (DialogResult.OK == ofd.ShowDialog())
            {
                TransectFilePath.Text = ofd.FileName;
            }
        }

        private void depthFilePathBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "all files (*.*) | *.*";

            // Setting the path raises depthFilePath_TextChanged, which reads the header into the
            // five depth column lists.
            if (DialogResult.OK == ofd.ShowDialog())
            {
                depthFilePath.Text = ofd.FileName;
            }
        }

        private void stagePathBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "all files (*.*) | *.*";

            // Setting the path raises stageObsFilePath_TextChanged, which reads the header into
            // the five stage column lists.
            if (DialogResult.OK == ofd.ShowDialog())
            {
                stageObsFilePath.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Turns the stage file's header line into the choices for all five stage column lists, so
        /// that each list's SelectedIndex is the column's position in that line.
        /// </summary>
        private void stageObsFilePath_TextChanged(object sender, EventArgs e)
        {
            // Everything is cleared first, so a blank, partial or unreadable path leaves all five
            // lists with SelectedIndex -1. Load_Click then rejects a non-blank path, and a blank
            // path passes -1 for every stage column.
            StageX.Items.Clear();
            StageY.Items.Clear();
            StageObserverName.Items.Clear();
            StageDate.Items.Clear();
            StageMeasurement.Items.Clear();

            StageX.Text = "";
            StageY.Text = "";
            StageObserverName.Text = "";
            StageDate.Text = "";
            StageMeasurement.Text = "";
            // True for an empty box or a partly typed path, so nothing is read until the text
            // names an existing file.
            if (!File.Exists(stageObsFilePath.Text))
            {
                return;
            }

            StreamReader sr1 = null;

            char[] separators = { '\t', ',' };
            try
            {
                sr1 = File.OpenText(stageObsFilePath.Text);
                // Only the first line is read. Fields split on tabs or commas, and empty pieces
                // are dropped, so "X,,Y\tDate" gives three names: X, Y, Date.
                String[] fields = sr1.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < fields.Length; i++)
                {
                    StageDate.Items.Add(fields[i]);
                    StageObserverName.Items.Add(fields[i]);
                    StageMeasurement.Items.Add(fields[i]);
                    StageX.Items.Add(fields[i]);
                    StageY.Items.Add(fields[i]);
                }

                // The loop runs over every name, so a later match replaces an earlier one. For
                // "x_coord,y_coord,Index" X ends on 2, because "index" also contains x. With no
                // match, X or Y stays unselected and Load asks for it.
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].ToLower().Contains("x")) StageX.SelectedIndex = i;
                    if (fields[i].ToLower().Contains("y")) StageY.SelectedIndex = i;
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (sr1 != null) sr1.Close();
            }
        }

        /// <summary>
        /// Same header reading as for the stage file, feeding the five depth column lists.
        /// </summary>
        private void depthFilePath_TextChanged(object sender, EventArgs e)
        {
            DepthX.Items.Clear();
            DepthY.Items.Clear();
            DepthObserverName.Items.Clear();
            DepthDate.Items.Clear();
            DepthMeasurement.Items.Clear();

            DepthX.Text = "";
            DepthY.Text = "";
            DepthObserverName.Text = "";
            DepthDate.Text = "";
            DepthMeasurement.Text = "";
            if (!File.Exists(depthFilePath.Text))
            {
                return;
            }

            StreamReader sr1 = null;

            char[] separators = { '\t', ',' };
            try
            {
                sr1 = File.OpenText(depthFilePath.Text);
                // Same rule as for stage: the first line, split on tabs or commas, with empty
                // pieces dropped.
                String[] fields = sr1.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < fields.Length; i++)
                {
                    DepthDate.Items.Add(fields[i]);
                    DepthObserverName.Items.Add(fields[i]);
                    DepthMeasurement.Items.Add(fields[i]);
                    DepthX.Items.Add(fields[i]);
                    DepthY.Items.Add(fields[i]);
                }

                // Last matching name wins, as for stage. With no match, X or Y stays unselected.
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].ToLower().Contains("x")) DepthX.SelectedIndex = i;
                    if (fields[i].ToLower().Contains("y")) DepthY.SelectedIndex = i;
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (sr1 != null) sr1.Close();
            }
        }

        /// <summary>
        /// Reads the transect point file's header into the X and Y lists. Unlike the observation
        /// files, both lists always end with a selection once the header is read.
        /// </summary>
        private void TransectFilePath_TextChanged(object sender, EventArgs e)
        {
            TransectX.Items.Clear();
            TransectY.Items.Clear();
            TransectY.Text = "";
            TransectX.Text = "";

            if (!File.Exists(TransectFilePath.Text))
            {
                return;
            }

            StreamReader sr1 = null;

            char[] separators = { '\t', ',' };
            try
            {
                sr1 = File.OpenText(TransectFilePath.Text);
                String[] fields = sr1.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < fields.Length; i++)
                {
                    TransectX.Items.Add(fields[i]);
                    TransectY.Items.Add(fields[i]);
                }

                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].ToLower().Contains("x")) TransectX.SelectedIndex = i;
                    if (fields[i].ToLower().Contains("y")) TransectY.SelectedIndex = i;
                }

                // With no x or y in any name, both fall back to column 0. For "Easting,Northing"
                // both land on 0, and Load then reports the X and Y collision.
                if (TransectX.SelectedIndex < 0) TransectX.SelectedIndex = 0;
                if (TransectY.SelectedIndex < 0) TransectY.SelectedIndex = 0;
            }
            catch
            {
                return;
            }
            finally
            {
                if (sr1 != null) sr1.Close();
            }
        }

        /// <summary>
        /// Gathers every date from the grid files in the folder into one sorted list and shows it
        /// in startDate. Only files that have a "stage" variable count.
        /// </summary>
        void loadDates(String path)
        {
            if (!Directory.Exists(path)) return;

            String[] filenames = Directory.GetFiles(path, "*.nc");

            dates = null;
            int i = 0;
            int NCID;
            // Opens files in name order until the first one with a stage variable supplies the
            // list. For a.nc without stage, then b.nc and c.nc, b.nc starts the list and i is left
            // at 2, so the next loop adds c.nc.
            while (dates == null && i < filenames.Length)
            {
                NetCDF.nc_open(filenames[i++], NetCDF.cmode.NC_NOWRITE, out NCID);
                if (NetCDF.CheckVariable(NCID, "stage"))
                    dates = NetCDF.getDates(NCID);
                NetCDF.nc_close(NCID);
            }
            // No file had a stage variable, so both date lists stay empty.
            if (dates == null) return;
            for (; i < filenames.Length; i++)
            {
                NetCDF.nc_open(filenames[i], NetCDF.cmode.NC_NOWRITE, out NCID);
                if (NetCDF.CheckVariable(NCID, "stage"))
                    dates.AddRange(NetCDF.getDates(NCID));
                NetCDF.nc_close(NCID);
            }

            // Sorted by Date's default ordering, so files may be read in any order.
            dates.Sort();

            // The display strings are later parsed back with Date.fromReadable, so the list holds
            // text rather than Date objects.
            for (i = 0; i < dates.Count; i++)
            {
                startDate.Items.Add(dates[i].ForDisplay);
            }
            // Selecting the first date raises startDate_SelectedIndexChanged. That fills endDate
            // and selects its last item, so the default range is every loaded date.
            startDate.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces each typed character with the null character, so typing does not put text into
        /// a date or column list and a value comes only from picking an item.
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = '\0';
        }
        /// <summary>
        /// Only text boxes and combo boxes get the white background. Labels and buttons just take
        /// the text colour over the form's colour.
        /// </summary>
        private void formatControl(Control control)
        {
            if (control is TextBox || control is ComboBox)
                control.BackColor = TEXT_BOX_COLOR;
            control.ForeColor = TEXT_COLOR;
        }

        /// <summary>
        /// Rebuilds endDate so it offers only dates from the chosen start onward, keeping the
        /// previous end date when it is still offered.
        /// </summary>
        private void startDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            string oldEndDate = null;

            // The old end date is saved before Clear drops it.
            if (endDate.SelectedIndex >= 0) oldEndDate = endDate.Items[endDate.SelectedIndex].ToString();
            endDate.Items.Clear();
            int i;
            // Copies from the start index to the end. With dates D0..D4 and D1 chosen, endDate
            // becomes D1..D4.
            for (i = startDate.SelectedIndex; i < startDate.Items.Count; i++)
            {
                endDate.Items.Add(startDate.Items[i]);
            }
            int j = -1;
            // If the end was D3, it stays selected at its new index 2. If the start moves past it,
            // to D4, the search fails and the last item, D4, is chosen.
            if (oldEndDate != null) j = endDate.Items.IndexOf(oldEndDate);
            if (j >= 0)
                endDate.SelectedIndex = j;
            else
                endDate.SelectedIndex = endDate.Items.Count - 1;

            // Setting endDate.SelectedIndex above has already raised endDate_SelectedIndexChanged.
            // These lines set the same values again from this handler.
            StartDate = Date.fromReadable((String)(startDate.Items[startDate.SelectedIndex]));
            EndDate = Date.fromReadable((String)(endDate.Items[endDate.SelectedIndex]));
        }

        /// <summary>
        /// Checks the inputs in order and stops at the first problem with a message box: grid
        /// dates, the points file and its columns, start and end dates, then the optional files'
        /// columns, width, slope, and finally column collisions. If all pass, it hides this form
        /// and opens the plot window.
        /// </summary>
        private void Load_Click(object sender, EventArgs e)
        {
            // startDate is empty whenever the folder was missing or had no grid file with a stage
            // variable.
            if (startDate.Items.Count < 1)
            {
                MessageBox.Show("Please select a valid folder of DRASARIO grids\nbefore continuing", "DRASARIO grid folder not selected");
                return;
            }

            if (TransectX.Items.Count < 1 || TransectY.Items.Count < 1)
            {
                MessageBox.Show("Please select a valid points file before continuing", "Points file not loaded");
                return;
            }


            if (TransectX.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a valid column for x", "X not selected");
                return;
            }

            if (TransectY.SelectedIndex < 0)
            {

                MessageBox.Show("Please select a valid column for y", "Y not selected");
                return;
            }

            if (startDate.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a start date", "Start date not selected");
                return;
            }

            if (endDate.SelectedIndex < 0)
            {
                MessageBox.Show("Please select an end date", "End date not selected");
                return;
            }


            // Stage columns are required only when the stage path box is non-blank. A path to a
            // missing file leaves the lists empty, so the first check here rejects it.
            if (stageObsFilePath.Text != "")
            {
                if (StageX.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for stage observation x", "stage X not selected");
                    return;
                }

                if (StageY.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for stage observation y", "stage Y not selected");
                    return;
                }

                if (StageDate.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for stage observation date", " stage date not selected");
                    return;
                }

                if (StageObserverName.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for stage observation observer", " stage observer not selected");
                    return;
                }

                if (StageMeasurement.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for stage observation value", " stage observation value not selected");
                    return;
                }

            }

            // Same rule for the depth file: its columns are checked only when its path box is
            // non-blank.
            if (depthFilePath.Text != "")
            {
                if (DepthX.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for depth observation x", "depth X not selected");
                    return;
                }

                if (DepthY.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for depth observation y", "depth Y not selected");
                    return;
                }

                if (DepthDate.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for depth observation date", " depth date not selected");
                    return;
                }

                if (DepthObserverName.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for depth observation observer", " depth observer not selected");
                    return;
                }

                if (DepthMeasurement.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a valid column for depth observation value", " depth observation value not selected");
                    return;
                }

            }


            float TransectWidth;
            // Parsed with float.TryParse under the current culture. Any number it accepts passes
            // here, including zero or a negative value.
            if (!float.TryParse(TransectWidthTextBox.Text, out TransectWidth))
            {
                MessageBox.Show("Please select a valid transect width", " transect width is not valid");
                return;
            }


            float slope;
            // A blank slope is allowed and reaches Dalsalor as NaN. Any other text must parse
            // as a number.
            if (slopeTextBox.Text == "")
            {
                slope = float.NaN;
            }
            else if (!float.TryParse(slopeTextBox.Text, out slope))
            {
                MessageBox.Show("Please select a  valid or blank slope", " slope is not valid");
                return;
            }


            if (TransectX.SelectedIndex == TransectY.SelectedIndex)
            {
                MessageBox.Show("The Y Column and X Column for the transect must be distinct", " Transect X and Y Collision");
                return;
            }


            if (stageObsFilePath.Text != "")
            {
                // Each column is compared with every column after it in the order X, Y, observer,
                // date, value. Four, three, two and one comparisons cover all ten pairs once.
                if (StageX.SelectedIndex == StageY.SelectedIndex || StageX.SelectedIndex == StageObserverName.SelectedIndex || StageX.SelectedIndex == StageDate.SelectedIndex || StageX.SelectedIndex == StageMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The X Column for the stage observations must be distinct from other columns for stage observations", " Stage X Collision");
                    return;
                }

                if (StageY.SelectedIndex == StageObserverName.SelectedIndex || StageY.SelectedIndex == StageDate.SelectedIndex || StageY.SelectedIndex == StageMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Y Column for the stage observations must be distinct from other columns for stage observations", " Stage Y Collision");
                    return;
                }

                if (StageObserverName.SelectedIndex == StageDate.SelectedIndex || StageObserverName.SelectedIndex == StageMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Observer Name Column for the stage observations must be distinct from other columns for stage observations", " Stage Observer Name Collision");
                    return;
                }

                if (StageDate.SelectedIndex == StageMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Date Column for the stage observations must be distinct from other columns for stage observations", " Stage Date Collision");
                    return;
                }
            }


            if (depthFilePath.Text != "")
            {
                if (DepthX.SelectedIndex == DepthY.SelectedIndex || DepthX.SelectedIndex == DepthObserverName.SelectedIndex || DepthX.SelectedIndex == DepthDate.SelectedIndex || DepthX.SelectedIndex == DepthMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The X Column for the depth observations must be distinct from other columns for depth observations", " depth X Collision");
                    return;
                }

                if (DepthY.SelectedIndex == DepthObserverName.SelectedIndex || DepthY.SelectedIndex == DepthDate.SelectedIndex || DepthY.SelectedIndex == DepthMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Y Column for the depth observations must be distinct from other columns for depth observations", " depth Y Collision");
                    return;
                }

                if (DepthObserverName.SelectedIndex == DepthDate.SelectedIndex || DepthObserverName.SelectedIndex == DepthMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Observer Name Column for the depth observations must be distinct from other columns for depth observations", " depth Observer Name Collision");
                    return;
                }

                if (DepthDate.SelectedIndex == DepthMeasurement.SelectedIndex)
                {
                    MessageBox.Show("The Date Column for the depth observations must be distinct from other columns for depth observations", " depth Date Collision");
                    return;
                }
            }

           
            // The form is hidden rather than closed, so its fields stay in place while the plot
            // window runs.
            UseWaitCursor = true;
            Hide();
            // When an observation path is blank, its five column lists are empty, so each index
            // passed for that file is -1.
            Dalsalor w = new Dalsalor(netCdfPath.Text, StartDate, EndDate, TransectFilePath.Text, TransectX.SelectedIndex, TransectY.SelectedIndex, stageObsFilePath.Text, StageX.SelectedIndex, 
                                              StageY.SelectedIndex, StageObserverName.SelectedIndex, StageDate.SelectedIndex, StageMeasurement.SelectedIndex, depthFilePath.Text, 
                                              DepthX.SelectedIndex, DepthY.SelectedIndex, DepthObserverName.SelectedIndex, DepthDate.SelectedIndex, DepthMeasurement.SelectedIndex, TransectWidth, slope);
            w.Show();
            UseWaitCursor = false;
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container created in InitializeComponent, then lets the base
            // form dispose its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// Builds the form's controls.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DalsaLor Plotter";
            this.BackColor = BACK_COLOR;

            controlPanel = new Panel();
            this.Controls.Add(controlPanel);
            leftControlPanel = new Panel();
            rightControlPanel = new Panel();
            controlPanel.Controls.Add(leftControlPanel);
            controlPanel.Controls.Add(rightControlPanel);
            //Folder Image
            Image tmpimage;
            tmpimage = Properties.Resources.folderopen.ToBitmap();
            float scaleFactor = 0.7f;
            folderImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
            Graphics tmp = Graphics.FromImage(folderImage);
            tmp.DrawImage(tmpimage, 0, 0, folderImage.Width, folderImage.Height);
            tmp.Dispose();
            tmpimage.Dispose();

            netCdfPathLabel = myLabel("DRASARIO grid folder:");
            leftControlPanel.Controls.Add(netCdfPathLabel);

            netCdfPath = new TextBox();
            formatControl(netCdfPath);
            netCdfPath.TextChanged += new EventHandler(netCDFpath_TextChanged);
            leftControlPanel.Controls.Add(netCdfPath);

            netCdfPathBrowse = new Button();
            netCdfPathBrowse.Image = folderImage;
            netCdfPathBrowse.Width = BROWSE_BUTTON_SIDE;
            netCdfPathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(netCdfPathBrowse);
            netCdfPathBrowse.Click += new EventHandler(netCdfPathBrowse_Click);
            leftControlPanel.Controls.Add(netCdfPathBrowse);

            dateRange = myLabel("Date Range:");
            leftControlPanel.Controls.Add(dateRange);

            startDate = new ComboBox();
            formatControl(startDate);
            startDate.SelectedIndexChanged += new EventHandler(startDate_SelectedIndexChanged);
            startDate.KeyPress += new KeyPressEventHandler(comboBox_KeyPress);
            leftControlPanel.Controls.Add(startDate);

            dateRangeTo = myLabel("To");
            leftControlPanel.Controls.Add(dateRangeTo);

            endDate = comboBox();
            formatControl(endDate);
            endDate.SelectedIndexChanged += new EventHandler(endDate_SelectedIndexChanged);
            endDate.KeyPress += new KeyPressEventHandler(comboBox_KeyPress);
            leftControlPanel.Controls.Add(endDate);

            //stage obs file Path Label
            StageObsFileLabel = myLabel("[Optional] Stage Observation File");
            leftControlPanel.Controls.Add(StageObsFileLabel);

            //stage observataion File Path
            stageObsFilePath = new TextBox();
            formatControl(stageObsFilePath);
            stageObsFilePath.TextChanged += new EventHandler(stageObsFilePath_TextChanged);
            leftControlPanel.Controls.Add(stageObsFilePath);

            //stage observation path browse
            stagePathBrowse = new Button();
            stagePathBrowse.Image = folderImage;
            stagePathBrowse.Width = BROWSE_BUTTON_SIDE;
            stagePathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(stagePathBrowse);
            stagePathBrowse.Click += new EventHandler(stagePathBrowse_Click);
            leftControlPanel.Controls.Add(stagePathBrowse);


            StageXLabel = myLabel("X-Coordinate Column:");
            leftControlPanel.Controls.Add(StageXLabel);

            StageX = comboBox();
            formatControl(StageX);
            leftControlPanel.Controls.Add(StageX);

            StageYLabel = myLabel("Y-Coordinate Column:");
            leftControlPanel.Controls.Add(StageYLabel);

            StageY = comboBox();
            formatControl(StageY);
            leftControlPanel.Controls.Add(StageY);

            StageObserverNameLabel = myLabel("Observer Name Column:");
            leftControlPanel.Controls.Add(StageObserverNameLabel);

            StageObserverName = comboBox();
            formatControl(StageObserverName);
            leftControlPanel.Controls.Add(StageObserverName);

            StageDateLabel = myLabel("Date Column:");
            leftControlPanel.Controls.Add(StageDateLabel);

            StageDate = comboBox();
            formatControl(StageDate);
            leftControlPanel.Controls.Add(StageDate);

            StageMeasurementLabel = myLabel("Observation Value Column:");
            leftControlPanel.Controls.Add(StageMeasurementLabel);

            StageMeasurement = comboBox();
            formatControl(StageMeasurement);
            leftControlPanel.Controls.Add(StageMeasurement);

            TransectPointLabel = myLabel("Transect Point File:");
            rightControlPanel.Controls.Add(TransectPointLabel);

            TransectFilePath = new TextBox();
            formatControl(TransectFilePath);
            TransectFilePath.TextChanged += new EventHandler(TransectFilePath_TextChanged);
            rightControlPanel.Controls.Add(TransectFilePath);


            TransectPathBrowse = new Button();
            TransectPathBrowse.Image = folderImage;
            TransectPathBrowse.Width = BROWSE_BUTTON_SIDE;
            TransectPathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(TransectPathBrowse);
            TransectPathBrowse.Click += new EventHandler(TransectPathBrowse_Click);
            rightControlPanel.Controls.Add(TransectPathBrowse);

            TransectXLabel = myLabel("X-Coordinate Column:");
            rightControlPanel.Controls.Add(TransectXLabel);

            TransectX = comboBox();
            formatControl(TransectX);
            rightControlPanel.Controls.Add(TransectX);

            TransectYLabel = myLabel("Y-Coordinate Column:");
            rightControlPanel.Controls.Add(TransectYLabel);

            TransectY = comboBox();
            formatControl(TransectY);
            rightControlPanel.Controls.Add(TransectY);

            //depth obs file Path Label
            depthFileLabel = myLabel("[Optional] Depth Observation File");
            rightControlPanel.Controls.Add(depthFileLabel);

            //depth observataion File Path
            depthFilePath = new TextBox();
            formatControl(depthFilePath);
            depthFilePath.TextChanged += new EventHandler(depthFilePath_TextChanged);
            rightControlPanel.Controls.Add(depthFilePath);

            //depth observataion path browse
            depthFilePathBrowse = new Button();
            depthFilePathBrowse.Image = folderImage;
            depthFilePathBrowse.Width = BROWSE_BUTTON_SIDE;
            depthFilePathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(depthFilePathBrowse);
            depthFilePathBrowse.Click += new EventHandler(depthFilePathBrowse_Click);
            rightControlPanel.Controls.Add(depthFilePathBrowse);

            DepthXLabel = myLabel("X-Coordinate Column:");
            rightControlPanel.Controls.Add(DepthXLabel);

            DepthX = comboBox();
            formatControl(DepthX);
            rightControlPanel.Controls.Add(DepthX);

            DepthYLabel = myLabel("Y-Coordinate Column:");
            rightControlPanel.Controls.Add(DepthYLabel);

            DepthY = comboBox();
            formatControl(DepthY);
            rightControlPanel.Controls.Add(DepthY);

            DepthObserverNameLabel = myLabel("Observer Name Column:");
            rightControlPanel.Controls.Add(DepthObserverNameLabel);

            DepthObserverName = comboBox();
            formatControl(DepthObserverName);
            rightControlPanel.Controls.Add(DepthObserverName);

            DepthDateLabel = myLabel("Date Column:");
            rightControlPanel.Controls.Add(DepthDateLabel);

            DepthDate = comboBox();
            formatControl(DepthDate);
            rightControlPanel.Controls.Add(DepthDate);

            DepthMeasurementLabel = myLabel("Observation Value Column:");
            rightControlPanel.Controls.Add(DepthMeasurementLabel);

            DepthMeasurement = comboBox();
            formatControl(DepthMeasurement);
            rightControlPanel.Controls.Add(DepthMeasurement);


            TransectWidthLabel = myLabel("Enter the Transect Width Distance:");

            slopeTextLabel = myLabel("[Optional] Enter Slope Interval Distance:");
            rightControlPanel.Controls.Add(slopeTextLabel);

            leftControlPanel.Controls.Add(TransectWidthLabel);

            TransectWidthTextBox = new TextBox();
            slopeTextBox = new TextBox();


            slopeUnitsLabel = myLabel("Meters");
            widthUnitsLabel = myLabel("Meters");
            leftControlPanel.Controls.Add(widthUnitsLabel);
            rightControlPanel.Controls.Add(slopeUnitsLabel);

            formatControl(TransectWidthTextBox);
            formatControl(slopeTextBox);
            rightControlPanel.Controls.Add(slopeTextBox);
            leftControlPanel.Controls.Add(TransectWidthTextBox);

            load = new Button();
            load.Text = "Load";
            load.Width = BUTTON_WIDTH;
            load.Height = BUTTON_HEIGHT;
            formatControl(load);
            load.Click += new EventHandler(Load_Click);
            controlPanel.Controls.Add(load);


            Resize += new EventHandler(MainForm_Resize);
            LayoutForm();
            MinimumSize = new Size(MINIMUM_FORM_WIDTH, controlPanel.Height + (Height - ClientRectangle.Height) + LABEL_HEIGHT);
        }

        /// <summary>
        /// Reached when the user picks an end date, and also when startDate_SelectedIndexChanged
        /// selects one. Both dates are refreshed so they match the two lists.
        /// </summary>
        void endDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            StartDate = Date.fromReadable((String)(startDate.Items[startDate.SelectedIndex]));
            EndDate = Date.fromReadable((String)(endDate.Items[endDate.SelectedIndex]));
        }

        /// <summary>
        /// Layout the form elements when it is resized
        /// </summary>
        void MainForm_Resize(object sender, EventArgs e)
        {
            // Every control has a fixed pixel position, so each resize redoes the whole layout.
            LayoutForm();
        }
        /*Helper Methods*/

        /// Create a label of the correct width
        /// <param name="TextLabel">text for this label</param>
        public Label myLabel(string TextLabel)
        {
            // Every label gets the same font and height. Layout code sets the width, and turns on
            // AutoSize for labels whose right edge must follow their text.
            Label lab = new Label();
            lab.Font = Form1Labels;
            lab.Height = LABEL_HEIGHT;
            lab.Text = TextLabel;
            formatControl(lab);
            return lab;
        }

        /// Create a combo box with a nicer format
        public ComboBox comboBox()
        {
            ComboBox comboBox = new ComboBox();
            formatControl(comboBox);
            // Blocks typing, as for the date lists, so column lists accept only picks from the
            // header names.
            comboBox.KeyPress += new KeyPressEventHandler(comboBox_KeyPress);
            return comboBox;
        }
        /// Layout the form's controls.
        /// This is called on every resize.
        void LayoutForm()
        {
            // Make the panel contents fit nicely within the form
            int panelLeft = FORM_BORDER_WIDTH;

            // Limit the panel width, because if it's too wide it looks odd
            int panelWidth = ClientRectangle.Width - FORM_BORDER_WIDTH - FORM_BORDER_WIDTH;

            // For a client width of 2000 the panel would be 1980, so it is cut to 1600 and moved
            // to (2000-1600)/2 = 200.
            if (panelWidth > MAXIMUM_PANEL_WIDTH)
            {
                panelWidth = MAXIMUM_PANEL_WIDTH;
                panelLeft = (ClientRectangle.Width - panelWidth) / 2;
            }

            // For a client width of 700: panel width 680, each column 330, left column at 5 and
            // right column at 5+330+10 = 345.
            controlPanel.Left = panelLeft; controlPanel.Width = panelWidth;
            leftControlPanel.Width = controlPanel.Width / 2 - CONTROL_GAP_H;
            rightControlPanel.Width = leftControlPanel.Width;
            leftControlPanel.Left = panelLeft/2;
            rightControlPanel.Left = leftControlPanel.Right + CONTROL_GAP_H;

            netCdfPathLabel.Left = 0; netCdfPathLabel.Top = 0; netCdfPathLabel.Width = leftControlPanel.Width;
            netCdfPath.Left = netCdfPathLabel.Left; netCdfPath.Top = netCdfPathLabel.Bottom; netCdfPath.Width = leftControlPanel.Width - BROWSE_BUTTON_SIDE - CONTROL_GAP_H;
            // The browse button sits at the column's right edge, 4 pixels above its text box, and
            // is brought to the front so it draws over its neighbours.
            netCdfPathBrowse.Left = leftControlPanel.Width - netCdfPathBrowse.Width; netCdfPathBrowse.Top = netCdfPathLabel.Bottom - 4; netCdfPathBrowse.BringToFront();

            dateRange.Top = netCdfPath.Bottom + 10; dateRange.Width = netCdfPathLabel.Width; dateRange.Left = netCdfPath.Left;
            startDate.Top = dateRange.Bottom; startDate.Left = dateRange.Left; startDate.Width = leftControlPanel.Width;
            // "To" starts at half the start list's width, placing it near the middle between the
            // two date lists.
            dateRangeTo.Top = startDate.Bottom + 4; dateRangeTo.Width = dateRange.Width; dateRangeTo.Left = startDate.Width / 2;
            endDate.Top = dateRangeTo.Bottom + 4; endDate.Left = startDate.Left; endDate.Width = startDate.Width;

            // The stage section starts 16 pixels under the end date. The depth section copies this
            // top and uses the same +10, +5, +10, +5, +10 gaps, so the two sections' rows line up
            // across the columns.
            StageObsFileLabel.Left = 0; StageObsFileLabel.Top = endDate.Bottom + CONTROL_GAP_V_LARGE; StageObsFileLabel.Width = netCdfPathLabel.Width;
            stageObsFilePath.Left = 0; stageObsFilePath.Top = StageObsFileLabel.Bottom; stageObsFilePath.Width = netCdfPath.Width;
            stagePathBrowse.Left = leftControlPanel.Width - netCdfPathBrowse.Width; stagePathBrowse.Top = StageObsFileLabel.Bottom - 4; stagePathBrowse.BringToFront();

            StageXLabel.Left = stageObsFilePath.Left; StageXLabel.Top = stageObsFilePath.Bottom + 10; StageXLabel.Width = StageObsFileLabel.Width;
            StageX.Left = StageXLabel.Left; StageX.Top = StageXLabel.Bottom; StageX.Width = StageXLabel.Width;

            StageYLabel.Left = StageX.Left; StageYLabel.Top = StageX.Bottom + CONTROL_GAP_V_MEDIUM; StageYLabel.Width = StageXLabel.Width;
            StageY.Left = StageX.Left; StageY.Top = StageYLabel.Bottom; StageY.Width = StageX.Width;

            StageObserverNameLabel.Left = StageY.Left; StageObserverNameLabel.Top = StageY.Bottom + 10; StageObserverNameLabel.Width = StageYLabel.Width;
            StageObserverName.Left = StageObserverNameLabel.Left; StageObserverName.Top = StageObserverNameLabel.Bottom; StageObserverName.Width = StageObserverNameLabel.Width;

            StageDateLabel.Left = StageObserverName.Left; StageDateLabel.Top = StageObserverName.Bottom + CONTROL_GAP_V_MEDIUM; StageDateLabel.Width = StageObserverNameLabel.Width;
            StageDate.Left = StageDateLabel.Left; StageDate.Top = StageDateLabel.Bottom; StageDate.Width = StageDateLabel.Width;

            StageMeasurementLabel.Left = StageDate.Left; StageMeasurementLabel.Top = StageDate.Bottom + 10; StageMeasurementLabel.Width = StageDateLabel.Width;
            StageMeasurement.Left = StageMeasurementLabel.Left; StageMeasurement.Top = StageMeasurementLabel.Bottom; StageMeasurement.Width = StageMeasurementLabel.Width;

            //----

            TransectPointLabel.Left = 0; TransectPointLabel.Top = 0; TransectPointLabel.Width = rightControlPanel.Width;
            TransectFilePath.Left = TransectPointLabel.Left; TransectFilePath.Top = TransectPointLabel.Bottom; TransectFilePath.Width = netCdfPath.Width;
            // Uses the left column's width, which equals the right column's width set above, to
            // put the button at the right column's edge.
            TransectPathBrowse.Left = leftControlPanel.Width - TransectPathBrowse.Width; TransectPathBrowse.Top = TransectPointLabel.Bottom - 4; TransectPathBrowse.BringToFront();

            TransectXLabel.Left = TransectFilePath.Left; TransectXLabel.Top = TransectFilePath.Bottom + 10; TransectXLabel.Width = TransectPointLabel.Width;
            TransectX.Left = TransectXLabel.Left; TransectX.Top = TransectXLabel.Bottom; TransectX.Width = TransectXLabel.Width;

            TransectYLabel.Left = TransectX.Left; TransectYLabel.Top = TransectX.Bottom + 8; TransectYLabel.Width = TransectXLabel.Width;
            TransectY.Left = TransectX.Left; TransectY.Top = TransectYLabel.Bottom; TransectY.Width = TransectX.Width;

            // Tied to the stage label's top rather than to the transect controls, so the depth
            // section lines up with the stage section.
            depthFileLabel.Left = 0; depthFileLabel.Top = StageObsFileLabel.Top; depthFileLabel.Width = rightControlPanel.Width;
            depthFilePath.Left = 0; depthFilePath.Top = depthFileLabel.Bottom; depthFilePath.Width = TransectFilePath.Width;
            depthFilePathBrowse.Left = rightControlPanel.ClientRectangle.Width - netCdfPathBrowse.Width; depthFilePathBrowse.Top = depthFileLabel.Bottom - 4; depthFilePathBrowse.BringToFront();

            DepthXLabel.Left = depthFilePath.Left; DepthXLabel.Top = depthFilePath.Bottom + 10; DepthXLabel.Width = depthFileLabel.Width;
            DepthX.Left = DepthXLabel.Left; DepthX.Top = DepthXLabel.Bottom; DepthX.Width = DepthXLabel.Width;

            DepthYLabel.Left = DepthX.Left; DepthYLabel.Top = DepthX.Bottom + CONTROL_GAP_V_MEDIUM; DepthYLabel.Width = DepthXLabel.Width;
            DepthY.Left = DepthX.Left; DepthY.Top = DepthYLabel.Bottom; DepthY.Width = DepthX.Width;

            DepthObserverNameLabel.Left = DepthY.Left; DepthObserverNameLabel.Top = DepthY.Bottom + 10; DepthObserverNameLabel.Width = DepthYLabel.Width;
            DepthObserverName.Left = DepthObserverNameLabel.Left; DepthObserverName.Top = DepthObserverNameLabel.Bottom; DepthObserverName.Width = DepthObserverNameLabel.Width;

            DepthDateLabel.Left = DepthObserverName.Left; DepthDateLabel.Top = DepthObserverName.Bottom + CONTROL_GAP_V_MEDIUM; DepthDateLabel.Width = DepthObserverNameLabel.Width;
            DepthDate.Left = DepthDateLabel.Left; DepthDate.Top = DepthDateLabel.Bottom; DepthDate.Width = DepthDateLabel.Width;

            DepthMeasurementLabel.Left = DepthDate.Left; DepthMeasurementLabel.Top = DepthDate.Bottom + 10; DepthMeasurementLabel.Width = DepthDateLabel.Width;
            DepthMeasurement.Left = DepthMeasurementLabel.Left; DepthMeasurement.Top = DepthMeasurementLabel.Bottom; DepthMeasurement.Width = DepthMeasurementLabel.Width;

            // AutoSize makes Right follow the text, so the width box can be placed just after the
            // label's text.
            TransectWidthLabel.AutoSize = true;
            TransectWidthLabel.Top = StageMeasurement.Bottom + CONTROL_GAP_V_LARGE;
            TransectWidthLabel.Left = StageMeasurement.Left;

            // Half the Load button's width, 45 pixels.
            TransectWidthTextBox.Width = load.Width/2;
            TransectWidthTextBox.Top = TransectWidthLabel.Top - 4;
            TransectWidthTextBox.Left = TransectWidthLabel.Right;
            TransectWidthTextBox.Height = BROWSE_BUTTON_SIDE;

            widthUnitsLabel.Left = TransectWidthTextBox.Right;
            widthUnitsLabel.Top = TransectWidthLabel.Top;
            widthUnitsLabel.Width = rightControlPanel.Width - TransectWidthTextBox.Right;

            slopeTextLabel.AutoSize = true;
            slopeTextLabel.Top = DepthMeasurement.Bottom + CONTROL_GAP_V_LARGE;
            slopeTextLabel.Left = DepthMeasurement.Left;

            slopeTextBox.Top = slopeTextLabel.Top - 4;
            slopeTextBox.Width = load.Width / 2;
            slopeTextBox.Left = slopeTextLabel.Right;
            slopeTextBox.Height = BROWSE_BUTTON_SIDE;


            slopeUnitsLabel.Left = slopeTextBox.Right;
            slopeUnitsLabel.Top = slopeTextLabel.Top;

            // The Load button sits one label height below the width box, centred across the whole
            // control panel.
            load.Top = TransectWidthTextBox.Bottom + LABEL_HEIGHT;
            load.Left = (controlPanel.ClientRectangle.Width - load.Width) / 2;

            // The first height only feeds the Top formula: (H - (H - 5)) / 2 + 5 is 2 + 5 = 7 for
            // any client height H, so the panel always starts 7 pixels down.
            controlPanel.Height = ClientRectangle.Bottom - 5;
            controlPanel.Top = (ClientRectangle.Height - controlPanel.Height) / 2 + 5;
            leftControlPanel.Top = controlPanel.Top;
            rightControlPanel.Top = controlPanel.Top;

            // Both columns end where the gap above Load begins, that is, at the bottom of the
            // width box. The outer panel is then cut to end at the Load button, and
            // InitializeComponent uses this height for the form's minimum size.
            leftControlPanel.Height = load.Top - LABEL_HEIGHT; rightControlPanel.Height = leftControlPanel.Height;
            controlPanel.Height = load.Bottom;
        }
        #endregion



    }

}
