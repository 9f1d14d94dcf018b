using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace DalsaLor.Tests
{
    /// <summary>
    /// The tests' input files, and the means to drive the program's windows as a user does.
    /// </summary>
    static class Inputs
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>
        /// A new folder holding a grid file made with ncgen from each named CDL file of data/.
        /// </summary>
        public static string Grids(params string[] names)
        {
            string folder = Path.Combine(Path.GetTempPath(), "dalsalor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string name in names)
            {
                Process ncgen = Process.Start(new ProcessStartInfo("ncgen", "-o \"" + Path.Combine(folder, name + ".nc") + "\" \"" + Path.Combine(Data, name + ".cdl") + "\"") { UseShellExecute = false });
                ncgen.WaitForExit();
                Assert.Equal(0, ncgen.ExitCode);
            }
            return folder;
        }

        public static string TextFile(string text)
        {
            string path = Path.Combine(Grids(), "input.txt");
            File.WriteAllText(path, text);
            return path;
        }

        [DllImport("libc")]
        static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        /// <summary>
        /// How many files below the folder this process holds open.
        /// </summary>
        public static int OpenFiles(string folder)
        {
            byte[] target = new byte[4096];
            return Directory.GetFileSystemEntries("/proc/self/fd").Count(fd =>
            {
                int length = (int)readlink(fd, target, (IntPtr)target.Length);
                return length > 0 && Encoding.UTF8.GetString(target, 0, length).StartsWith(folder + "/");
            });
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// Runs act while every modal window it opens is handed to answer (by default closed);
        /// returns their captions.
        /// </summary>
        public static List<string> Answering(Action act, Action<Form> answer = null)
        {
            List<string> captions = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 20;
            timer.Tick += delegate
            {
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    captions.Add(modal.Text);
                    (answer ?? (f => f.Close()))(modal);
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Dispose();
            }
            return captions;
        }

        /// <summary>
        /// Answers a file dialog with the path, then closes what comes after it.
        /// </summary>
        public static Action<Form> FileAnswer(string path)
        {
            return delegate(Form dialog)
            {
                ComboBox name = All<ComboBox>(dialog).FirstOrDefault(c => c.DropDownStyle != ComboBoxStyle.DropDownList && c.GetType() == typeof(ComboBox));
                Button accept = All<Button>(dialog).FirstOrDefault(b => b.Text == "Save" || b.Text == "Open");
                if (name == null || accept == null)
                {
                    dialog.Close();
                    return;
                }
                name.Text = path;
                accept.PerformClick();
            };
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// Handles the window's messages until done is true, at most five seconds.
        /// </summary>
        public static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// The input window as Program starts it, shown.
        /// </summary>
        public static Form1 InputWindow()
        {
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        /// <summary>
        /// Fills the input window with the grids (by default both stage files and the DEM), the
        /// points file (by default the bent transect), both observation files and a width of 60 m.
        /// </summary>
        public static void Fill(Form1 form, string slope, string points = null, params string[] grids)
        {
            Get<TextBox>(form, "netCdfPath").Text = Grids(grids.Length > 0 ? grids : new[] { "a_stage", "b_stage", "dem" });
            Get<TextBox>(form, "TransectFilePath").Text = points ?? Path.Combine(Data, "transect.csv");
            Get<TextBox>(form, "stageObsFilePath").Text = Path.Combine(Data, "stageobs.txt");
            Get<TextBox>(form, "depthFilePath").Text = Path.Combine(Data, "depthobs.txt");
            foreach (string side in new[] { "Stage", "Depth" })
            {
                Get<ComboBox>(form, side + "ObserverName").SelectedIndex = 2;
                Get<ComboBox>(form, side + "Date").SelectedIndex = 3;
                Get<ComboBox>(form, side + "Measurement").SelectedIndex = 4;
            }
            Get<TextBox>(form, "TransectWidthTextBox").Text = "60";
            Get<TextBox>(form, "slopeTextBox").Text = slope;
        }

        /// <summary>
        /// The plot window that Load opens on the filled input window, with the test stations
        /// beside the program.
        /// </summary>
        public static Dalsalor PlotWindow(string slope, params string[] grids)
        {
            string stations = Path.Combine(Application.StartupPath, "stations.txt");
            if (File.ReadAllText(stations) != File.ReadAllText(Path.Combine(Data, "stations.txt")))
                File.Copy(Path.Combine(Data, "stations.txt"), stations, true);
            Form1 form = InputWindow();
            Fill(form, slope, null, grids);
            Assert.Empty(Answering(() => Get<Button>(form, "load").PerformClick()));
            return Application.OpenForms.OfType<Dalsalor>().Single();
        }

        /// <summary>
        /// Disposes every window, then handles the messages left, among them the quit that
        /// Application.Exit posts, which would otherwise end the next test's first message box.
        /// </summary>
        public static void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Application.DoEvents();
        }

        /// <summary>
        /// Whether the plot holds a pixel of the colour within two pixels of the point.
        /// </summary>
        public static bool Drawn(Dalsalor window, double distance, double value, Color color)
        {
            PointF p = (PointF)Call(window, "MapGeoToScreen", new DPoint(distance, value));
            Bitmap plot = (Bitmap)Get<PictureBox>(window, "graph").Image;
            for (int x = (int)p.X - 2; x <= (int)p.X + 2; x++)
                for (int y = (int)p.Y - 2; y <= (int)p.Y + 2; y++)
                    if (x >= 0 && y >= 0 && x < plot.Width && y < plot.Height && plot.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }
    }
}
