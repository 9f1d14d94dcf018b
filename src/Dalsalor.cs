/*
 * Plots a ground-elevation profile and a daily water-stage profile along a transect made of
 * consecutive point-to-point legs, and animates the stage through a date range. The constructor
 * stores file paths and column indices and builds the controls. LoadData then reads the transect,
 * the GeoData built from the NetCDF path, the stations file and the optional observation files,
 * and fixes the Y range before the first layout and draw. Every redraw goes through drawGraph,
 * which paints layers into an off-screen bitmap through MapGeoToScreen, whose scale depends on
 * minX, maxX, minY, maxY and the graph size. Buttons, the timer and check boxes change currentDate
 * or display options and then call drawGraph again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace DalsaLor
{
	/// <summary>
	/// Holds all state for one plotting session. The legs, observers, axis ranges and current date
	/// are fields shared by the readers, the layout code and the drawing methods, so the readers
	/// must finish before the first draw.
	/// </summary>
	public class Dalsalor : Form
	{
		#region Constants
		private const int LABEL_HEIGHT = 10;
		private const int LABEL_WIDTH = 34;
		private const int TICK_LENGTH = 10;
		private const int TICK_WIDTH = 2;

		private const int CONTROL_GAP_H = 10;
		private const int CONTROL_GAP_V_LARGE = 16;
		private const int CONTROL_GAP_V_MEDIUM = 5;
		private const int CONTROL_GAP_V_SMALL = 2;
		private const int FORM_BORDER_WIDTH = 10;

		private const int BUTTON_WIDTH = 90;
		private const int BUTTON_HEIGHT = 35;
		private const int BROWSE_BUTTON_SIDE = 25;

		/// <summary>
		/// Starting point size of the station label font; plus_Click and minus_Click keep
		/// stationLetterHeight between 5 and 20 from here.
		/// </summary>
		private const int INITIAL_LETTER_HEIGHT = 7;

		private static int MINIMUM_FORM_WIDTH = 1000;
		/// <summary>
		/// Derived from the static minimum form width: 1000 - 20 = 980.
		/// </summary>
		private int MAXIMUM_PANEL_WIDTH = Dalsalor.MINIMUM_FORM_WIDTH - 20;
		
		#endregion
		private int stationLetterHeight= INITIAL_LETTER_HEIGHT;

		/// <summary>
		/// Not readonly, because the plus and minus buttons replace it with a new size. Unlike the
		/// pixel fonts below, its size is in the default unit of points.
		/// </summary>
		private Font LABEL_FONT = new Font(FontFamily.GenericSansSerif, INITIAL_LETTER_HEIGHT, FontStyle.Regular);
		private readonly static Font DEFAULT_BOLD_FONT = new Font(FontFamily.GenericSansSerif, 14.0f, FontStyle.Regular, GraphicsUnit.Pixel);
		private readonly static Font DEFAULT_FONT = new Font(FontFamily.GenericSansSerif, 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
		private Font DATE_FONT = new Font(FontFamily.GenericSansSerif, 38.0f, FontStyle.Regular, GraphicsUnit.Pixel);

		private readonly static Font slopefont = new Font(FontFamily.GenericSansSerif, 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
		private readonly static Font FontLabels = new Font(FontFamily.GenericSansSerif, 10.0f, FontStyle.Regular, GraphicsUnit.Pixel);
		private readonly static Font Font_12_Labels = new Font(FontFamily.GenericSansSerif, 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
		/// <summary>
		/// Set in the constructor to stations.txt in the startup folder, before LoadData needs it.
		/// </summary>
		private string STATION_FILE;
		private int ICON_SIZE = 10;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label trackbarFastLabel;
		private System.Windows.Forms.Label trackbarSlowLabel;
		private System.Drawing.SolidBrush solidBrush;

		private System.Windows.Forms.Button plusButton;
		private System.Windows.Forms.Button minusButton;

		private System.Windows.Forms.CheckBox ObservationCheckBox;
		private System.Windows.Forms.CheckBox loopCheckBox;
		private System.Windows.Forms.RadioButton aboveGround;
		private System.Windows.Forms.RadioButton belowStage;
		private System.Windows.Forms.RadioButton step;
		private System.Windows.Forms.RadioButton step2NextDate;
		private System.Windows.Forms.GroupBox depthObservation;
		private System.Windows.Forms.PictureBox InfoButton;
		private System.Windows.Forms.PictureBox graph;
		private System.Windows.Forms.TrackBar trackbar;
		private System.Windows.Forms.TextBox stepTextBox;
		private System.Windows.Forms.Label stepTextLabel;
		private System.Windows.Forms.Label DateLabel;
		/// <summary>
		/// Drives the animation; each Tick moves currentDate by one day forward or back.
		/// </summary>
		private System.Windows.Forms.Timer delayTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// The date currently drawn; stepping, animation and jumps keep it between StartDate and
		/// EndDate.
		/// </summary>
		private Date currentDate;
		
		private Image playImage;
		private Image backPlayImage;
		private Image stopImage;
		private Image stepFwdImage;
		private Image stepBwdImage;
		private System.Windows.Forms.Button animateFwd;
		private System.Windows.Forms.Button animateBwd;
		private System.Windows.Forms.Button stopAnimate;
		private System.Windows.Forms.Button stepFwd;
		private System.Windows.Forms.Button stepBwd;
		private System.Windows.Forms.RadioButton m_RadioButton;
		private System.Windows.Forms.RadioButton kmRadioButton;
		private System.Windows.Forms.RadioButton mi_RadioButton;
		private System.Windows.Forms.Panel observersPanel;
		private System.Windows.Forms.GroupBox xAxisGroupBox;

		private System.Windows.Forms.GroupBox DateControl;
		private System.Windows.Forms.GroupBox AnimationControl;
		private System.Windows.Forms.GroupBox displayOptions;
		private System.Windows.Forms.Button slopeButton;
		private System.Windows.Forms.CheckBox slopeCheckBox;
		private System.Windows.Forms.Label StationLetterHeightLabel;
		/// <summary>
		/// Axis label and tick arrays are sized from PointsOnXAxis and PointsOnYAxis when the
		/// controls are built.
		/// </summary>
		private Label[] xLabels;
		private Label[] yLabels;
		private PictureBox[] yLines;
		private PictureBox[] xLines;
		private PictureBox YLabel;

		//----Graph Globals
		private string netCdfPath;
		private string TransectFilePath;
		private Date StartDate;
		private Date EndDate;
		private string stageObsFilePath;
		private string DepthObsFilePath;
		private int Transect_XCol;
		private int Transect_YCol;
		/// <summary>
		/// Number of X labels; the axis has count - 1 divisions, so 4 labels split it into thirds
		/// and 7 Y labels split it into sixths.
		/// </summary>
		private int PointsOnXAxis=4;
		private int PointsOnYAxis=7;

		/// <summary>
		/// Stays null when the transect file cannot be read; the constructor and OnLoad stop early
		/// in that case.
		/// </summary>
		private GeoData GData;
		private string observername;
		/// <summary>
		/// Starts at the infinities so the first sampled value replaces it; FindMinMax then rounds
		/// both ends outward to tens.
		/// </summary>
		private double minY=double.PositiveInfinity;
		private double maxY=double.NegativeInfinity;

		/// <summary>
		/// Spacing of the slope sample points along the transect. NaN turns the slope check box and
		/// save button off.
		/// </summary>
		private float slopeDistance;
		/// <summary>
		/// Passed unchanged to every Leg constructor.
		/// </summary>
		private int No_of_SampledPts;

		private int StageXCol;
		private int StageYCol;
		private int StageObsNameCol;
		private int StageDateCol;
		private int StageValCol;

		private int DepthXCol;
		private int DepthYCol;
		private int DepthObsNameCol;
		private int DepthDateCol;
		private int DepthValCol;

		/// <summary>
		/// Filled by readStations; each entry is offered to every leg.
		/// </summary>
		private List<Station> stations;

		/// <summary>
		/// minX stays 0 so the X axis starts at the first transect point; maxX is the summed length
		/// of all legs.
		/// </summary>
		private double minX=0.0d;
		private double maxX=0.0d;	
		/// <summary>
		/// The TransectWidth constructor argument, handed to each Leg.
		/// </summary>
		private double threshold;

		//Control Globals
		private Pen demPen = new Pen(Color.Brown, 2.0f);
		private Pen stagePen = new Pen(Color.Blue, 2.0f);
		private Pen stationline = new Pen(Color.Gray);
		private Pen observationline = new Pen(Color.Purple, 1.0f);
		private PictureBox DEM_Line;
		private PictureBox StageLine;
		private Label DEM_LineLabel;
		private Label StageLineLabel;
		private Panel DEM_StagePanel;
		/// <summary>
		/// Number of the next observer icon; GenerateUniqueIcon reads it for shape and colours and
		/// then advances it.
		/// </summary>
		int ObserverID = 1;
		private Color slopeColor = Color.Green;

		/// <summary>
		/// Direction for the timer: true moves one day forward per tick, false one day back.
		/// </summary>
		private bool animateforward=true;

		/// <summary>
		/// Geographic points spaced slopeDistance apart along the transect, built once in the
		/// constructor by GetSlopePoints.
		/// </summary>
		private List<DPoint> slopePointsList = new List<DPoint>();
		private List<Leg> List_Of_TransectLegs = new List<Leg>();
		/// <summary>
		/// One entry per distinct observer name, in the order names are first read.
		/// </summary>
		private List<Observer> observersList = new List<Observer>();
		
		/// <summary>
		/// Builds the window, stores every path and column index, then loads data and draws. The
		/// column indices are zero-based positions into the split lines of each file.
		/// </summary>
		public Dalsalor(string netCdfPath, Date StartDate, Date EndDate, string TransectFilePath, int XColumn, int YColumn, string stageObsFilePath, int stageXColumn, int stageYColumn, int stageNameColumn, int stageDateColumn, int stageValueColumn, string depthObsFilePath, int depthXColumn, int depthYColumn, int depthNameColumn, int depthDateColumn, int depthValueColumn, float TransectWidth, float slopeDistance)
		{
			// Must be set before LoadData, because readStations opens this path.
			this.STATION_FILE = Application.StartupPath + "\\stations.txt";
			this.Icon = DalsaLor.Properties.Resources.e_icon;
			this.FormClosed += new FormClosedEventHandler(Dalsalor_FormClosed);
			
			// Creates every control; nothing below may touch a control before this call.
			InitializeComponent();

			//-----Graph Setup------
			this.TransectFilePath = TransectFilePath;
			this.Transect_XCol = XColumn;
			this.Transect_YCol = YColumn;
			this.netCdfPath = netCdfPath;
			this.StartDate = StartDate;
			this.EndDate = EndDate;
			this.currentDate = StartDate;
			this.threshold = TransectWidth;
			// 1501 ms is what the trackbar formula gives at the middle value 5 of the default 0 to
			// 10 range: 3000 * 5 / 10 + 1.
			delayTimer.Interval = 1501;
			trackbar.Value = trackbar.Maximum/2;
			this.slopeDistance = slopeDistance;

			this.stageObsFilePath= stageObsFilePath;
			this.DepthObsFilePath = depthObsFilePath;
			this.StageXCol = stageXColumn;
			this.StageYCol = stageYColumn;
			this.StageObsNameCol = stageNameColumn; 
			this.StageValCol = stageValueColumn; 
			this.StageDateCol = stageDateColumn; 
			this.DepthObsNameCol = depthNameColumn;
			this.DepthXCol = depthXColumn; 
			this.DepthYCol = depthYColumn;
			this.DepthDateCol = depthDateColumn;
			this.DepthValCol = depthValueColumn;

			//---Control Setup----
			m_RadioButton.Checked = true;
			step.Checked = true;
			// Dates are shown as month/day/year without padding, for example 3/7/2005.
			DateLabel.Text = currentDate.Month.ToString() + "/" + currentDate.Day.ToString() + "/" + currentDate.Year;
			stepTextBox.Text = "1";
			// Reads all files in dependency order; on a fatal error it leaves GData null.
			LoadData();
			// Without GeoData there is nothing to scale or draw, so the form stays empty.
			if(GData == null)
				return;
			
			//convert all the slope points
			slopePointsList = GetSlopePoints();
			TransectViewLayOut();			
			drawGraph();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Closing this window ends the whole application, not just this form.
		/// </summary>
		private void Dalsalor_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			Application.Exit();
		}

		//This really shouldn't be here, but it was easier than adding another class.
		#region Initialize

		private void InitializeComponent()
		{			
			//---------------------------- GRAPH INITIAL SET UP ------------ 
			//
			// Dalsalor
			//
			
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(257, 429);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DalsaLor Plotter";

			//
			// slopeButton
			//
			this.slopeButton = new System.Windows.Forms.Button();
			this.slopeButton.Font = Font_12_Labels;
			this.slopeButton.AutoSize = true;
			this.slopeButton.Text = "Save Slopes...";
			this.slopeButton.Click += new System.EventHandler(this.slopeButton_Click);

			//
			// slopeCheckBox
			//
			this.slopeCheckBox = new System.Windows.Forms.CheckBox();
			this.slopeCheckBox.Font = Font_12_Labels;
			this.slopeCheckBox.CheckedChanged += new System.EventHandler(this.slopeCheckBox_CheckedChanged);

			//
			// displayOptions
			//
			this.displayOptions = new System.Windows.Forms.GroupBox();
			this.displayOptions.Font = Font_12_Labels;

			//
			// StationLetterHeightLabel
			//
			this.StationLetterHeightLabel = new System.Windows.Forms.Label();
			this.StationLetterHeightLabel.Font = Font_12_Labels;
			this.StationLetterHeightLabel.Text = "Station Letter Height";
					
			//
			//slopeCheckBox
			//
			this.slopeCheckBox.Text = "Show slopes (cm/m)";

			//
			//displayOptions
			//
			this.displayOptions.Text = "Display Options";
			this.displayOptions.Controls.Add(this.StationLetterHeightLabel);
			this.displayOptions.Controls.Add(this.slopeCheckBox);
			this.Controls.Add(this.displayOptions);
			this.Controls.Add(this.slopeButton);
			//
			//plusButton
			//
            this.plusButton = new System.Windows.Forms.Button();
			this.plusButton.Font = Font_12_Labels;
			this.plusButton.Text = "+";
			this.plusButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.plusButton.AutoSize = true;
			this.plusButton.Click += new System.EventHandler(this.plus_Click);
			this.displayOptions.Controls.Add(this.plusButton);

			//
			//minusButton
			//
			this.minusButton = new System.Windows.Forms.Button();
			this.minusButton.Font = Font_12_Labels;
			this.minusButton.Text = "-";
			this.minusButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.minusButton.AutoSize = true;
			this.minusButton.Click += new System.EventHandler(this.minus_Click);
			this.displayOptions.Controls.Add(this.minusButton);

			this.ObservationCheckBox = new System.Windows.Forms.CheckBox();
			//
			//this.ObservationCheckBox
			// 
			this.ObservationCheckBox.Font = Font_12_Labels;
			this.ObservationCheckBox.Text = "Show observations...";
			this.ObservationCheckBox.Checked = true;
			this.ObservationCheckBox.CheckedChanged += new System.EventHandler(this.ObservationCheckBox_CheckedChanged);
			//
			//displayOptions
			//
			this.displayOptions.Controls.Add(this.ObservationCheckBox);


			this.depthObservation = new System.Windows.Forms.GroupBox();
			this.depthObservation.Font = FontLabels;

			this.aboveGround = new System.Windows.Forms.RadioButton();
			this.aboveGround.Font = Font_12_Labels;
			this.aboveGround.CheckedChanged += new System.EventHandler(this.aboveGround_CheckedChanged);
			this.belowStage = new System.Windows.Forms.RadioButton();
			this.belowStage.Font = Font_12_Labels;
			this.belowStage.Checked = true;
			this.belowStage.CheckedChanged += new System.EventHandler(this.belowStage_CheckedChanged);
			this.aboveGround.Text = "above the ground";
			this.belowStage.Text = "below the stage";

			this.depthObservation.Text = "...with depth observations:";
			this.depthObservation.Controls.Add(this.aboveGround);
			this.depthObservation.Controls.Add(this.belowStage);

			this.displayOptions.Controls.Add(this.depthObservation);

			this.observersPanel = new System.Windows.Forms.Panel();
			this.observersPanel.AutoScroll = true;			
			this.Controls.Add(this.observersPanel);	
		
			this.InfoButton = new System.Windows.Forms.PictureBox();
			this.InfoButton.Image = DalsaLor.Properties.Resources.drasario_info_sm;
			this.InfoButton.Width = this.InfoButton.Image.Width + 2;
			this.InfoButton.Height = this.InfoButton.Image.Height + 2;
			this.InfoButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			
			this.InfoButton.Click += new EventHandler(this.about_Click);
			this.Controls.Add(this.InfoButton);
			this.DateControl = new System.Windows.Forms.GroupBox();
			this.DateControl.Font = Font_12_Labels;

			this.Controls.Add(this.DateControl);
			this.AnimationControl = new System.Windows.Forms.GroupBox();
			this.AnimationControl.Font = Font_12_Labels;
			this.Controls.Add(this.AnimationControl);

			this.animateFwd = new System.Windows.Forms.Button();
			this.animateFwd.Width = BROWSE_BUTTON_SIDE;
			this.animateFwd.Height = BROWSE_BUTTON_SIDE;
			//
			//this.animateFwd
			// 
			this.animateFwd.Click += new System.EventHandler(this.animateFwd_Click);
			this.AnimationControl.Controls.Add(this.animateFwd);
			this.animateBwd = new System.Windows.Forms.Button();
			this.animateBwd.Width = BROWSE_BUTTON_SIDE;
			this.animateBwd.Height = BROWSE_BUTTON_SIDE;
			//
			//animateBwd
			// 
			this.animateBwd.Click += new System.EventHandler(this.animateBwd_Click);
			this.AnimationControl.Controls.Add(this.animateBwd);
			this.stopAnimate = new System.Windows.Forms.Button();
			this.stopAnimate.Width = BROWSE_BUTTON_SIDE;
			this.stopAnimate.Height = BROWSE_BUTTON_SIDE;
			//
			//stopAnimate
			// 
			this.stopAnimate.Click += new System.EventHandler(this.stopAnimate_Click);
			this.AnimationControl.Controls.Add(this.stopAnimate);
			this.stepFwd = new System.Windows.Forms.Button();
			this.stepFwd.Width = BROWSE_BUTTON_SIDE;
			this.stepFwd.Height = BROWSE_BUTTON_SIDE;
			//
			// stepFwd
			// 
			this.stepFwd.Click += new System.EventHandler(this.stepFwd_Click);
			this.stepBwd = new System.Windows.Forms.Button();
			this.stepBwd.Width = BROWSE_BUTTON_SIDE;
			this.stepBwd.Height = BROWSE_BUTTON_SIDE;
			//
			// stepBwd
			// 
			this.stepBwd.Click += new System.EventHandler(this.stepBwd_Click);
			this.graph = new PictureBox();
			this.graph.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.graph);

			Image imgTmp = DalsaLor.Properties.Resources.db_animatefwd.ToBitmap(); 
			float scaleFactor = 0.7f;
			playImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
			Graphics g = Graphics.FromImage(playImage);
			g.DrawImage(imgTmp, 0, 0, playImage.Width, playImage.Height);

			imgTmp = DalsaLor.Properties.Resources.stop_2.ToBitmap(); 
			stopImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
			g = Graphics.FromImage(stopImage);
			g.DrawImage(imgTmp, 0, 0, stopImage.Width, stopImage.Height);

			imgTmp = DalsaLor.Properties.Resources.db_animatebwd.ToBitmap(); 
			backPlayImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
			g = Graphics.FromImage(backPlayImage);
			g.DrawImage(imgTmp, 0, 0, backPlayImage.Width, backPlayImage.Height);

			imgTmp = DalsaLor.Properties.Resources.db_next.ToBitmap(); 
			stepFwdImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
			g = Graphics.FromImage(stepFwdImage);
			g.DrawImage(imgTmp, 0, 0, stepFwdImage.Width, stepFwdImage.Height);
			stepFwd.Image = stepFwdImage;

			imgTmp = DalsaLor.Properties.Resources.db_previous.ToBitmap(); 
			stepBwdImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scaleFactor), (int)(BROWSE_BUTTON_SIDE * scaleFactor));
			g = Graphics.FromImage(stepBwdImage);
			g.DrawImage(imgTmp, 0, 0, stepBwdImage.Width, stepBwdImage.Height);
			stepBwd.Image = stepBwdImage;

			this.DateControl.Controls.Add(this.stepBwd);
			this.DateControl.Controls.Add(this.stepFwd);
			this.step = new System.Windows.Forms.RadioButton();
			this.step.Font = Font_12_Labels;
			this.step.Text = "step";
			this.DateControl.Controls.Add(this.step);
			this.step2NextDate = new System.Windows.Forms.RadioButton();
			this.step2NextDate.Font = Font_12_Labels;
			this.step2NextDate.Text = "step to next date with observations";
			this.DateControl.Controls.Add(this.step2NextDate);
			this.stepTextBox = new System.Windows.Forms.TextBox();
			this.stepTextBox.TextChanged += new System.EventHandler(this.stepTextBox_TextChange);
			this.stepTextLabel = new System.Windows.Forms.Label();
			this.stepTextLabel.Font = Font_12_Labels;
			this.stepTextLabel.Text = "day/s";
			this.DateLabel = new System.Windows.Forms.Label();
			this.DateLabel.Font = DATE_FONT;
			this.Controls.Add(this.DateLabel);
			this.trackbar = new System.Windows.Forms.TrackBar();
			//
			//trackbar
			// 
			this.trackbar.Value = this.trackbar.Maximum/2;
			this.trackbar.ValueChanged += new System.EventHandler(this.trackbar_ValueChanged);
			this.trackbarFastLabel = new System.Windows.Forms.Label();
			this.trackbarFastLabel.Font = Font_12_Labels;
			this.trackbarSlowLabel = new System.Windows.Forms.Label();
			this.trackbarSlowLabel.Font = Font_12_Labels;
			this.trackbarFastLabel.Text = "Faster";
			this.trackbarSlowLabel.Text = "Slower";
			this.loopCheckBox = new System.Windows.Forms.CheckBox();
			this.loopCheckBox.Font = Font_12_Labels;
			this.loopCheckBox.Text = "Loop Animation";
			//
			//loopCheckBox
			// 
			this.AnimationControl.Controls.Add(this.loopCheckBox);
			this.trackbar.Enabled = true;
			//
			// delayTimer
			// 
			this.delayTimer.Tick += new System.EventHandler(this.delayTimer_Tick);
			this.AnimationControl.Controls.Add(this.trackbarSlowLabel);
			this.AnimationControl.Controls.Add(this.trackbarFastLabel);
			this.AnimationControl.Controls.Add(this.trackbar);

			this.xAxisGroupBox = new System.Windows.Forms.GroupBox();
			this.xAxisGroupBox.Font = Font_12_Labels;

			this.m_RadioButton = new System.Windows.Forms.RadioButton();
			this.m_RadioButton.Font = FontLabels;
			//
			//m_radiobutton
			// 
			this.m_RadioButton.CheckedChanged += new System.EventHandler(this.m_RadioButton_CheckedChanged);
			this.kmRadioButton = new System.Windows.Forms.RadioButton();
			this.kmRadioButton.Font = FontLabels;
			//
			//kmradiobutton
			// 
			this.kmRadioButton.CheckedChanged += new System.EventHandler(this.kmRadioButton_CheckedChanged);
			this.mi_RadioButton = new System.Windows.Forms.RadioButton();
			this.mi_RadioButton.Font = FontLabels;
			//
			//mi_RadioButton
			// 
			this.mi_RadioButton.CheckedChanged += new System.EventHandler(this.mi_RadioButton_CheckedChanged);
			//
			//m_RadioButton
			//
			this.m_RadioButton.Text = "meters";
			//
			//kmRadioButton
			//
			this.kmRadioButton.Text = "kilometers";
			//
			//mi_RadioButton
			//
			this.mi_RadioButton.Text = "miles";
			//
			//xAxisGroupBox
			// 
			this.xAxisGroupBox.Controls.Add(this.m_RadioButton);
			this.xAxisGroupBox.Controls.Add(this.kmRadioButton);
			this.xAxisGroupBox.Controls.Add(this.mi_RadioButton);
			//
			//xAxisGroupBox
			//
			this.xAxisGroupBox.Text = "X-Axis Units";

			//displayOptions
			this.displayOptions.Controls.Add(this.xAxisGroupBox);

			this.DateControl.Controls.Add(this.stepTextBox);
			this.DateControl.Controls.Add(this.stepTextLabel);
			this.DEM_StagePanel = new Panel();
			this.DEM_LineLabel = new Label();
			this.DEM_LineLabel.Text = "DEM Line";
			this.DEM_LineLabel.AutoSize = true;
			this.DEM_Line = new PictureBox();
			this.DEM_Line.BackColor = Color.Brown;
			this.DEM_Line.Width = this.ICON_SIZE;
			this.DEM_Line.Height = this.ICON_SIZE;
			this.DEM_StagePanel.Controls.Add(this.DEM_Line);
			this.DEM_StagePanel.Controls.Add(this.DEM_LineLabel);
			this.StageLine = new PictureBox();
			this.StageLine.BackColor = Color.Blue;
			this.StageLine.Width = this.ICON_SIZE;
			this.StageLine.Height = this.ICON_SIZE;
			this.StageLineLabel = new Label();
			this.StageLineLabel.Text = "Stage Line";
			this.StageLineLabel.AutoSize = true;
			this.DEM_StagePanel.Controls.Add(this.StageLine);
			this.DEM_StagePanel.Controls.Add(this.StageLineLabel);
			this.DEM_StagePanel.BackColor = Color.White;
			this.DEM_StagePanel.AutoSize = true;
			this.DEM_StagePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.DEM_StagePanel.BorderStyle = BorderStyle.Fixed3D;
			this.Controls.Add(this.DEM_StagePanel);


			//YLabel
			String ylabel = "(cm, NAVD88)";
			Bitmap bmp = new Bitmap(1,1);
			Graphics g1 = Graphics.FromImage(bmp);
			StringFormat strformat = new StringFormat(StringFormat.GenericTypographic);
			strformat.FormatFlags |= StringFormatFlags.DirectionVertical;
			SizeF strsize = g1.MeasureString(ylabel, Dalsalor.DEFAULT_BOLD_FONT, new Point(0,0), strformat);
			bmp = new Bitmap((int)strsize.Width, (int)strsize.Height);
			g1 = Graphics.FromImage(bmp);
			g1.TranslateTransform(0, strsize.Height);
			g1.RotateTransform(-90f);
			g1.DrawString(ylabel, Dalsalor.DEFAULT_BOLD_FONT, Brushes.Black, 0, 0);
			this.YLabel = new PictureBox();
			this.YLabel.Image = bmp;
			this.YLabel.Width = (int)(strsize.Width + 1);
			this.YLabel.Height = (int)(strsize.Height + 1);
			this.Controls.Add(this.YLabel);

			//Set up x axis points and lines
			xLabels = new Label[PointsOnXAxis];
			xLines = new PictureBox[PointsOnXAxis];
			for(int i = 0; i < this.xLabels.Length; ++i)
			{
				xLabels[i] = new Label();
				xLines[i] = new PictureBox();
				xLines[i].BackColor = Color.Black;
				xLines[i].Height = 8;
				xLines[i].Width = TICK_WIDTH;
				this.Controls.Add(xLines[i]);
				this.Controls.Add(xLabels[i]);
			}

			//set up y axis points and lines
			yLines = new PictureBox[PointsOnYAxis];
			yLabels = new Label[PointsOnYAxis];
			for(int i=0; i<yLabels.Length; ++i)
			{
				yLabels[i] = new Label();
				yLabels[i].Font = Dalsalor.DEFAULT_BOLD_FONT;
				yLabels[i].Height = 20;
				this.Controls.Add(yLabels[i]);
			}

			for(int i=0; i<yLines.Length; ++i)
			{
				yLines[i] = new PictureBox();
				yLines[i].BackColor = Color.Black;
				this.Controls.Add(yLines[i]);
			}

			this.Resize += new EventHandler(MainForm_Resize);
			TransectViewLayOut();
		}
		#endregion

		#region Control Event Handlers

		/// <summary>
		/// Slope lines are one of the drawGraph layers, so toggling only needs a redraw.
		/// </summary>
		private void slopeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			drawGraph();
		}

		private void slopeButton_Click(object sender, EventArgs e)
		{
			saveSlopes();
		}


		private void trackbar_ValueChanged(object sender, EventArgs e)
		{
			// Maps the trackbar value to a timer delay in ms. Value 0 gives 3001, 5 gives 1501, 10
			// gives 1; the +1 keeps the interval above zero, which Timer requires.
			delayTimer.Interval = (3000*(10 - trackbar.Value))/10 +1;				
		}

		/// <summary>
		/// Depth display options only matter while observations are shown, so their group follows
		/// this check box before the redraw.
		/// </summary>
		private void ObservationCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if(ObservationCheckBox.Checked)
			{
				depthObservation.Enabled=true;
			}
			else
			{
				depthObservation.Enabled=false;
			}
			drawGraph();
			
		}

		private void belowStage_CheckedChanged(object sender, EventArgs e)
		{
			drawGraph();		
		}
		private void aboveGround_CheckedChanged(object sender, EventArgs e)
		{
			drawGraph();
		}
		/// <summary>
		/// Unit changes only rewrite the X label text; the graph stays in metres and needs no
		/// redraw.
		/// </summary>
		private void mi_RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			DrawXLabels();
		}
		private void kmRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			DrawXLabels();
		}
		private void m_RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			DrawXLabels();
		}
		#endregion
		
		/// <summary>
		/// Last seen WindowState, so MainForm_Resize can react only to state changes.
		/// </summary>
		private FormWindowState oldstate;

		/// <summary>
		/// Maximize and restore change WindowState without a drag, so OnResizeEnd does not cover
		/// them. Minimized is skipped because the client area collapses and leaves no room for the
		/// graph bitmap.
		/// </summary>
		private void MainForm_Resize(object sender, EventArgs e)
		{			
			if (oldstate != WindowState && WindowState != FormWindowState.Minimized)
			{
				TransectViewLayOut();
				drawGraph();
			}
			oldstate = WindowState;
		}

		/// <summary>
		/// Re-lays out and redraws once a drag resize ends, not on every intermediate size.
		/// </summary>
		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			TransectViewLayOut();
			drawGraph();
		}
		
		/// <summary>
		/// Fixes the minimum size and screen position once the form has its real size, but only
		/// after data loaded.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(GData == null)
				return;
			// Minimum height is the current height plus the non-client height plus 20; for a 600
			// px form with a 560 px client area that is 600 + 40 + 20 = 660.
			this.MinimumSize = new Size(Dalsalor.MINIMUM_FORM_WIDTH, this.Height + (this.Height - this.ClientRectangle.Height) + 20);
			TransectViewLayOut();
			drawGraph();
			// Puts the form at the left screen edge, centred vertically in the working area.
			this.Location = new Point(0, (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2);
		}


		/// <summary>
		/// Sizes each group box to its content and then places the right column, the bottom row,
		/// the graph and the tick marks from the current client size. It only assigns sizes and
		/// positions, so it can run again on every resize.
		/// </summary>
		private void TransectViewLayOut()
		{
			this.observersPanel.BackColor = Color.White;
			this.observersPanel.BorderStyle = BorderStyle.Fixed3D;
			this.animateFwd.Image = playImage;
			this.stopAnimate.Image = stopImage;
			this.animateBwd.Image = backPlayImage;

			//depthObserver
			this.aboveGround.AutoSize = true;
			this.belowStage.AutoSize = true;
			// The group box chrome (caption and borders) is the difference between its outer size
			// and its DisplayRectangle.
			Size gbdsize = this.depthObservation.Size - this.depthObservation.DisplayRectangle.Size;

			int depthButtonsWidth = Math.Max(this.aboveGround.Width, this.belowStage.Width);
			int depthButtonsHeight = this.aboveGround.Height + this.belowStage.Height;

			// Height fits both radio buttons, the chrome and a CONTROL_GAP_H gap above the first
			// button.
			this.depthObservation.Height = depthButtonsHeight + gbdsize.Height + Dalsalor.CONTROL_GAP_H;
			this.depthObservation.Width = depthButtonsWidth + gbdsize.Width;
			this.aboveGround.Location = new Point(this.depthObservation.DisplayRectangle.X, this.depthObservation.DisplayRectangle.Y + CONTROL_GAP_H);
            this.belowStage.Location = new Point(this.depthObservation.DisplayRectangle.X, this.aboveGround.Bottom);

			//xAxisGroupBOX
			this.m_RadioButton.AutoSize = true;
			this.kmRadioButton.AutoSize = true;
			this.mi_RadioButton.AutoSize = true;
			Size xAxisGroupBoxSize = this.xAxisGroupBox.Size - this.xAxisGroupBox.DisplayRectangle.Size;
			
			// The group is as wide as its widest unit button and as tall as the three stacked.
			int xAxisButtonsWidth = Math.Max(Math.Max(this.m_RadioButton.Width, this.kmRadioButton.Width), this.mi_RadioButton.Width);
			int xAxisButtonsHeight = this.m_RadioButton.Height + this.kmRadioButton.Height + this.mi_RadioButton.Height;

			this.xAxisGroupBox.Height = xAxisButtonsHeight + xAxisGroupBoxSize.Height;
			this.xAxisGroupBox.Width = xAxisButtonsWidth + xAxisGroupBoxSize.Width;
			this.m_RadioButton.Location = new Point(this.xAxisGroupBox.DisplayRectangle.X, this.xAxisGroupBox.DisplayRectangle.Y);
			this.kmRadioButton.Location = new Point(this.xAxisGroupBox.DisplayRectangle.X, this.m_RadioButton.Bottom);
			this.mi_RadioButton.Location = new Point(this.xAxisGroupBox.DisplayRectangle.X, this.kmRadioButton.Bottom);

			//displayOptionsGroupBox
			Size displayOptionsSize = this.displayOptions.Size - this.displayOptions.DisplayRectangle.Size;
			
			this.StationLetterHeightLabel.AutoSize = true;
			this.slopeCheckBox.AutoSize = true;
			this.ObservationCheckBox.AutoSize = true;

			int letterHeightRowHeight = Math.Max(Math.Max(this.minusButton.Height, this.plusButton.Height), this.StationLetterHeightLabel.Height);
			// The display group is as wide as its widest row, where the letter-height row counts
			// minus button, label and plus button together.
			int displayOptionsWidth = Math.Max(Math.Max(Math.Max(Math.Max(this.depthObservation.Width, this.xAxisGroupBox.Width), this.ObservationCheckBox.Width), this.slopeCheckBox.Width), this.minusButton.Width + this.StationLetterHeightLabel.Width + this.plusButton.Width);
			
			// Centres the minus/label/plus row horizontally and centres each control vertically
			// inside the row height.
			this.minusButton.Location = new Point((displayOptionsWidth - (this.minusButton.Width + this.StationLetterHeightLabel.Width + this.plusButton.Width))/2 + this.displayOptions.DisplayRectangle.X, (letterHeightRowHeight - this.minusButton.Height)/2 + this.displayOptions.DisplayRectangle.Y);
			this.StationLetterHeightLabel.Location = new Point(this.minusButton.Right, (letterHeightRowHeight - this.StationLetterHeightLabel.Height)/2 + this.displayOptions.DisplayRectangle.Y);
			this.plusButton.Location = new Point(this.StationLetterHeightLabel.Right, (letterHeightRowHeight - this.plusButton.Height)/2 + this.displayOptions.DisplayRectangle.Y);

			// Below the letter-height row the rows stack as slope check box, observation check
			// box, depth group and units group, with CONTROL_GAP_V_MEDIUM gaps.
			this.slopeCheckBox.Location = new Point((displayOptionsWidth - this.ObservationCheckBox.Width)/2 + this.displayOptions.DisplayRectangle.X, this.displayOptions.DisplayRectangle.Y + letterHeightRowHeight + Dalsalor.CONTROL_GAP_V_MEDIUM);
			this.ObservationCheckBox.Location = new Point((displayOptionsWidth - this.ObservationCheckBox.Width)/2 + this.displayOptions.DisplayRectangle.X, slopeCheckBox.Bottom + Dalsalor.CONTROL_GAP_V_MEDIUM);
			this.depthObservation.Location = new Point((displayOptionsWidth - this.depthObservation.Width)/2 + this.displayOptions.DisplayRectangle.X, this.ObservationCheckBox.Bottom);
			
			this.xAxisGroupBox.Location = new Point((displayOptionsWidth - this.xAxisGroupBox.Width)/2 + this.displayOptions.DisplayRectangle.X, this.depthObservation.Bottom + CONTROL_GAP_V_MEDIUM);
			// Height ends at the units group bottom plus half the chrome height as a bottom
			// margin.
			this.displayOptions.Height = this.xAxisGroupBox.Bottom + displayOptionsSize.Height/2;
			this.displayOptions.Width = displayOptionsWidth + displayOptionsSize.Width;


			//AnimationControl
			this.AnimationControl.Text = "Animation Control";			
			this.trackbarFastLabel.AutoSize = true;
			this.trackbarSlowLabel.AutoSize = true;
			this.trackbar.AutoSize = true;
			this.loopCheckBox.AutoSize = true;

			Size AnimationControlSize = this.AnimationControl.Size - this.AnimationControl.DisplayRectangle.Size;
			int trackbarRowHeight = Math.Max(Math.Max(this.trackbar.Height, this.trackbarSlowLabel.Height), this.trackbarFastLabel.Height);

			// The Slower, trackbar and Faster row sits below the play buttons, each control
			// centred vertically in the row.
			this.trackbarSlowLabel.Location = new Point(this.AnimationControl.DisplayRectangle.X, AnimationControlSize.Height/2 + this.animateBwd.Height + (trackbarRowHeight - this.trackbarSlowLabel.Height)/2 + CONTROL_GAP_H);
			this.trackbar.Location = new Point(this.trackbarSlowLabel.Right, AnimationControlSize.Height/2 + this.animateBwd.Height + (trackbarRowHeight - this.trackbar.Height)/2 + CONTROL_GAP_H);
			this.trackbarFastLabel.Location = new Point(this.trackbar.Right, AnimationControlSize.Height/2 + this.animateBwd.Height + (trackbarRowHeight - this.trackbarFastLabel.Height)/2 + CONTROL_GAP_H);

			// The animation group width follows from the right edge of the Faster label.
			this.AnimationControl.Width = this.trackbarFastLabel.Right + AnimationControlSize.Width/2;
			// Backward and forward play sit an eighth of the group width in from each side; stop
			// is centred between them.
			this.animateBwd.Location = new Point(this.AnimationControl.DisplayRectangle.Location.X + this.AnimationControl.Width/8, this.AnimationControl.DisplayRectangle.Y);
			this.stopAnimate.Location = new Point(this.AnimationControl.DisplayRectangle.Location.X + this.AnimationControl.DisplayRectangle.Width/2 - this.stopAnimate.Width/2, this.animateBwd.Top);
			this.animateFwd.Location = new Point(this.AnimationControl.DisplayRectangle.Location.X - this.AnimationControl.Width/8 + this.AnimationControl.DisplayRectangle.Right - this.animateFwd.Width - AnimationControlSize.Width/2, this.animateBwd.Top);
			this.loopCheckBox.Location = new Point(this.AnimationControl.DisplayRectangle.Location.X + this.AnimationControl.DisplayRectangle.Width/2 - this.loopCheckBox.Width/2, trackbarRowHeight + this.stopAnimate.Height + this.AnimationControl.DisplayRectangle.Top);
			this.AnimationControl.Height = this.loopCheckBox.Bottom + AnimationControlSize.Width/2;


			//Date Control
			this.DateControl.Text = "Date Control";
	
			this.step.AutoSize = true;
			this.step2NextDate.AutoSize = true;
			this.stepTextLabel.AutoSize = true;

			// Content height is the larger of the step buttons and the two stacked option rows.
			int dateControlContentHeight = Math.Max(Math.Max(this.stepBwd.Height, this.stepFwd.Height), this.step2NextDate.Height + Math.Max(Math.Max(this.step.Height, this.stepTextLabel.Height), this.stepTextBox.Height));
		
			Size DateControlSize = this.DateControl.Size - this.DateControl.DisplayRectangle.Size;
			this.DateControl.Height = dateControlContentHeight + DateControlSize.Height;

			this.stepBwd.Location = new Point(this.DateControl.DisplayRectangle.X, dateControlContentHeight/2 - this.stepBwd.Height/2 + this.DateControl.DisplayRectangle.Y);
			
			// First row holds the step radio button, the day count box and its unit label side by
			// side.
			int stepRowHeight = Math.Max(Math.Max(this.step.Height, this.stepTextBox.Height), this.stepTextLabel.Height); 
			this.step.Location = new Point(this.stepBwd.Right + 5, this.DateControl.DisplayRectangle.Y + (stepRowHeight - this.step.Height)/2);
			this.stepTextBox.Location = new Point(this.step.Right, this.DateControl.DisplayRectangle.Y + (stepRowHeight - this.stepTextBox.Height)/2);
			this.stepTextLabel.Location = new Point(this.stepTextBox.Right, this.DateControl.DisplayRectangle.Y + (stepRowHeight - this.stepTextLabel.Height)/2);

			this.step2NextDate.Location = new Point(this.stepBwd.Right + 5 , this.DateControl.DisplayRectangle.Y + stepRowHeight);
					
			int stepControlsRight = Math.Max(this.stepTextLabel.Right, this.step2NextDate.Right);
			// The forward button goes right of whichever option row ends further right.
			this.stepFwd.Location = new Point(stepControlsRight, dateControlContentHeight/2 - stepFwd.Height/2 + this.DateControl.DisplayRectangle.Y);
			this.DateControl.Width = this.stepFwd.Right + DateControlSize.Width/2;


			this.DateLabel.AutoSize = true;

			//Right side panel
			this.displayOptions.Location = new Point(this.Width - this.displayOptions.Width - 10,  Dalsalor.FORM_BORDER_WIDTH/2);
			this.observersPanel.Location = new Point(displayOptions.Location.X, displayOptions.Bottom + Dalsalor.CONTROL_GAP_V_MEDIUM);
			this.observersPanel.Width = this.displayOptions.Width;

			// The bottom row is tall enough for the info button, the animation group, or the date
			// label stacked above the date control.
			int bottomRowHeight = Math.Max(Math.Max(this.InfoButton.Height, this.AnimationControl.Height), this.DateLabel.Height + this.DateControl.Height + 5) + Dalsalor.CONTROL_GAP_H;
			
			// The observer legend panel takes whatever height is left between the display group
			// and the bottom row.
			this.observersPanel.Height = this.ClientRectangle.Height - (30 + bottomRowHeight + this.displayOptions.Height);
			this.AnimationControl.Location = new Point(this.Width - this.AnimationControl.Width - 10, this.ClientRectangle.Height - bottomRowHeight + 4 + (bottomRowHeight - this.AnimationControl.Height)/2);
			this.InfoButton.Location = new Point(5, this.ClientRectangle.Height - (this.slopeButton.Height + this.InfoButton.Height + Dalsalor.CONTROL_GAP_H));
			// The date control is centred horizontally at the bottom, with the large date label
			// above it.
			this.DateControl.Location = new Point(this.ClientRectangle.Width/2 - this.DateControl.Width/2, this.ClientRectangle.Height - (this.DateControl.Height + Dalsalor.CONTROL_GAP_V_MEDIUM));
			this.DateLabel.Location = new Point(this.ClientRectangle.Width/2 - this.DateLabel.Width/2, this.ClientRectangle.Height - bottomRowHeight + Dalsalor.CONTROL_GAP_V_MEDIUM + 8);

			this.slopeButton.Location = new Point(this.InfoButton.Location.X + this.InfoButton.Width/2 - this.slopeButton.Width/2, this.ClientRectangle.Height - (slopeButton.Height + Dalsalor.CONTROL_GAP_V_MEDIUM));

			this.StageLine.Location = new Point(0,0);
			this.StageLineLabel.Location = new Point(this.StageLine.Location.X + StageLine.Width, StageLine.Location.Y + (StageLine.Height/2 - this.StageLineLabel.Height/2));
			this.DEM_Line.Location = new Point(this.StageLine.Location.X, StageLine.Location.Y + StageLine.Height + Dalsalor.CONTROL_GAP_V_MEDIUM);
			this.DEM_LineLabel.Location = new Point(this.DEM_Line.Location.X + this.DEM_Line.Width, this.DEM_Line.Location.Y + (this.DEM_Line.Height/2 - this.DEM_LineLabel.Height/2));

			// The DEM and stage legend sits just right of the info button, centred on it
			// vertically.
			this.DEM_StagePanel.Location = new Point(this.InfoButton.Location.X + this.InfoButton.Width + 16, this.InfoButton.Location.Y + (this.InfoButton.Height/2 - this.DEM_StagePanel.Height/2));
				
			//Layout graph related controls
			int maxYLabelWidth=0;
			// The Y label column is as wide as the widest Y value label plus 10.
			for(int j = 0; j < this.yLabels.Length; ++j)
				if(this.yLabels[j].Width>maxYLabelWidth)
					maxYLabelWidth = this.yLabels[j].Width;
			maxYLabelWidth += 10;

			int maxXLabelHeight=0;
			for(int j = 0; j < this.xLabels.Length; ++j)
				if(this.xLabels[j].Height>maxXLabelHeight)
					maxXLabelHeight = this.xLabels[j].Height;
			maxXLabelHeight += 10;
			
			// The graph fills the width left after the right column, the Y value labels and the
			// rotated axis title.
			this.graph.Width = this.ClientRectangle.Width - (displayOptions.Width + maxYLabelWidth + 5 + YLabel.Width);
			this.graph.Height = this.observersPanel.Bottom - Dalsalor.CONTROL_GAP_V_MEDIUM;
			this.YLabel.Location = new Point(5, this.graph.Height/2 - YLabel.Height/2);
			this.graph.Location = new Point(maxYLabelWidth+this.YLabel.Width, Dalsalor.CONTROL_GAP_H -3);

			for(int j=0; j < xLabels.Length; ++j)
			{
				// Labels and ticks sit at equal fractions of the graph width. Each label shifts 17
				// px left, half of LABEL_WIDTH. With left 60 and width 600 the ticks are at 60,
				// 260, 460, and the last is pinned.
				xLabels[j].Left = this.graph.Left + this.graph.Width * j / (this.PointsOnXAxis - 1) - 17;
				xLabels[j].Top = this.graph.Bottom + Dalsalor.CONTROL_GAP_H + Dalsalor.CONTROL_GAP_V_SMALL;
				// The last tick is pulled in by TICK_WIDTH so it stays on the graph's right edge.
				if(j==xLines.Length-1)
					xLines[j].Left = this.graph.Right - TICK_WIDTH;
				else
					xLines[j].Left = this.graph.Left + this.graph.Width * j / (this.PointsOnXAxis - 1);
				xLines[j].Top = this.graph.Bottom;
			}
			
			for(int j=0; j<yLabels.Length; ++j)
			{
				yLabels[j].AutoSize = true;
				yLabels[j].Left = this.YLabel.Width + 5;
				// Index 0 is at the graph bottom and higher indices go upward, matching the
				// ascending values set in LoadData.
				yLabels[j].Top = this.graph.Bottom - this.graph.Height * j / (this.PointsOnYAxis - 1) - yLabels[j].Height/2;

				yLines[j].Width = TICK_LENGTH;
				yLines[j].Height = TICK_WIDTH;
				yLines[j].Left = this.graph.Left - TICK_LENGTH;
				// The bottom tick is raised by its own thickness so it is not drawn below the
				// graph.
				if(j==0)
					yLines[j].Top = this.graph.Bottom - TICK_WIDTH;
				else
					yLines[j].Top = this.graph.Bottom - this.graph.Height * j / (this.PointsOnYAxis - 1);
			}
			
		}

		#region Read In/ Initialize Data Functions

		/// <summary>
		/// Loads everything the graph needs in dependency order: legs, then GeoData, the Y range,
		/// stations and observations, then the axis labels. A transect failure exits before GeoData
		/// is made; other read failures show a message and ask the application to exit.
		/// </summary>
		private void LoadData()
		{
			try
			{
				// The legs come first; every later step samples along them.
				readTransectPoints(TransectFilePath, Transect_XCol, Transect_YCol);
			}
			catch(Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Unable to load points from points file\n"+e.Message,"Error loading points");
				Application.Exit();
				return;
			}

			// The NetCDF-backed data covers only StartDate through EndDate.
			GData = new GeoData(this.netCdfPath, this.StartDate, this.EndDate);

			// Needs both the legs and GeoData, and must run before the Y labels below and any
			// drawing.
			FindMinMax();

			try
			{
				//this reads in the stations from a file and puts them onto the proper transect leg
				readStations();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("failed to read station file\n"+ex.Message);
				Application.Exit();
			}
			
			// Each observation file is optional; an empty or null path skips it.
			if(stageObsFilePath!=null && stageObsFilePath!="")
				try
				{
					readObservations(true, this.stageObsFilePath, StageXCol, StageYCol, StageDateCol, StageObsNameCol, StageValCol);
				}
				catch(Exception ex)
				{
					System.Windows.Forms.MessageBox.Show("failed to read stage observations file\n"+ex.Message);
					Application.Exit();
				}
			if(DepthObsFilePath!=null && DepthObsFilePath!="")
				try
				{
					readObservations(false,this.DepthObsFilePath, DepthXCol, DepthYCol, DepthDateCol, DepthObsNameCol, DepthValCol);
				}
				catch(Exception ex)
				{
					System.Windows.Forms.MessageBox.Show("failed to read depth observations file\n"+ex.Message);
					Application.Exit();
				}
			// With neither observation file there is nothing to show, so both observation controls
			// are disabled.
			if((stageObsFilePath==null || stageObsFilePath=="") && (DepthObsFilePath==null || DepthObsFilePath==""))
			{
				this.ObservationCheckBox.Enabled = false;
				this.depthObservation.Enabled = false;
			}
			// A NaN slope distance means no slope sampling, so slope display and export are
			// disabled.
			if(float.IsNaN(slopeDistance))
			{
				slopeCheckBox.Enabled = false;
				slopeButton.Enabled = false;
			}

			// Y labels are evenly spaced from minY to maxY and rounded. With minY -20 and maxY 130
			// they read -20, 5, 30, 55, 80, 105, 130.
			for(int i=0; i<PointsOnYAxis; ++i)
			{
				double yL = (maxY-minY)*i/(PointsOnYAxis-1) + minY;
				yL = Math.Round(yL);
				yLabels[i].Text = yL.ToString()+"";
			}

			DrawXLabels();
		}

		//Read all the transect points to draw the legs
		private void readTransectPoints(string path, int xCol, int yCol)
		{
			// Reads the transect vertices and turns each consecutive pair into a Leg, adding each
			// leg length to maxX.
			List<DPoint> list_of_points = new List<DPoint>();
			
			StreamReader reader = File.OpenText(path);
			// The first line is a header and is never parsed.
			reader.ReadLine(); //first line are the headers
			double x, y;
			string [] tokens;
			
			// Commas and tabs both split; with RemoveEmptyEntries, consecutive separators
			// collapse, so column indices count non-empty fields only.
			char [] separator = new char [] {',', '\t'};
			while(!reader.EndOfStream)
			{
				try
				{
					// Any line that is short or has a non-numeric coordinate is skipped without
					// notice.
					tokens = reader.ReadLine().Split(separator, StringSplitOptions.RemoveEmptyEntries);
					x = double.Parse(tokens[xCol]);
					y = double.Parse(tokens[yCol]);
					list_of_points.Add(new DPoint(x,y));
				}
				catch
				{}
			}
			
			reader.Close();
			// At least two points are needed to form one leg; the caller turns this exception into
			// an exit.
			if(list_of_points.Count<2)
				throw new Exception("Fewer than two points obtained from input file");

			// Points A, B, C give legs A-B and B-C; if they are 300 m and 200 m long, maxX becomes
			// 500.
			for(int i=0; i < list_of_points.Count-1; ++i)
			{
				List_Of_TransectLegs.Add(new Leg(list_of_points[i], list_of_points[i+1], this.No_of_SampledPts,this.threshold));
				maxX += List_Of_TransectLegs[i].Length();
			}
		}

		//Read all the Observations
		public void readObservations(bool isStage, string path, int xCol, int yCol, int dateCol, int obsCol, int ObsVal_col)
		{
			// Reads one observation file and files each row under its observer, tagged as stage or
			// depth by isStage.
			StreamReader reader = File.OpenText(path);
			observationType type;
			if(!isStage)
				type = observationType.depth;
			else
				type = observationType.stage;
			reader.ReadLine(); //first line are the headers
			try
			{
				string [] splitLine;
				// Tab only, without removing empty entries, so an empty field still holds its
				// column position.
				char [] separator = new char [] {'\t'};
				while(!reader.EndOfStream)
				{
					splitLine = reader.ReadLine().Split(separator);
					// The time of day is dropped; observations are grouped by calendar date.
					DateTime date = DateTime.Parse(splitLine[dateCol]);
					Date a_Date = new Date(date.Year, date.Month, date.Day);
					observername = splitLine[obsCol];
					DPoint point = new DPoint(double.Parse(splitLine[xCol]), double.Parse(splitLine[yCol]));
					double value = double.Parse(splitLine[ObsVal_col]);
					// Makes sure the observer exists, then looks it up again to attach the
					// observation.
					AddObserver(observername);
					Observer thisObserver = observersList.Find(delegate(Observer o)
					{
						if(o.Name == observername)
							return true;
						return false;
					});
					if(thisObserver != null)
						thisObserver.AddObservation(a_Date, point, value, type);
				}
			}
			catch
			{
				// A bad row stops reading the rest of the file, but rows read before it keep their
				// observations.
				System.Windows.Forms.MessageBox.Show("cannot open "+path);
				reader.Close();
				return;
			}
			reader.Close();
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name; only a new name creates an Observer and
		/// uses up an icon.
		/// </summary>
		public void AddObserver(String observer)
		{
			if(observersList.Find(delegate(Observer o)
				{
					if(o.Name == observer)
						return true;
					return false;
				}) == null)
				observersList.Add(new Observer(this.GenerateUniqueIcon(), observer));
		}

		/// <summary>
		/// Draws a small icon whose shape comes from ObserverID % 4 and whose fill and border come
		/// from getColor and getBorderColor. When fill and border match, one ID is skipped: ID 1 is
		/// red on red, so the first observer gets ID 2, a yellow triangle with a dark blue border.
		/// </summary>
		private Bitmap GenerateUniqueIcon()
		{
			Bitmap observerBmp = new Bitmap(ICON_SIZE, ICON_SIZE);
			// Draw on the image.
			Graphics g = Graphics.FromImage(observerBmp);
			//skips any equivalent border and fill colors
			if(this.getColor(ObserverID) == this.getBorderColor(ObserverID))
				ObserverID++;	
			// Remainder 0 draws a circle, 1 a square, 2 a triangle pointing down and 3 a triangle
			// pointing up, all inset by one pixel.
			if(ObserverID%4==0)
			{
				g.FillEllipse(new SolidBrush(getColor(ObserverID)),new Rectangle(1, 1, ICON_SIZE - 2, ICON_SIZE - 2));
				g.DrawEllipse(new Pen(this.getBorderColor(ObserverID),1f), new Rectangle(1, 1, ICON_SIZE-2, ICON_SIZE-2));
			}
			else if(ObserverID%4==1)
			{
				g.FillRectangle(new SolidBrush(getColor(ObserverID)),new Rectangle(1, 1, ICON_SIZE - 2, ICON_SIZE - 2));
				g.DrawRectangle(new Pen(getBorderColor(ObserverID),1f), new Rectangle(1, 1, ICON_SIZE-2, ICON_SIZE-2));
			}
			else if(ObserverID%4==2)
			{
				g.FillPolygon(new SolidBrush(this.getColor(this.ObserverID)), 
					new Point[] {new Point(1, 1), new Point(ICON_SIZE-1, 1), new Point((ICON_SIZE-1)/2,ICON_SIZE-1), new Point(1,1)});
				g.DrawPolygon(new Pen(this.getBorderColor(this.ObserverID),1f),
					new Point[] {new Point(1, 1), new Point(ICON_SIZE-1, 1), new Point((ICON_SIZE-1)/2,ICON_SIZE-1), new Point(1,1)});
			}
			else
			{
				g.FillPolygon(new SolidBrush(this.getColor(this.ObserverID)), 
					new Point[] {new Point(1, ICON_SIZE-1), new Point(ICON_SIZE-1, ICON_SIZE-1), new Point((ICON_SIZE-1)/2,1), new Point(1,ICON_SIZE-1)});
				g.DrawPolygon(new Pen(this.getBorderColor(this.ObserverID),1f),
					new Point[] {new Point(1, ICON_SIZE-1), new Point(ICON_SIZE-1, ICON_SIZE-1), new Point((ICON_SIZE-1)/2,1), new Point(1,ICON_SIZE-1)});
			}

			// Advances the counter so the next observer gets a different shape or colour pair.
			this.ObserverID++;
			return observerBmp;
		}

		/// <summary>
		/// Chooses a shape by i % 3: 0 a filled square, 1 a filled circle, 2 a triangle outline.
		/// The default branch is never reached for non-negative i.
		/// </summary>
		public void getShapes(int i, Graphics g)
		{
			switch (i % 3)
			{
				case 0:
					Draw_rectangle(i, g);
					break;
				case 1:
					Draw_ellipse(i, g);
					break;
				case 2:
					this.triangle(i, g);
					break;
				default:
					this.triangle(i, g);
					break;
			}
		}
		/// <summary>
		/// Fills an ICON_SIZE square in getColor(i), writes the current observername field to its
		/// right at x = 9, and outlines it in black.
		/// </summary>
		public void Draw_rectangle(int i, Graphics g)
		{
			solidBrush = new SolidBrush(getColor(i));
			g.FillRectangle(solidBrush, 0, 0, ICON_SIZE, ICON_SIZE);
			g.DrawString(observername, LABEL_FONT, new SolidBrush(Color.Black), 9.0f, 0.0f);			
			g.DrawRectangle(new Pen(Color.Black,2.0f), 0, 0, ICON_SIZE, ICON_SIZE);
		}

		public void Draw_ellipse(int i, Graphics g)
		{
			solidBrush = new SolidBrush(getColor(i));
			g.FillEllipse(solidBrush, 0, 0, ICON_SIZE, ICON_SIZE);
			g.DrawString(observername, LABEL_FONT, new SolidBrush(Color.Black), 9.0f, 0.0f);
			g.DrawEllipse(new Pen(Color.Black,3.0f), 0, 0, ICON_SIZE, ICON_SIZE);
		}

		/// <summary>
		/// Draws a fixed 10 px triangle outline with no fill, using the same name text as the other
		/// shapes.
		/// </summary>
		public void triangle(int i, Graphics g)
		{
			System.Drawing.Point[] points = new System.Drawing.Point[4];
			points[0] = new System.Drawing.Point(5, 0);
			points[1] = new System.Drawing.Point(0, 10);
			points[2] = new System.Drawing.Point(10, 10);
			points[3] = new System.Drawing.Point(5, 0);
			g.DrawLines(new Pen(Color.Black, 1), points);
			g.DrawString(observername, LABEL_FONT, new SolidBrush(Color.Black), 9.0f, 0.0f);
		}

		/// <summary>
		/// Ten fill colours cycling by i % 10, so IDs 2 and 12 share a fill.
		/// </summary>
		public Color getColor(int i)
		{
			switch (i % 10)
			{
				case 0:
					return Color.Blue;
				case 1:
					return Color.Red;
				case 2:
					return Color.Yellow;
				case 3:
					return Color.Green;
				case 4:
					return Color.Orange;
				case 5:
					return Color.Purple;
				case 6:
					return Color.Tomato;
				case 7:
					return Color.Violet;
				case 8:
					return Color.SkyBlue;
				default:
					return Color.Coral;
			}
		}

		/// <summary>
		/// Eleven border colours cycling by i % 11. It matches getColor at i = 1 (red), 3, 5, 7 and
		/// at multiples of 110, which GenerateUniqueIcon checks for.
		/// </summary>
		public Color getBorderColor(int i)
		{
			switch (i % 11)
			{
				case 0:
					return Color.Blue;
				case 1:
					return Color.Red;
				case 2:
					return Color.DarkBlue;
				case 3:
					return Color.Green;
				case 4:
					return Color.DarkGoldenrod;
				case 5:
					return Color.Purple;
				case 6:
					return Color.DarkSeaGreen;
				case 7:
					return Color.Violet;
				case 8:
					return Color.DarkKhaki;
				case 9:
					return Color.Black;
				default:
					return Color.Chocolate;
			}
		}
		 
		// Finds the Y range over all stage maps and the ground elevations, rounded to tens.
		private void FindMinMax()
		{
			//For ground or surface elevation from NCDF Files
			for(Date d = StartDate; !d.isAfter(EndDate) ; d = d.next())
			{
				// Days without a stage map are skipped; every other day's stage at every sampled
				// leg point widens the range.
				GeoMap currentMap = GData.GetStage(d);
				if(currentMap == null) continue;
				for(int i = 0; i < List_Of_TransectLegs.Count; ++i)
				{
					for(int j = 0; j < List_Of_TransectLegs[i].Count; ++j)
					{
						if(currentMap.GetValue(List_Of_TransectLegs[i][j]) > maxY)
							maxY = currentMap.GetValue(List_Of_TransectLegs[i][j]);
						if(currentMap.GetValue((List_Of_TransectLegs[i][j])) < minY)
							minY = currentMap.GetValue(List_Of_TransectLegs[i][j]);
					}
				}
			}
			
			//For surface elevation data from Transect File
			for(int i=0; i<List_Of_TransectLegs.Count; ++i)
			{
				for(int j=0; j<List_Of_TransectLegs[i].Count; ++j)
				{
					// Ground elevations are included too, so both profiles fit on the same axis.
					if(GData.DEM_MAP.GetValue(List_Of_TransectLegs[i][j]) > maxY)
						maxY = GData.DEM_MAP.GetValue(List_Of_TransectLegs[i][j]);
					if(GData.DEM_MAP.GetValue(List_Of_TransectLegs[i][j]) < minY)
						minY = GData.DEM_MAP.GetValue(List_Of_TransectLegs[i][j]);
				}
			}

			// Rounds maxY up to the next ten: 123.4 becomes (int)123.4 / 10 = 12, then 10 * 12 +
			// 10 = 130. An exact multiple of ten stays as it is.
			if(maxY%10 !=0)
			{
				maxY = (int) maxY/10;
				maxY = 10 * maxY + 10;
			}
			// Rounds minY down to a ten: -17.5 gives Floor(-1.75) = -2, so -20.
			if(minY%10 != 0)
			{
				minY = Math.Floor(minY/10);
				minY = 10 * minY;
			}
		}

		/// <summary>
		/// Draws a vertical line and a rotated name at each station along the transect, stacking
		/// names down when they would overlap earlier ones.
		/// </summary>
		private void drawStations( Graphics g )
		{
			float maxDist=0;
			List<RectangleF> taken = new List<RectangleF>();
			for(int i=0; i<List_Of_TransectLegs.Count; ++i)
			{
				for(int j=0; j<List_Of_TransectLegs[i].StationCount; ++j)
				{
					DPoint station = List_Of_TransectLegs[i].GetStationLocation(j);
					// Distance(station).Width is the distance along this leg; adding maxDist, the
					// summed length of earlier legs, gives the position on the whole X axis.
					float distToStation = List_Of_TransectLegs[i].Distance(station).Width + maxDist;
					PointF stationPoint = MapGeoToScreen(new DPoint(distToStation,0));
					double distanceFromLeg = List_Of_TransectLegs[i].Distance(station).Height;
					// The label also shows Distance(station).Height, the distance from the leg,
					// cut to whole metres.
					String stationName = List_Of_TransectLegs[i].GetStationName(j)+" ("+((int)distanceFromLeg).ToString()+" m)";

					//draw vertical line at station location
					g.DrawLine(this.stationline, stationPoint.X, 0, stationPoint.X, this.graph.Height - 2);

					//now figure out where to write the station name
					float stringY = 0;
					// Each placed label reserves a rectangle its text height wide and its text
					// length tall, since the text runs downward.
					SizeF strSize = g.MeasureString(stationName, LABEL_FONT);					
					// Collision scan: when the new label's X is within a taken rectangle's
					// horizontal span and its Y is not below that rectangle's bottom, it moves
					// just below it.
					for(int k = 0; k < taken.Count; ++k)
					{
						if(stationPoint.X <= taken[k].X + taken[k].Width)
							if(stringY <= taken[k].Y + taken[k].Height)
							{
								stringY = taken[k].Y + taken[k].Height + 1;
								// Setting k to -1 restarts the scan at 0 after the loop increment,
								// so every rectangle is checked against the new Y.
								k = -1;
							}
					}
					GraphicsState state = g.Save();
					// The text is rotated 90 degrees to run downward; shifting right by the text
					// height keeps the glyphs right of the station line.
					g.TranslateTransform(stationPoint.X + strSize.Height, stringY);
					g.RotateTransform(90f);
					g.DrawString(stationName, LABEL_FONT, Brushes.Black, 0, 0);
					g.Restore(state);
					//add this to the list of rectangles we've taken up
					taken.Add(new RectangleF(stationPoint.X, stringY, strSize.Height, strSize.Width));
				}
				// Accumulates leg lengths so the next leg's stations are offset past all earlier
				// legs.
				maxDist += (float)List_Of_TransectLegs[i].Length();
			}
		}

		#endregion

		#region Draw the Graph

		/// <summary>
		/// Renders all layers into a new bitmap and swaps it into the PictureBox, so the visible
		/// image never shows a half-drawn state.
		/// </summary>
		private void drawGraph()
		{
			// Two pixels smaller than the PictureBox to fit inside its single-pixel border.
			Bitmap tmpImage = new Bitmap(this.graph.Width-2, this.graph.Height-2);
		
			Graphics g = Graphics.FromImage(tmpImage);

			// Later layers paint over earlier ones: background, slopes, stations, ground line,
			// stage line, then observations.
			clearGraph(g);

			this.drawSlope(g);
			
			this.drawStations(g);

			draw_DEM_Graph(g);

			draw_Stage_Graph(g);

			drawObservations(g);

			g.Dispose();
			// The old image is disposed only after the new one is assigned, so the control never
			// holds a disposed image.
			Image shownImage = graph.Image;
			graph.Image = tmpImage;
			if(shownImage != null)
				shownImage.Dispose();
		}

		/// <summary>
		/// Writes X labels at equal fractions of maxX in the chosen unit. For maxX 1500 they read
		/// 0, 500, 1000, 1500 m, or 0, 0.5, 1, 1.5 km, or 0, 0.3, 0.6, 0.9 mi.
		/// </summary>
		private void DrawXLabels()
		{
			double milesConversion = 0.000621371192;
			double kilometerConversion = 0.001;
			if(m_RadioButton.Checked)
			{
				for(int i=0; i<this.PointsOnXAxis; ++i)
				{
					double xL = (maxX * i / (this.PointsOnXAxis-1));					
					xL = Math.Round(xL);
					this.xLabels[i].Font = Dalsalor.DEFAULT_BOLD_FONT;
					this.xLabels[i].Text = xL.ToString() + " m";
				}
			}
			else if(this.kmRadioButton.Checked == true)
			{
				for(int i=0; i<this.PointsOnXAxis; ++i)
				{
					double xL = (maxX * i / (this.PointsOnXAxis-1))*kilometerConversion;
					xL = Math.Round(xL, 1);
					this.xLabels[i].Text = xL.ToString()+" km";
				}
			}
			else
			{
				for(int i=0; i<this.PointsOnXAxis; ++i)
				{
					double xL = (maxX * i / (this.PointsOnXAxis-1))*milesConversion;
					xL = Math.Round(xL, 1);
					this.xLabels[i].Text = xL.ToString()+" mi";
				}
			}
		}
		/// <summary>
		/// Paints the whole bitmap white so each redraw starts from empty.
		/// </summary>
		private void clearGraph(Graphics g)
		{
			g.FillRectangle(Brushes.White, new Rectangle(0,0, this.graph.Width-2, this.graph.Height-2));
		}

		/// <summary>
		/// Turns the geographic slope points into graph points for one date: X is i * slopeDistance
		/// and Y is that day's stage there. Returns null when the date has no stage map.
		/// </summary>
		private List<DPoint> ConvertSlopePoints (Date slopeDate)
		{
			List<DPoint> slopePoints = new List<DPoint>();			
			GeoMap stageMap = GData.GetStage(slopeDate);
			if(stageMap==null)
				return null;
			for(int i=0; i<slopePointsList.Count; ++i)
			{
				double stage = stageMap.GetValue(slopePointsList[i]);
				// The final point is the transect end, so its X is the full transect length
				// instead of a multiple of slopeDistance.
				if( i < slopePointsList.Count-1)
					slopePoints.Add(new DPoint(i*slopeDistance, stage));
				else
				{
					double maxdist = 0;
					for(int j = 0; j < List_Of_TransectLegs.Count; ++j)
					{
						maxdist = maxdist + List_Of_TransectLegs[j].Length();
					}
					slopePoints.Add(new DPoint(maxdist, stage));
				}
			}
			return slopePoints;
		}
		/// <summary>
		/// Straight-line distance in map units.
		/// </summary>
		private double Distance(DPoint p1, DPoint p2)
		{
			return Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y,2));
		}

		/// <summary>
		/// Returns points from p1 toward p2 spaced dist apart, excluding p2. p1 (0,0), p2 (0,250),
		/// dist 100 gives scale 2.5 and points at 0, 100 and 200.
		/// </summary>
		private List<DPoint> SlopeIteration(DPoint p1, DPoint p2, double dist)
		{
			List<DPoint> points = new List<DPoint>();
			double scale = Distance(p1,p2)/dist;
			for(int i = 0; i <= scale ; ++i)
			{
				float x = (float)(((p2.X - p1.X)/scale)*i + p1.X);
				float y = (float)(((p2.Y - p1.Y)/scale)*i + p1.Y);
				points.Add(new DPoint(x,y));
			}
			// When the spacing lands exactly on p2, that point is dropped, so joined legs do not
			// repeat a vertex.
			points.RemoveAll(delegate(DPoint p)
			{
				if(p.X==p2.X && p.Y==p2.Y)
					return true;
				return false;
			});
			return points;
		}
		/// <summary>
		/// Draws a green segment between each pair of consecutive slope points for the current
		/// date, labelled with its slope rounded to five decimals.
		/// </summary>
		private void drawSlope(Graphics g)
		{
			if(slopeCheckBox.Checked == true)
			{
				List<DPoint> transectLegSlopePoints = this.ConvertSlopePoints(this.currentDate);
				if(transectLegSlopePoints!=null)
				{
					if(transectLegSlopePoints.Count==0)
						return;
					for(int i=0; i<transectLegSlopePoints.Count-1; ++i)
					{
						PointF p1 = MapGeoToScreen(transectLegSlopePoints[i]);
						PointF p2 = MapGeoToScreen(transectLegSlopePoints[i+1]);
						// A NaN end means no stage value there, so that segment and its label are
						// left out.
						if(!float.IsNaN(p1.X) && !float.IsNaN(p2.X) && !float.IsNaN(p1.Y) && !float.IsNaN(p2.Y))
						{
							//Calculate the slope for each leg
							double slope = ((transectLegSlopePoints[i+1].Y - transectLegSlopePoints[i].Y))/
											(transectLegSlopePoints[i+1].X - transectLegSlopePoints[i].X);
							slope = Math.Round(slope, 5);
							string slopetext = slope.ToString();
							System.Drawing.SizeF slopetextsize = g.MeasureString(slopetext, Dalsalor.slopefont);
							g.DrawLine(new Pen(this.slopeColor), p1, p2);

							// The label is centred over the segment and placed above its higher
							// end, but never above the top of the bitmap.
							g.DrawString(slopetext, Dalsalor.slopefont, new SolidBrush(this.slopeColor), new PointF(p1.X + (Math.Abs(p1.X-p2.X)/2) - slopetextsize.Width/2, Math.Max(0, Math.Min(p1.Y,p2.Y)-(slopetextsize.Height + 5))));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Places sample points slopeDistance apart along the whole transect, carrying the leftover
		/// distance from one leg into the next, and ends with the final vertex. With NaN the loop
		/// adds nothing and only the end point is returned.
		/// </summary>
		private List<DPoint> GetSlopePoints()
		{
			//Want to make a list of all the points we need to slope
			//This should be a set of poitns along the transects, set off by slopeDistance
			List<DPoint> transect1 = new List<DPoint>();
			List<DPoint> transect2 = new  List<DPoint>();
			List<DPoint> retval = new List<DPoint>();
			// Starting with currDist equal to slopeDistance makes extra 0 for the first leg, so
			// sampling starts at its first point.
			double currDist = this.slopeDistance;
			
			for(int i=0; i < List_Of_TransectLegs.Count; ++i)
			{
				// extra is how far into this leg the next sample falls. With spacing 100 and a 250
				// m first leg, samples fall at 0, 100 and 200, leaving 50, so the next leg starts
				// at 50.
				double extra = this.slopeDistance - currDist;
				if(extra == 0) //the transects started perfectly
				{
					transect1 = this.SlopeIteration(List_Of_TransectLegs[i].LegPoint1,List_Of_TransectLegs[i].LegPoint2, this.slopeDistance);
					retval.AddRange(transect1.ToArray());
					currDist = this.Distance(transect1[transect1.Count-1],List_Of_TransectLegs[i].LegPoint2);
				}
				else //they didn't start at the beginning, this is more tricky.
				{
					transect2 = this.SlopeIteration(List_Of_TransectLegs[i].LegPoint1, List_Of_TransectLegs[i].LegPoint2,extra);
					if(transect2.Count>1)
					{
						// transect2[1] is the point extra metres into the leg, where regular
						// spacing resumes.
						transect1 = this.SlopeIteration(transect2[1],List_Of_TransectLegs[i].LegPoint2, this.slopeDistance);
						retval.AddRange(transect1.ToArray());
						currDist = this.Distance(transect1[transect1.Count-1],List_Of_TransectLegs[i].LegPoint2);
					}
					else
						currDist += List_Of_TransectLegs[i].Length();
				}
			}
			// Always ends at the last transect vertex, matching ConvertSlopePoints, which gives
			// the last point the full length as X.
			retval.Add(List_Of_TransectLegs[List_Of_TransectLegs.Count-1].LegPoint2);
			return retval;
		}

		/// <summary>
		/// Asks for a file and writes, for every date with a stage map, one tab-separated row per
		/// consecutive pair of slope points with the date, both geographic points and the slope.
		/// </summary>
		private void saveSlopes()
		{
			List<Date> slopeDates = new List<Date>();
			for(Date d = StartDate; !d.isAfter(EndDate); d = d.next())
			{
				// Only dates with a stage map get rows, so ConvertSlopePoints returns a list for
				// each of them.
				if(GData.GetStage(d) != null)
					slopeDates.Add(new Date(d.Year, d.Month, d.Day));
			}

			//Display a filesave window
			SaveFileDialog saveSlope = new SaveFileDialog();
			saveSlope.CheckPathExists = true;
			saveSlope.CheckFileExists = false;
			saveSlope.DefaultExt = ".txt";
			saveSlope.FileName = "slopes.txt";
			saveSlope.Title = "Save Slopes...";
			saveSlope.AddExtension = true;
			saveSlope.InitialDirectory = Application.StartupPath;
			saveSlope.OverwritePrompt = true;
			saveSlope.SupportMultiDottedExtensions = true;
			saveSlope.Filter = "Text files (*.txt)|*.txt";
			DialogResult userOption = saveSlope.ShowDialog();
	
			// Cancel leaves everything unchanged.
			if(userOption == DialogResult.Cancel)
				return;
                          
			//For every successive pair of points, print out the slope, along with any relevant info
			//i.e. the calculated points and dates of when the slope was calculated.
			TextWriter tw = null;
			try
			{
				//Overwrite if necessary
				if(System.IO.File.Exists(saveSlope.FileName))
					System.IO.File.Delete(saveSlope.FileName);
				// Any existing file was already confirmed by the overwrite prompt and deleted
				// above.
				tw = new StreamWriter(saveSlope.FileName);
				tw.WriteLine("The slope interval used to create this file was " + this.slopeDistance.ToString() + " m");
				tw.WriteLine();
				tw.WriteLine("Date\tX_StartUTM\tY_StartUTM\tX_EndUTM\tY_EndUTM\tSlope (cm/m)");
				for(int i=0; i < slopeDates.Count; ++i)
				{
					string slopeDate = slopeDates[i].Month.ToString()+ '/' + slopeDates[i].Day.ToString() + '/' + slopeDates[i].Year.ToString();
					List<DPoint> transectLegSlopePoints = this.ConvertSlopePoints(slopeDates[i]);
					// Slope is stage rise over run between consecutive points: stages 120 and 100
					// over 100 m give -0.2.
					for(int j=1; j < slopePointsList.Count; ++j)
						tw.WriteLine(slopeDate + '\t' + slopePointsList[j-1].X + '\t' + slopePointsList[j-1].Y + '\t' + slopePointsList[j].X + '\t' + slopePointsList[j].Y + '\t' + ((transectLegSlopePoints[j].Y-transectLegSlopePoints[j-1].Y)/(transectLegSlopePoints[j].X-transectLegSlopePoints[j-1].X)));
				}
				tw.Close();
				MessageBox.Show("The slopes file \""+saveSlope.FileName+"\" was successfully written.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch
			{
				if(tw != null)
					tw.Close();
				// Any write error closes the writer and reports that the file may be incomplete.
				MessageBox.Show("There was an error while saving the slopes file. The slopes may not have been saved.","Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Rebuilds the observer legend and draws the current date's observations that fall on a
		/// leg, stacking each leg's observations after the summed length of earlier legs.
		/// </summary>
		private void drawObservations(Graphics g)
		{
			// Legend entries are only ever PictureBoxes built below, so each is disposed with its
			// image before the panel is cleared.
			for(int c = observersPanel.Controls.Count - 1; c >= 0; --c)
			{
				PictureBox legendEntry = (PictureBox)observersPanel.Controls[c];
				legendEntry.Image.Dispose();
				legendEntry.Dispose();
			}
			observersPanel.Controls.Clear();
			// Sized for all observers, since at most that many appear in the legend.
			PictureBox[] pb = new PictureBox[observersList.Count];
			float legStart=0;
			List<Observer> currentObservers = new List<Observer>();
			if(ObservationCheckBox.Checked)
			{
				for(int k=0; k < List_Of_TransectLegs.Count; ++k)
				{	
					for(int j=0; j<observersList.Count; ++j)
					{
						// Only observations dated currentDate are drawn.
						List<Observation> nextObservations = observersList[j].GetObservations(currentDate);
						for(int o=0; o<nextObservations.Count; ++o)
						{
							SizeF dist = List_Of_TransectLegs[k].Distance(nextObservations[o].Location);
							// A NaN along-leg distance means this leg does not place the
							// observation, so it is skipped here and can still match another leg.
							if(!float.IsNaN(dist.Width))
							{
								// The observer gets a legend entry once, however many of its
								// observations are drawn.
								if(!currentObservers.Contains(observersList[j]))
									currentObservers.Add(observersList[j]);
								{									
									if(nextObservations[o].Type == observationType.depth)
									{
										// Above-ground mode draws a depth as a line rising from
										// the ground surface, with the icon at its top.
										if(aboveGround.Checked)
										{
											SizeF distToPoint = List_Of_TransectLegs[k].Distance(nextObservations[o].Location);
											int m=0;
											// Finds the first sampled point at or beyond the
											// observation's along-leg distance; the ground height
											// comes from that point and the one before it.
											for(; m < List_Of_TransectLegs[k].Count; ++m)
												if(!(List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m]).Width < distToPoint.Width))
													break;
											// Before or at the first sample there is no earlier
											// point, so that sample's ground height is used as is.
											if(m==0) //If it is the first point on the transect
											{
												PointF screendepthtopoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, (float)(GData.DEM_MAP.GetValue(List_Of_TransectLegs[k][m])) + nextObservations[o].Measurement));
												PointF endpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, (float)(GData.DEM_MAP.GetValue(List_Of_TransectLegs[k][m]))));
												g.DrawLine(observationline, screendepthtopoint, endpoint);
												g.DrawImageUnscaled(observersList[j].Icon,new Point((int)(screendepthtopoint.X-(observersList[j].Icon.Width/2)), (int)(screendepthtopoint.Y-(observersList[j].Icon.Height/2))));
											}
											else
											{
												float A = (float)GData.DEM_MAP.GetValue(List_Of_TransectLegs[k][m-1]);
												float B = (float)GData.DEM_MAP.GetValue(List_Of_TransectLegs[k][m]);
												float distance_to_mpoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m-1]).Width;
												float distance_to_Bpoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m]).Width;
												// Linear interpolation between neighbouring samples:
												// heights 100 at 40 m and 120 at 60 m give 110 at 50
												// m; a depth of 15 then draws from 125 down to 110.
												float point = (((B-A)/(distance_to_Bpoint-distance_to_mpoint))*(distToPoint.Width-distance_to_mpoint))+A;
												PointF screenpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, point + nextObservations[o].Measurement));
												PointF endpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, point));
												g.DrawLine(observationline, screenpoint, endpoint);
												g.DrawImageUnscaled(observersList[j].Icon,new Point((int)(screenpoint.X-(observersList[j].Icon.Width/2)), (int)(screenpoint.Y-(observersList[j].Icon.Height/2))));
											}
										}
										else if(GData.GetStage(currentDate) != null)
										{
											// Below-stage mode draws the depth downward from the
											// day's water surface; it runs only when the day has a
											// stage map.
											SizeF distToPoint = List_Of_TransectLegs[k].Distance(nextObservations[o].Location);
											int m=0;
											for(; m < List_Of_TransectLegs[k].Count; ++m)
												if(!(List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m]).Width < distToPoint.Width))
													break;
											if(m==0) //If it is the first point on the transect
											{
												GeoMap currentGeoMap = GData.GetStage(currentDate);
									
												PointF surfacedepthtopoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, (float)(currentGeoMap.GetValue(List_Of_TransectLegs[k][m])) - nextObservations[o].Measurement));
												PointF endpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, (float)(currentGeoMap.GetValue(List_Of_TransectLegs[k][m]))));
												g.DrawLine(observationline, surfacedepthtopoint, endpoint);
												g.DrawImage(observersList[j].Icon, new PointF(surfacedepthtopoint.X-(observersList[j].Icon.Width/2), surfacedepthtopoint.Y-(observersList[j].Icon.Height/2)));
											}
											else
											{
												GeoMap currentGeoMap = GData.GetStage(currentDate);

												float A = (float)currentGeoMap.GetValue(List_Of_TransectLegs[k][m-1]);
												float B = (float)currentGeoMap.GetValue(List_Of_TransectLegs[k][m]);
												float distance_to_mpoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m-1]).Width;
												float distance_to_Bpoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][m]).Width;
												// Same interpolation on the stage surface, with the
												// depth subtracted to go down from it.
												float point = (((B-A)/(distance_to_Bpoint-distance_to_mpoint))*(distToPoint.Width-distance_to_mpoint))+A;
												PointF screenpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, point - nextObservations[o].Measurement));
												PointF endpoint = MapGeoToScreen(new DPoint(legStart + distToPoint.Width, point));
												g.DrawLine(observationline, screenpoint, endpoint);
												g.DrawImage(observersList[j].Icon, new PointF(screenpoint.X-(observersList[j].Icon.Width/2), screenpoint.Y-(observersList[j].Icon.Height/2)));
											}
										}
									}
									else //type is stage
									{
										// A stage observation is already an elevation, so its icon
										// is centred on the measured value with no line.
										PointF p1 = MapGeoToScreen(new DPoint(legStart + dist.Width, nextObservations[o].Measurement));
										p1 = new PointF(p1.X-observersList[j].Icon.Width/2, p1.Y - observersList[j].Icon.Height/2);
										g.DrawImage(observersList[j].Icon, p1);
									}								
								}
							}
						}
					}
					// Moves the X offset past this leg before the next leg's observations are
					// placed.
					legStart += (float)List_Of_TransectLegs[k].Length();
				}
				// The legend is sorted by name, not by reading order.
				currentObservers.Sort(delegate(Observer o1, Observer o2)
					{
						return string.Compare(o1.Name, o2.Name);
					});
				for(int entry=0; entry< currentObservers.Count; ++entry)
				{
					// A 1 by 1 bitmap only provides a Graphics for measuring the name before the
					// real image is made.
					Bitmap legendImage = new Bitmap(1,1);
					Graphics legendGraphics = Graphics.FromImage(legendImage);
					SizeF strSize = legendGraphics.MeasureString(currentObservers[entry].Name, DEFAULT_FONT);
					legendGraphics.Dispose();
					legendImage.Dispose();
					// Wide enough for icon, name and padding, and at least twice the icon height.
					legendImage = new Bitmap((int)(currentObservers[entry].Icon.Width + strSize.Width+16), Math.Max(currentObservers[entry].Icon.Height*2, (int)strSize.Height));
					legendGraphics = Graphics.FromImage(legendImage);
					legendGraphics.DrawImage(currentObservers[entry].Icon, 2, legendImage.Height/2 - currentObservers[entry].Icon.Height/2);
					legendGraphics.DrawString(currentObservers[entry].Name, DEFAULT_FONT, Brushes.Black, new PointF(currentObservers[entry].Icon.Width + 2, legendImage.Height/2 - currentObservers[entry].Icon.Height/2));
					legendGraphics.Dispose();
					
					pb[entry] = new PictureBox();
					pb[entry].Image = legendImage;
					pb[entry].Width = legendImage.Width;
					pb[entry].BackColor = Color.White;
					pb[entry].Height = legendImage.Height;
					// Entries stack top to bottom with no gaps; the panel scrolls when they
					// overflow.
					if(entry>0)
						pb[entry].Location = new Point(0, pb[entry-1].Bottom);
					else
						pb[entry].Location = new Point(0, 0);
					observersPanel.Controls.Add(pb[entry]);
				}
				return;
			}
			// With observations hidden the legend stays empty.
			observersPanel.Controls.Clear();
		}
		
		/// <summary>
		/// Draws the current day's stage as one polyline across all legs; nothing is drawn when the
		/// date has no stage map.
		/// </summary>
		private void draw_Stage_Graph(Graphics g)
		{
			float dist2Point = 0;
			PointF lastPoint = new PointF(float.NaN, float.NaN);
			GeoMap currentGeoMap = GData.GetStage(currentDate);
			if(currentGeoMap != null)
			{
				for(int k=0; k < List_Of_TransectLegs.Count; ++k)
				{	
					//for each point add to distance from the previous point
					for(int i = 0; i < List_Of_TransectLegs[k].Count; ++i)
					{
						double point = currentGeoMap.GetValue(List_Of_TransectLegs[k][i]);
						float distToPoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][i]).Width + dist2Point;
						PointF screenpoint = MapGeoToScreen(new DPoint(distToPoint, point));
						// A point whose screen position has a NaN breaks the line: neither segment
						// touching it is drawn, and the line resumes at the next valid point.
						if(!float.IsNaN(lastPoint.X) && !float.IsNaN(lastPoint.Y) && !float.IsNaN(screenpoint.X) && !float.IsNaN(screenpoint.Y) )
						{
							g.DrawLine(this.stagePen, lastPoint, new PointF(screenpoint.X, screenpoint.Y));
						}
						lastPoint = new PointF(screenpoint.X, screenpoint.Y);
					}
					// lastPoint carries across legs, so the last point of one leg joins the first
					// point of the next.
					dist2Point += (float)List_Of_TransectLegs[k].Length();
				}
			}
		}
		
		/// <summary>
		/// Draws the ground elevation polyline the same way as the stage line, but from the single
		/// DEM map, so it does not change with the date.
		/// </summary>
		private void draw_DEM_Graph(Graphics g)
		{
			float dist2Point = 0;
			PointF lastPoint = new PointF(float.NaN, float.NaN);
			for(int k=0; k < List_Of_TransectLegs.Count; ++k)
			{	
				//for each point add to distance from the previous point
				for(int i = 0; i < List_Of_TransectLegs[k].Count; ++i)
				{
					double point = GData.DEM_MAP.GetValue(List_Of_TransectLegs[k][i]);
					float distToPoint = List_Of_TransectLegs[k].Distance(List_Of_TransectLegs[k][i]).Width + dist2Point;
					PointF screenpoint = MapGeoToScreen(new DPoint(distToPoint, point));
					if(!float.IsNaN(lastPoint.X) && !float.IsNaN(lastPoint.Y) && !float.IsNaN(screenpoint.X) && !float.IsNaN(screenpoint.Y) )
					{
						g.DrawLine(demPen, lastPoint, new PointF(screenpoint.X, screenpoint.Y));
					}
					lastPoint = new PointF(screenpoint.X, screenpoint.Y);
				}
				dist2Point += (float)List_Of_TransectLegs[k].Length();
			}
		}
		/// <summary>
		/// Reads the stations file and offers each station to every leg; each Leg's AddStation
		/// decides which ones it keeps.
		/// </summary>
		private void readStations()
		{			
			FileInfo fileInfo = new FileInfo(STATION_FILE);
			StreamReader reader = fileInfo.OpenText();
			stations = new List<Station>();
			reader.ReadLine();
			// Splits on single spaces or tabs without dropping empties, so columns must be
			// separated by exactly one character. Columns 0 and 1 go to Station, 2 and 3 are X and
			// Y, 4 is elevation.
			char [] separator = new char [] {' ', '\t'};
			while(!reader.EndOfStream)
			{
				string[] tokens = reader.ReadLine().Split(separator);
				double x = double.Parse(tokens[2]);
				double y = double.Parse(tokens[3]);
				double elevation = double.Parse(tokens[4]);
				stations.Add(new Station(tokens[0],tokens[1],new DPoint(x,y), elevation));
			}
			reader.Close();
			
			for(int i=0; i<List_Of_TransectLegs.Count; ++i)
			{
				for(int j=0; j < stations.Count; ++j)
				{					
					List_Of_TransectLegs[i].AddStation(stations[j].Name, stations[j].Location);
				}
			}
		}
		
		/// <summary>
		/// Maps transect distance and elevation to bitmap pixels: minY goes to the bottom (Height -
		/// 3) and maxY to 0. With width 603 and maxX 1200, X = 300 maps to 600 * 300 / 1200 = 150.
		/// </summary>
		private PointF MapGeoToScreen(DPoint dpt)
		{
			double top = this.graph.Height-3;
			double right = this.graph.Width-3;
			double yval = top/(minY - maxY) * dpt.Y + (top - ((top*(minY))/(minY - maxY)));
			double xval = right/(maxX - minX) * dpt.X - (right * minX/(maxX - minX));
			return new PointF((float)xval, (float)yval);
		}

		#endregion
		#region Event Handlers

		/// <summary>
		/// Shows an information window whose title line uses the assembly version's major and minor
		/// numbers.
		/// </summary>
		private void about_Click(object sender, EventArgs e)
		{
			Progress info = new Progress(true);
			info.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			Version v = Assembly.GetExecutingAssembly().GetName().Version;
			info.Update(
				"DalsaLor Plotter (v" + v.Major + "." + v.Minor + ")\n"+
				"November 2007\n\n" + 
				"Sample Ecology Team\n" +
				"A partnership of example agencies, colleges, and others\n" +
				"Based at Example Institute, Sample Field Station\n\n" +
				"Programmers: Jane Roe and John Doe\n\n"+
				"For more information, or to obtain the source code for this application, contact Alex\n" +
				"Sample (alex.sample@example.com).\n\n" +
				"DalsaLor Plotter produces water surface (stage, NAVD88) and ground\n" + 
				"elevation profiles of user-selected transects within the DRASARIO geographic\n" + 
				"area and animates the water surface over time.  Water surface slope along the\n" +
				"transect, and field observation data of water stage or water depth also can be displayed.\n\n" + 
				"This utility relies on the NetCDF library, developed by the University Corporation for\n" + 
				"Atmospheric Research/Unidata.");
			info.StartPosition = FormStartPosition.CenterScreen;
			info.Show();
		}

		/// <summary>
		/// Starts the timer with the current trackbar delay and sets the direction; pressing it
		/// while running only changes direction and speed.
		/// </summary>
		private void animateFwd_Click(object sender, EventArgs e)
		{
			delayTimer.Interval = (3000*(10 - trackbar.Value))/10 +1;				
			delayTimer.Start();
			this.animateforward = true;
		}

		private void animateBwd_Click(object sender, EventArgs e)
		{
			delayTimer.Interval = (3000*(10 - trackbar.Value))/10 +1;				
			delayTimer.Start();
			this.animateforward = false;
		}

		/// <summary>
		/// Returns an empty string when any observer has an observation on that date, and null
		/// otherwise, so callers use it as a yes or no test.
		/// </summary>
		private String ObservationDate( Date date)
		{
			for(int i=0; i <observersList.Count; ++i)
			{
				if(observersList[i].GetObservations(date).Count>0)
					return "";
			}
			return null;
		}

		/// <summary>
		/// In step mode moves forward the typed number of days and clamps to EndDate. In
		/// observation mode jumps to the next date with observations, or stays put when none
		/// remain.
		/// </summary>
		private void stepFwd_Click(object sender, EventArgs e)
		{
			//If they just want to forward their curDate that many
			if(this.step.Checked == true)
			{
				//see if it is a valid integer
				int step;
				// Zero passes and just redraws the same date; text that is not a number is
				// rejected.
				if(int.TryParse(stepTextBox.Text, out step)==false || step < 0)
				{
					MessageBox.Show("The step field must be a positive integer", " Invalid Step Size");
					return;
				}
				for(int i = 0; i < step; ++i)
					currentDate = currentDate.next();
				//If they advance past the end date, just set it to the end date
				if(currentDate.isAfter(EndDate))
					currentDate = EndDate;
				this.DateLabel.Text = currentDate.Month.ToString() + "/" + currentDate.Day.ToString() + "/"  + currentDate.Year;
				drawGraph();
				return;
			}
			else if(this.ObservationCheckBox.Checked==true)//user wants to jump to the next date with observations
			{
				//looking for next observation
				Date latestObs = currentDate;
				// Scans from currentDate up to the day before EndDate and keeps the last date with
				// observations, as the fallback target.
				for(Date d = currentDate; EndDate.isAfter(d); d = d.next())
				{
					if(this.ObservationDate(d) != null)
						latestObs = d;
				}
				// Always moves at least one day, so the current date itself never counts as the
				// next one.
				currentDate = currentDate.next();
				while(EndDate.isAfter(currentDate) && ObservationDate(currentDate) == null)
				{
					currentDate = currentDate.next();
				}
				// At or past EndDate the jump lands on EndDate if it has observations, else on the
				// latest earlier observation date found above.
				if(currentDate.Equals(EndDate) || currentDate.isAfter(EndDate))
				{
					if(this.ObservationDate(EndDate) == null)
						currentDate = latestObs;
					else
						currentDate = EndDate;
				}
			}
			this.DateLabel.Text = currentDate.Month.ToString() + "/" + currentDate.Day.ToString() + "/" + currentDate.Year;
			drawGraph();
		}

		/// <summary>
		/// Mirror of stepFwd going back toward StartDate. In step mode it redraws after every
		/// single day, so a step of N shows N frames.
		/// </summary>
		private void stepBwd_Click(object sender, EventArgs e)
		{
			//if they want to step back by a value of days
			if(this.step.Checked == true)
			{
				int step;
				if(int.TryParse(this.stepTextBox.Text, out step)==false || step < 0)
				{
					MessageBox.Show("The step field must be a positive integer", " Invalid Step Size");
					return;
				}
				for(int i=0; i < step; ++i)
				{
					this.currentDate = this.PreviousDate(this.currentDate);
					if(this.currentDate.isBefore(StartDate))
						this.currentDate = StartDate;
					this.DateLabel.Text = this.currentDate.Month.ToString() + "/" + this.currentDate.Day.ToString() + "/" + this.currentDate.Year;
					drawGraph();
				}
				return;
			}
			else if(this.ObservationCheckBox.Checked==true)//user wants to jump to the prev date with observations
			{
				//looking for previous observation
				Date latestObs = currentDate;
				// Scanning backward and overwriting keeps the earliest observation date after
				// StartDate as the fallback.
				for(Date d = currentDate; StartDate.isBefore(d); d = PreviousDate(d))
				{
					if(this.ObservationDate(d) != null)
						latestObs = d;
				}
				currentDate = PreviousDate(currentDate);
				while(StartDate.isBefore(currentDate) && ObservationDate(currentDate) == null)
				{
					currentDate = this.PreviousDate(currentDate);
				}
				if(currentDate.Equals(StartDate) || currentDate.isBefore(StartDate))
				{
					if(this.ObservationDate(StartDate) == null)
						currentDate = latestObs;
					else
						currentDate = StartDate;
				}					
			}
			DateLabel.Text = currentDate.Month.ToString() + "/" + currentDate.Day.ToString() + "/" + currentDate.Year;
			drawGraph();
		}

		/// <summary>
		/// Goes through DateTime so month and year boundaries roll back correctly, for example from
		/// March 1 to the last day of February.
		/// </summary>
		private Date PreviousDate(Date curDate)
		{
			DateTime tempDate;
			tempDate = new DateTime(curDate.Year, curDate.Month, curDate.Day);
			tempDate = tempDate.Subtract(new System.TimeSpan(1,0,0,0));
			return new Date(tempDate.Year, tempDate.Month, tempDate.Day);
		}

		/// <summary>
		/// Keeps the box a non-negative whole number: -3 becomes 3, and anything unparsable,
		/// including an empty box, becomes 1.
		/// </summary>
		private void stepTextBox_TextChange(object sender, EventArgs e)
		{
			int curStep;
			if(int.TryParse(stepTextBox.Text, out curStep))
			{
				stepTextBox.Text = Math.Abs(curStep).ToString();
				return;
			}
			else
			{
				stepTextBox.Text = "1";
				return;
			}
		}

		private void stopAnimate_Click(object sender, EventArgs e)
		{
			delayTimer.Stop();
		}

		/// <summary>
		/// Enlarges the station label font by one point up to 20 and redraws; the minus button does
		/// the same down to 5.
		/// </summary>
		private void plus_Click(object sender, EventArgs e)
		{
			if(stationLetterHeight < 20)
				++stationLetterHeight;
			LABEL_FONT = new Font(LABEL_FONT.FontFamily, stationLetterHeight, LABEL_FONT.Style);
			this.drawGraph();
		}

		private void minus_Click(object sender, EventArgs e)
		{
			if(stationLetterHeight > 5)
				--stationLetterHeight;
			LABEL_FONT = new Font(LABEL_FONT.FontFamily, stationLetterHeight, LABEL_FONT.Style);
			this.drawGraph();
		}

		/// <summary>
		/// Moves one day per tick in the chosen direction and redraws.
		/// </summary>
		private void delayTimer_Tick(object sender, System.EventArgs e)
		{
			if(this.animateforward == true)
				currentDate = currentDate.next(); 
			else
				currentDate = PreviousDate(currentDate);
			// Past EndDate it wraps to StartDate when looping, otherwise it stops on EndDate.
			if(currentDate.isAfter(EndDate))
			{
				if(loopCheckBox.Checked)
					currentDate = StartDate;
				else
				{
					currentDate = EndDate;
					delayTimer.Stop();
				}
			}
			// Before StartDate it wraps to EndDate when looping, otherwise it stops on StartDate.
			if(currentDate.isBefore(StartDate))
			{
				if(loopCheckBox.Checked)
					currentDate = EndDate;
				else
				{
					delayTimer.Stop();
					currentDate = StartDate;
				}
			}
			DateLabel.Text = currentDate.Month.ToString() + "/" + currentDate.Day.ToString() + "/" + currentDate.Year;
			drawGraph();	
		}
		#endregion
	}
}
