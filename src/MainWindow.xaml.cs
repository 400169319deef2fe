/*
 * Checks a Windows PC against hardware and software requirements, applies a set of system settings
 * and can give an Ethernet adapter a fixed static address. FetchPCSpecs runs once during
 * construction and stores hardware facts in fields: OS build, disk speed, RAM, screen size and
 * DPI. When the run button is pressed, Button_Click drives SetSpecs, ExecuteConfiguration and
 * SetNotepadExtensions on a pool thread, and they reach the UI only through Dispatcher.Invoke.
 * Each failure pauses the flow on one shared TaskCompletionSource until a Proceed, Skip or Cancel
 * click releases it. The was...Run flags stop steps that already passed from running again on
 * later runs.
 */
using System.Windows;
using Svg2Xaml;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Threading.Tasks;
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;
using System.Windows.Media;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace ConfiguratorUI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read right after RestorePointWindow.ShowDialog returns. Runs of the Run All and
        /// Configure tabs go ahead only while it is true, and nothing shown here sets it back to
        /// false, so after one success later runs proceed even without a new restore point.
        /// </summary>
        public bool restorePointCreated { get; set; }
        /// <summary>
        /// CPUStressTest adds to this when the smoothing job fails, always two strings per failure:
        /// a reason and a detail.
        /// </summary>
        public ObservableCollection<string> MetaData { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Bound as AdapterListView's ItemsSource in the constructor. SetSpecs fills it once per
        /// window, adding each item through the Dispatcher because the bound collection must change
        /// on the UI thread.
        /// </summary>
        public ObservableCollection<NetworkAdapter> Adapters { get; set; } = new ObservableCollection<NetworkAdapter>();
        public int MetaDataRows { get; set; } = 1;
        public int MetaDataColumns { get; set; } = 2;
        /// <summary>
        /// Tab chosen by the last tab click: 0 Run All, 1 Configure, 2 Notepad, 3 Specs. The run
        /// button (Uid 4) switches on this value. It defaults to 0, so pressing run before any tab
        /// click runs everything.
        /// </summary>
        int buttonID;
        /// <summary>
        /// DeviceID of the adapter picked in AdapterListView, later used as the Index in the
        /// Win32_NetworkAdapterConfiguration query. SetSpecs treats 0 as nothing selected and keeps
        /// asking.
        /// </summary>
        int adapterID;
        /// <summary>
        /// Set only when EnableStatic returns 0 and never cleared, so on later runs it still
        /// decides the final mark on the adapter row.
        /// </summary>
        bool wasIPSet;
        /// <summary>
        /// Number of progress shares in the current run. Each finished step adds Progress.Maximum /
        /// numTasks. Button_Click sets it to 16, 5, 7 or 10 depending on the tab.
        /// </summary>
        int numTasks = 1;
        /// <summary>
        /// Cleared by FetchPCSpecs for builds below 10240. SetSpecs later turns it into the check
        /// or red X of the Windows version row.
        /// </summary>
        bool validWindowsVersion = true;
        /// <summary>
        /// Pass flag for the spec rows. Any failed, skipped or cancelled spec row clears it, as
        /// does a detected third-party firewall. Button_Click sets it back to true before a run.
        /// </summary>
        bool specStatus = true;
        /// <summary>
        /// Cleared by any configuration step that fails and by a spec run that ends with specStatus
        /// false. Reset to true when the Run All or Configure tab is chosen.
        /// </summary>
        bool optionsCompletedSuccessfully = true;
        /// <summary>
        /// Cleared only when the notepad settings call fails. Reset by the Run All and Notepad tab
        /// clicks.
        /// </summary>
        bool notepadStatus = true;
        Assembly thisAssembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Sum of whole-gigabyte module sizes. FetchPCSpecs adds to it once, from the constructor,
        /// and SetSpecs grades it into the RAM bands.
        /// </summary>
        double totalMemoryGB;
        /// <summary>
        /// usesSSD holds the PowerShell media-type result. The screen, CPU and framework flags are
        /// only ever set to true, on a pass, so once passed they stay passed for the window's
        /// lifetime.
        /// </summary>
        bool usesSSD;
        bool isScreenSizeSufficient;
        bool isCPUSufficient;
        bool isFrameworkSufficient;
        /// <summary>
        /// Each flag marks a step that passed, so later runs only show its check mark and do not
        /// repeat the step. wasNotepadRun is only ever assigned false here, so the notepad step
        /// runs on every run.
        /// </summary>
        bool wasSpecsRun;
        bool wasAdminRun;
        bool wasUpdatesRun;
        bool wasFirewallRun;
        bool was3rdPartyRun;
        bool wasPowerRun;
        bool wasTimeAndRegionRun;
        bool wasNotepadRun;
        /// <summary>
        /// Reset at the start of every third-party firewall check, so it reflects only the latest
        /// query.
        /// </summary>
        bool firewallDetected;
        /// <summary>
        /// Set after the adapter list is filled. Later NIC setups reuse the same Adapters items
        /// instead of querying again.
        /// </summary>
        bool adaptersChecked;
        /// <summary>
        /// Makes sure the TBMessage dialog appears at most once per window, after the first Run All
        /// or Configure run.
        /// </summary>
        bool wasTBMessageDisplayed;
        /// <summary>
        /// A separate Window instance that FetchPCSpecs sizes to the primary screen's pixel bounds.
        /// </summary>
        Window window = new Window();
        /// <summary>
        /// Two link objects are used because one inline element can sit in only one text container.
        /// One goes into AllMessage and the other into NotepadMessage.
        /// </summary>
        Hyperlink pluginLinkAll = new Hyperlink(new Run("install the NCnetic G code plugin"));
        Hyperlink pluginLinkNotepad = new Hyperlink(new Run("install the NCnetic G code plugin"));
        /// <summary>
        /// Absolute path under the application's base folder. inputFile, smoothingOutputFile and
        /// smoothingExe are relative, so they resolve against the current working directory.
        /// </summary>
        public readonly string smoothingInputFile = AppDomain.CurrentDomain.BaseDirectory + "input.txt";
        /// <summary>
        /// One move end point taken from the G-code. An axis the line does not mention keeps its
        /// previous value.
        /// </summary>
        public struct Point3D
        {
            public double X;
            public double Y;
            public double Z;
        }

        /// <summary>
        /// G-code program that CPUStressTest parses as its workload. Reading it is outside any try,
        /// so a missing file throws out of CPUStressTest.
        /// </summary>
        public const string inputFile = "speedtest.inv";
        public const string smoothingOutputFile = "output.txt";
        public const string smoothingExe = "speedtest.exe";
        /// <summary>
        /// Set by FetchPCSpecs in MB/s (bytes per second divided by 1,048,576). SetSpecs fails the
        /// disk row when read is below 140 or write is below 355.
        /// </summary>
        double writeSpeedMBps;
        double readSpeedMBps;

        /// <summary>
        /// Filled by SetSpecs with the filtered adapters from Win32_NetworkAdapter, sorted by
        /// numeric Index.
        /// </summary>
        ManagementObjectSearcher mos;
        IList<ManagementObject> managementObjectList;

        /// <summary>
        /// Written in the invariant culture as the header lines of the smoothing input, ahead of
        /// the point list. They are passed through unchanged and are not interpreted here.
        /// </summary>
        public const double Jerk = 0.00023039;
        public const double amax = 0.12901566;
        public const double vmax = 288.99508667;
        public const int NBpts = 20;
        public const double step = 0.001;
        public const int limit = 20000;

        /// <summary>
        /// The single wait handle shared by DisplayError and NICMenu. ReleaseButtonWait replaces it
        /// with a fresh one on every click.
        /// </summary>
        private TaskCompletionSource<bool> buttonClickedTaskCompletionSource;

        /// <summary>
        /// Wires the event handlers, binds the adapter list, loads every SVG icon from the embedded
        /// resources and finally gathers the hardware specs. The order matters: the completion
        /// source and the bindings exist before any flow can wait or add items.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // On application exit App_Exit asks the process's main window to close.
            Application.Current.Exit += App_Exit;
            pluginLinkAll.RequestNavigate += Hyperlink_RequestNavigate;
            pluginLinkNotepad.RequestNavigate += Hyperlink_RequestNavigate;
            // Created here so DisplayError and NICMenu always find a source to await, even on
            // their first call.
            buttonClickedTaskCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            AdapterListView.ItemsSource = Adapters;
            // Lets XAML bindings resolve against the window's public properties, such as MetaData
            // and the row and column counts.
            this.DataContext = this;
            // Appends the repository tag found by ExtractVersion, or "Unknown", to whatever header
            // text the XAML set.
            this.Header.Content += ExtractVersion();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Manifest resource names are the default namespace, the folder and the file name
            // joined by dots. GetManifestResourceStream returns null for a name that does not
            // match.
            Stream stream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.Windows_11_logo.svg");
            winLogo.Source = SvgReader.Load(stream);

            Stream hoverStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.Windows_11_logo on hover.svg");
            winLogoHover.Source = SvgReader.Load(hoverStream);
            // Each hover and click image starts hidden. The mouse handlers below swap visibility
            // among the normal, hover and click images.
            winLogoHover.Visibility = Visibility.Hidden;

            Stream clickStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.Windows_11_logo on_click rev2.svg");
            winLogoClick.Source = SvgReader.Load(clickStream);
            winLogoClick.Visibility = Visibility.Hidden;

            Stream gearStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.quatelio cncpc config icon.svg");
            configPC.Source = SvgReader.Load(gearStream);

            Stream checkStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.cncpc check icon.svg");
            checkPC.Source = SvgReader.Load(checkStream);

            Stream checkHoverStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.cncpc check icon on hover.svg");
            checkPCHover.Source = SvgReader.Load(checkHoverStream);
            checkPCHover.Visibility = Visibility.Hidden;

            Stream checkClickStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.cncpc check icon on click.svg");
            checkPCClick.Source = SvgReader.Load(checkClickStream);
            checkPCClick.Visibility = Visibility.Hidden;

            // Each box image opens its own stream of the same resource rather than sharing one.
            // The rows repeat across the RunAll, Configure, Notepad and Specs grids.
            Stream boxStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox1.Source = SvgReader.Load(boxStream);
            Stream boxStream2 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox2.Source = SvgReader.Load(boxStream2);
            Stream boxStream3 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox3.Source = SvgReader.Load(boxStream3);
            Stream boxStream4 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox4.Source = SvgReader.Load(boxStream4);
            Stream boxStream5 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox5.Source = SvgReader.Load(boxStream5);
            Stream boxStream6 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox6.Source = SvgReader.Load(boxStream6);
            Stream boxStream7 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox7.Source = SvgReader.Load(boxStream7);
            Stream boxStream8 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            RunAllBox8.Source = SvgReader.Load(boxStream8);
            Stream boxStream9 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox1.Source = SvgReader.Load(boxStream9);
            Stream boxStream10 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox2.Source = SvgReader.Load(boxStream10);
            Stream boxStream11 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox3.Source = SvgReader.Load(boxStream11);
            Stream boxStream12 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox3x.Source = SvgReader.Load(boxStream12);
            Stream boxStream13 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox4.Source = SvgReader.Load(boxStream13);
            Stream boxStream14 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            ConfigureBox5.Source = SvgReader.Load(boxStream14);
            Stream boxStream15 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            NotepadBox1.Source = SvgReader.Load(boxStream15);
            Stream boxStream16 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            NotepadBox2.Source = SvgReader.Load(boxStream16);
            Stream boxStream17 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox1.Source = SvgReader.Load(boxStream17);
            Stream boxStream18 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox2.Source = SvgReader.Load(boxStream18);
            Stream boxStream19 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox3.Source = SvgReader.Load(boxStream19);
            Stream boxStream20 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox4.Source = SvgReader.Load(boxStream20);
            Stream boxStream21 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox5.Source = SvgReader.Load(boxStream21);
            Stream boxStream22 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox6.Source = SvgReader.Load(boxStream22);
            Stream boxStream23 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.box.svg");
            SpecsBox7.Source = SvgReader.Load(boxStream23);


            // Check-mark images follow the same per-row pattern as the boxes, one stream each. The
            // flows reveal them when a row passes.
            Stream checkF = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck1.Source = SvgReader.Load(checkF);
            Stream checkF2 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck2.Source = SvgReader.Load(checkF2);
            Stream checkF3 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck3.Source = SvgReader.Load(checkF3);
            Stream checkF4 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck4.Source = SvgReader.Load(checkF4);
            Stream checkF5 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck5.Source = SvgReader.Load(checkF5);
            Stream checkF6 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck6.Source = SvgReader.Load(checkF6);
            Stream checkF7 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck7.Source = SvgReader.Load(checkF7);
            Stream checkF8 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            RunAllCheck8.Source = SvgReader.Load(checkF8);
            Stream checkF9 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck1.Source = SvgReader.Load(checkF9);
            Stream checkF10 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck2.Source = SvgReader.Load(checkF10);
            Stream checkF11 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck3.Source = SvgReader.Load(checkF11);
            Stream checkF12 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck3x.Source = SvgReader.Load(checkF12);
            Stream checkF13 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck4.Source = SvgReader.Load(checkF13);
            Stream checkF14 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            ConfigureCheck5.Source = SvgReader.Load(checkF14);
            Stream checkF15 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            NotepadCheck1.Source = SvgReader.Load(checkF15);
            Stream checkF16 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            NotepadCheck2.Source = SvgReader.Load(checkF16);
            Stream checkF17 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck1.Source = SvgReader.Load(checkF17);
            Stream checkF18 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck2.Source = SvgReader.Load(checkF18);
            Stream checkF19 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck3.Source = SvgReader.Load(checkF19);
            Stream checkF20 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck4.Source = SvgReader.Load(checkF20);
            Stream checkF21 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck5.Source = SvgReader.Load(checkF21);
            Stream checkF22 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck6.Source = SvgReader.Load(checkF22);
            Stream checkF23 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.checkmark without box.svg");
            SpecsCheck7.Source = SvgReader.Load(checkF23);

            // Red-X images for the same rows. Button_Click collapses them before each run, and the
            // flows show them when a row fails.
            Stream crossStream = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX1.Source = SvgReader.Load(crossStream);
            Stream crossStream2 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX2.Source = SvgReader.Load(crossStream2);
            Stream crossStream3 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX3.Source = SvgReader.Load(crossStream3);
            Stream crossStream4 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX4.Source = SvgReader.Load(crossStream4);
            Stream crossStream5 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX5.Source = SvgReader.Load(crossStream5);
            Stream crossStream6 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX6.Source = SvgReader.Load(crossStream6);
            Stream crossStream7 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX7.Source = SvgReader.Load(crossStream7);
            Stream crossStream8 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            RunAllRedX8.Source = SvgReader.Load(crossStream8);
            Stream crossStream9 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX1.Source = SvgReader.Load(crossStream9);
            Stream crossStream10 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX2.Source = SvgReader.Load(crossStream10);
            Stream crossStream11 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX3.Source = SvgReader.Load(crossStream11);
            Stream crossStream12 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX3x.Source = SvgReader.Load(crossStream12);
            Stream crossStream13 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX4.Source = SvgReader.Load(crossStream13);
            Stream crossStream14 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            ConfigureRedX5.Source = SvgReader.Load(crossStream14);
            Stream crossStream15 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            NotepadRedX1.Source = SvgReader.Load(crossStream15);
            Stream crossStream16 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            NotepadRedX2.Source = SvgReader.Load(crossStream16);
            Stream crossStream17 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX1.Source = SvgReader.Load(crossStream17);
            Stream crossStream18 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX2.Source = SvgReader.Load(crossStream18);
            Stream crossStream19 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX3.Source = SvgReader.Load(crossStream19);
            Stream crossStream20 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX4.Source = SvgReader.Load(crossStream20);
            Stream crossStream21 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX5.Source = SvgReader.Load(crossStream21);
            Stream crossStream22 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX6.Source = SvgReader.Load(crossStream22);
            Stream crossStream23 = assembly.GetManifestResourceStream("ConfiguratorUI.attachments.red x with box.svg");
            SpecsRedX7.Source = SvgReader.Load(crossStream23);
            // FetchPCSpecs contains no await, so this call runs it to the end, synchronously on
            // the UI thread, before the constructor returns. That includes the 100 MB disk test
            // and the PowerShell query. The returned Task is not awaited.
            FetchPCSpecs();
        }

        /// <summary>
        /// Returns the first capital R followed by digits in RepoInfo.RepoURL, or "Unknown" when
        /// there is none. For example, a URL containing "/R27/" gives "R27". The match is
        /// case-sensitive, so a lowercase "r27" does not count.
        /// </summary>
        public string ExtractVersion()
        {
            Match match = Regex.Match(RepoInfo.RepoURL, @"R\d+");
            if (!match.Success)
            {
                return "Unknown";
            }
            return match.Value;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property, but only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes the link's absolute URI to Process.Start so it opens outside the application.
        /// Setting Handled stops the event from routing further.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        /// <summary>
        /// Times the whole job: parsing the G-code, writing the smoothing input, running the
        /// external smoother and waiting for its output file. Returns the elapsed TimeSpan as a
        /// string. It returns "invalid" after adding two MetaData notes when no output file appears
        /// or the file is empty. The calling thread is blocked throughout.
        /// </summary>
        private string CPUStressTest()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            List<Point3D> point3DList = new List<Point3D>();
            List<string> lines = System.IO.File.ReadAllLines(inputFile).ToList();
            double numValX = 0;
            double numValY = 0;
            double numValZ = 0;
            // The current motion G-number. It starts at 1000 so no point counts until a G0 or G1
            // appears, and, like a modal code, it carries over from line to line.
            int NumVal = 1000;
            bool wasSmoothingCalculated = false;
            // Example: "G1 X10 Y5" followed by "X12" gives the points (10,5,0) and (12,5,0). The
            // motion mode and any axis a line leaves out keep their last values.
            for (int i = 0; i < lines.Count; i++)
            {
                // Splits on single spaces, so double spaces produce empty tokens that match no
                // prefix and are skipped.
                List<string> tokens = lines[i].Split(' ').ToList<string>();
                for (int j = 0; j < tokens.Count; j++)
                {
                    // "G01" parses to 1. A rest that is not an integer, such as "G1.5", makes
                    // Convert throw; the exception is swallowed and the previous mode stays.
                    if (tokens[j].StartsWith("G") || tokens[j].StartsWith("g"))
                    {
                        try { NumVal = Convert.ToInt32(tokens[j].Substring(1)); }
                        catch { }
                    }
                    // The mode is tested per token, so a coordinate written before the G word on
                    // the same line is read under the previous line's mode.
                    if (NumVal == 0 || NumVal == 1)
                    {
                        if (tokens[j].StartsWith("X") || tokens[j].StartsWith("x"))
                        {
                            // The invariant culture reads '.' as the decimal point on any locale.
                            // A value that fails to parse keeps that axis's previous value.
                            try { numValX = Convert.ToDouble(tokens[j].Substring(1), CultureInfo.InvariantCulture); }
                            catch { }
                        }
                        if (tokens[j].StartsWith("Y") || tokens[j].StartsWith("y"))
                        {
                            try { numValY = Convert.ToDouble(tokens[j].Substring(1), CultureInfo.InvariantCulture); }
                            catch { }
                        }
                        if (tokens[j].StartsWith("Z") || tokens[j].StartsWith("z"))
                        {
                            try { numValZ = Convert.ToDouble(tokens[j].Substring(1), CultureInfo.InvariantCulture); }
                            catch { }
                        }
                    }
                }
                // Adds one point for every line read while in G0 or G1 mode. A line with no
                // coordinates, such as a bare "G1", repeats the previous point.
                if (NumVal == 0 || NumVal == 1)
                {
                    point3DList.Add(new Point3D() { X = numValX, Y = numValY, Z = numValZ });
                }
            }
            // Header lines for the smoothing input come first, then one "X Y Z 100" line per
            // point. The values are written with '.' for decimals, as the G-code is read, whatever
            // the PC's number format.
            List<string> input = new List<string>
            {
                "JERK " + Jerk.ToString(CultureInfo.InvariantCulture),
                "amax " + amax.ToString(CultureInfo.InvariantCulture),
                "vmax " + vmax.ToString(CultureInfo.InvariantCulture),
                "NBpts " + NBpts.ToString(),
                "step " + step.ToString(CultureInfo.InvariantCulture),
                "limit " + limit.ToString(),
            };
            foreach (Point3D vertex in point3DList)
            {
                input.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} 100", vertex.X, vertex.Y, vertex.Z));
            }
            // Written to the absolute base-folder path, which is also handed to the smoother below
            // as its only argument.
            File.WriteAllLines(smoothingInputFile, input);
            try
            {
                // Errors from starting the process, such as a missing executable, land in the
                // catch. The output polling below still runs afterwards.
                Process smoothing = new Process();
                smoothing.StartInfo.FileName = smoothingExe;
                smoothing.StartInfo.Arguments = smoothingInputFile;

                smoothing.StartInfo.CreateNoWindow = true;
                smoothing.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                smoothing.Start();

                // Waits at most 300,000 ms (5 minutes). A smoother still running after that is
                // left running, and the method moves on.
                smoothing.WaitForExit(300000);
            }
            catch
            {
                wasSmoothingCalculated = false;
            }
            // Then checks once a second, up to 60 times, for the output file. The worst case is 5
            // minutes plus 60 seconds, which is the 6 minutes named in the timeout note.
            for (int i = 0; i < 60; i++)
            {
                if (System.IO.File.Exists(smoothingOutputFile))
                {
                    wasSmoothingCalculated = true;
                }
                if (wasSmoothingCalculated)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1000);
            }
            if (!wasSmoothingCalculated)
            {
                this.MetaData.Add("Smoothing timed out");
                this.MetaData.Add("at 6 minutes");
                stopwatch.Stop();
                return "invalid";
            }
            // The output is deleted right after reading, so the next run's existence check cannot
            // find a stale file from this one.
            lines = System.IO.File.ReadAllLines(smoothingOutputFile).ToList<string>();
            File.Delete(smoothingOutputFile);
            // An output file with no lines counts as a failed smoothing run, just like a missing
            // one.
            if (lines.Count == 0)
            {
                this.MetaData.Add("Smoothing failed");
                this.MetaData.Add("File doesn't exist");
                stopwatch.Stop();
                return "invalid";
            }
            // The string has the form "hh:mm:ss.fffffff", for example "00:00:09.1234567". SetSpecs
            // splits it on ':'.
            stopwatch.Stop();
            return stopwatch.Elapsed.ToString();
        }


        /// <summary>
        /// Queries the security center's FirewallProduct list and treats a product as active when
        /// its productState has both bits of 0x41000 set. The first active product ends the scan. A
        /// detection clears specStatus, not optionsCompletedSuccessfully, even though this check
        /// runs as part of the configuration steps. Query errors are not caught here.
        /// </summary>
        private async Task Check3rdPartyFirewall()
        {
            firewallDetected = false;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\SecurityCenter2", "SELECT * FROM FirewallProduct"))
            {
                foreach (ManagementObject firewall in searcher.Get())
                {
                    if ((Convert.ToInt32(firewall["productState"]) & 0x41000) == 0x41000)
                    {
                        firewallDetected = true;
                        specStatus = false;
                        break;
                    }
                }
                // firewallDetected is cleared at the start of each check, so the warning shows
                // only while a third-party firewall is active.
                if (firewallDetected)
                {
                    // The warning is appended to AllMessage with +=, and the combined text is then
                    // copied into ConfigureMessage.
                    Dispatcher.Invoke(() =>
                    {
                        ConfigureMessage.Text = AllMessage.Text += "We have detected the PC is running a 3rd Party Firewall such as McAfee, Norton, or Avast. " +
                            "This software must be removed, otherwise these exceptions must be set manually. Please contact your Firewall Software provider on how to add " +
                            "exceptions for the associated Quatelio Executables. Or switch to using Windows Firewall and the Configurator can automatically set up the exceptions.";
                    });
                    // Waits for Proceed, then clears both messages and marks the third-party row
                    // with a red X. was3rdPartyRun stays false, so the check runs again next time.
                    await DisplayError();
                    Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; ConfigureRedX3x.Visibility = Visibility.Visible; });
                }
                else
                {
                    // Only a clean result is remembered, so the check is skipped on later runs.
                    was3rdPartyRun = true;
                    Dispatcher.Invoke(() => ConfigureCheck3x.Visibility = Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// Collects hardware facts into fields and into the Specs label; SetSpecs grades them
        /// later. The OS, RAM, disk and media-type queries each sit in their own try, so one
        /// failing query clears specStatus while the rest still run.
        /// </summary>
        private async Task FetchPCSpecs()
        {
            // Only checks whether the executable's path contains "C:" somewhere. Any other path
            // adds the secondary-drive note to AllMessage.
            if (!Assembly.GetExecutingAssembly().Location.Contains("C:"))
            {
                AllMessage.Text += "We have detected that you are running this application from a secondary drive. In order to " +
                    "achieve the most accurate results for your device, the configurator should be run directly from the system.";
            }
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                // Specs.Content is assigned here, not appended, so the OS line always comes first
                // in the label. Everything below appends.
                foreach (ManagementObject os in searcher.Get())
                {
                    int osBuild = int.Parse(os["BuildNumber"].ToString());
                    string osVersion = "";
                    // Build numbers of 22000 and above are reported as Windows 11, and 10240
                    // (Windows 10's first release) through 21999 as Windows 10. Anything else sets
                    // validWindowsVersion to false and leaves osVersion empty.
                    if (osBuild >= 22000)
                    {
                        osVersion = "Windows 11";
                    }
                    else if (osBuild >= 10240 && osBuild < 22000)
                    {
                        osVersion = "Windows 10";
                    }
                    else
                    {
                        validWindowsVersion = false;
                    }
                    // Is64BitOperatingSystem describes the OS, not this process, so a 32-bit build
                    // of the app still reports "64-bit" on a 64-bit system.
                    string arch = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
                    Specs.Content = osVersion + " " + arch + "\n";
                }
            }
            catch (ManagementException)
            {
                specStatus = false;
            }
            // The test file lives in the current working directory. fileSize and bufferSize are
            // also the divisors in the speed formulas below.
            string filePath = "testfile.bin";
            long fileSize = 100 * 1024 * 1024; // 100 MB
            int bufferSize = 1024 * 1024; // 1 MB buffer

            // Creates the file at full size with random bytes before timing starts. The timed
            // write then overwrites space that is already allocated instead of growing the file.
            GenerateTestFile(filePath, fileSize);

            // Measure write speed
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // Writes 100 one-megabyte chunks of zeros from the start of the file. The stopwatch
            // stops after the using block, so the time includes closing the stream.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write))
            {
                byte[] buffer = new byte[bufferSize];
                long totalWrite = 0;
                while (totalWrite < fileSize)
                {
                    fs.Write(buffer, 0, bufferSize);
                    totalWrite += bufferSize;
                }
            }
            stopwatch.Stop();
            // Bytes per second divided by 1,048,576 gives MB/s. For example, 104,857,600 bytes in
            // 0.25 s is 419,430,400 B/s, which is 400 MB/s.
            writeSpeedMBps = (fileSize / stopwatch.Elapsed.TotalSeconds) / (bufferSize);

            // Measure read speed
            stopwatch.Reset();
            stopwatch.Start();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[bufferSize];
                long totalRead = 0;
                // Read may return fewer bytes than requested, so the loop adds the actual count
                // from each call until the 100 MB are reached.
                while (totalRead < fileSize)
                {
                    int bytesRead = fs.Read(buffer, 0, bufferSize);
                    totalRead += bytesRead;
                }
            }
            stopwatch.Stop();
            readSpeedMBps = (fileSize / stopwatch.Elapsed.TotalSeconds) / (bufferSize);

            Console.WriteLine($"Write Speed: {writeSpeedMBps:F2} MB/s");
            Console.WriteLine($"Read Speed: {readSpeedMBps:F2} MB/s");

            // Removed only after both measurements, because the read test needs the file the write
            // test filled.
            File.Delete(filePath);

            try
            {
                // Win32_PhysicalMemory returns one row per installed module, so the capacities are
                // summed.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                foreach (ManagementObject ram in searcher.Get())
                {
                    ulong capacityBytes = Convert.ToUInt64(ram["Capacity"]);
                    // Each module is rounded to two decimals and then cut to a whole number by the
                    // int cast. An 8,589,934,592-byte module adds 8, while a module that reports
                    // 7.99 GB would add 7.
                    totalMemoryGB += (int)Math.Round(capacityBytes / (1024.0 * 1024.0 * 1024.0), 2);
                }
                string memory = totalMemoryGB.ToString() + " GB RAM\n";
                Specs.Content += memory;
            }
            catch (Exception) { specStatus = false; }
            try
            {
                // One line per drive is appended. If Caption or MediaType is null, ToString
                // throws, the catch clears specStatus, and the remaining drives are skipped.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject drive in searcher.Get())
                {
                    string model = drive["Caption"].ToString();
                    string mediaType = drive["MediaType"].ToString();
                    string driveInfo = $"{model} {mediaType} \n";
                    Specs.Content += driveInfo;
                }
            }
            catch (Exception) { specStatus = false; }
            try
            {
                // Runs a hidden PowerShell command that prints the media type of each physical
                // disk, one per line.
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Arguments = "(Get-PhysicalDisk).MediaType"
                };
                process.Start();
                // Standard output is read to the end before WaitForExit, so a full output pipe
                // cannot block the child process while this thread waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A case-insensitive "ssd" anywhere in the output sets usesSSD, even if other
                // disks report another type.
                if (output.ToLower().Contains("ssd"))
                {
                    usesSSD = true;
                }
                else
                {
                    usesSSD = false;
                }
            }
            catch (Exception) { specStatus = false; }
            // Uses the primary screen's pixel bounds only. Any size other than exactly 1920x1080
            // or 1024x768, including larger ones, leaves isScreenSizeSufficient false.
            int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            if ((screenWidth == 1920 && screenHeight == 1080) || (screenWidth == 1024 && screenHeight == 768))
                isScreenSizeSufficient = true;
            Dispatcher.Invoke(() => { Specs.Content += $"Display Size {screenWidth}x{screenHeight}\n"; });
            window.Height = screenHeight;
            window.Width = screenWidth;
            // Graphics.FromHwnd(IntPtr.Zero) gives a desktop drawing context. When its horizontal
            // DPI is above 96 (100% scaling), the window height is fixed at 705.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                float dpiX = g.DpiX;
                float dpiY = g.DpiY;

                if (dpiX > 96)
                {
                    this.Height = 705;
                }
            }
        }

        /// <summary>
        /// Allocates a buffer as large as the whole file, fills it from a new Random and writes it
        /// in one call, so the 100 MB used here sits in memory all at once. FileMode.Create
        /// replaces any existing file.
        /// </summary>
        public void GenerateTestFile(string filePath, long fileSizeBytes)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[fileSizeBytes];
                new Random().NextBytes(buffer);
                fs.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Copies the plugin DLL into the editor's plugins folder and returns true. It returns
        /// false when neither editor folder exists alongside the plugin source folder, or when any
        /// directory or copy step throws.
        /// </summary>
        private bool NCneticNppSetup()
        {
            bool isSuccessful = false;
            // Fixed install locations on drive C:. Installs in other locations are not found.
            string npp64Path = @"C:\Program Files\Notepad++";
            string npp86Path = @"C:\Program Files (x86)\Notepad++";
            string nnPath = @"C:\Program Files (x86)\Centroid\NCneticNpp";
            string sourcePath = "";
            try
            {
                // The 64-bit Notepad++ folder is preferred. The plugin's source folder must exist
                // under the same Quatelio path in both cases.
                if (Directory.Exists(npp64Path) && Directory.Exists(nnPath))
                {
                    // nnPath moves from the plugin folder to the DLL in its 64-bit or 32-bit
                    // subfolder, matching the editor folder that was found. sourcePath is the
                    // destination plugins folder, and CreateDirectory leaves an existing folder as
                    // it is.
                    nnPath += @"\64bit x64\NCneticNpp\NCneticNpp.dll";
                    sourcePath = npp64Path + @"\plugins\NCneticNpp";
                    Directory.CreateDirectory(sourcePath);
                }
                else if (Directory.Exists(npp86Path) && Directory.Exists(nnPath))
                {
                    nnPath += @"\32bit x86\NCneticNpp\NCneticNpp.dll";
                    sourcePath = npp86Path + @"\plugins\NCneticNpp";
                    Directory.CreateDirectory(sourcePath);
                }
                else
                {
                    return isSuccessful;
                }
                // Overwrite is enabled, so a DLL left by an earlier run is replaced instead of
                // making the copy throw.
                File.Copy(nnPath, Path.Combine(sourcePath, "NCneticNpp.dll"), true);
                isSuccessful = true;
            }
            catch (Exception) { return isSuccessful; }
            return isSuccessful;
        }

        /// <summary>
        /// Finds the adapter configuration whose Index equals deviceID and returns the first entry
        /// of its IPAddress array. It returns null when nothing matches, the array is empty or
        /// null, or the query throws; the last case is written to the console.
        /// </summary>
        private string GetIPAddress(int deviceID)
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    $"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE Index = {deviceID}");

                foreach (ManagementObject adapter in searcher.Get())
                {
                    string[] addresses = (string[])adapter["IPAddress"];
                    if (addresses != null && addresses.Length > 0)
                    {
                        return addresses[0]; // Assuming the first IP address is what you want
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred while getting IP address: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Grades the spec rows in a fixed order: CPU, disk speed, screen, .NET release, Windows
        /// version, network adapter, then RAM. Each row shows a check or a red X and waits on
        /// DisplayError when it fails. It runs on a pool thread, so every UI change goes through
        /// Dispatcher.Invoke. The adapter row can become an interactive static-address setup that
        /// waits on NICMenu several times.
        /// </summary>
        private async Task SetSpecs()
        {
            // The stress test can take minutes, so it is skipped once a previous run passed. Its
            // progress share is skipped along with it.
            if (!isCPUSufficient)
            {
                // The spinners stay visible for the whole CPUStressTest call. The call blocks this
                // pool thread, not the UI thread.
                Dispatcher.Invoke(() => { LoadingSpinnerCPU.Visibility = Visibility.Visible; LoadingSpinnerAllCPU.Visibility = Visibility.Visible; RunAllSet1Loading.Visibility = Visibility.Visible; CPULoading.Visibility = Visibility.Visible; });
                var cpuTime = CPUStressTest();
                Dispatcher.Invoke(() => { LoadingSpinnerCPU.Visibility = Visibility.Hidden; LoadingSpinnerAllCPU.Visibility = Visibility.Hidden; RunAllSet1Loading.Visibility = Visibility.Hidden; CPULoading.Visibility = Visibility.Hidden; });
                // Relies on the TimeSpan "hh:mm:ss.fffffff" format. Index 1 is minutes and index 2
                // is seconds with the fraction, and hours are not counted. For example,
                // "00:01:02.5" gives 60 + 2.5 = 62.5 s. TimeSpan always writes its fraction with
                // '.', so the parts are read in the invariant culture, not the PC's own. A failed
                // smoothing run returns "invalid", which fails the CPU row as a slow CPU does.
                string[] timeSplit = cpuTime.Split(':');
                double totalTime = cpuTime == "invalid" ? double.MaxValue : double.Parse(timeSplit[1], CultureInfo.InvariantCulture) * 60 + double.Parse(timeSplit[2], CultureInfo.InvariantCulture);
                double cpuTimeLimitSeconds = 12.5;
                if (totalTime > cpuTimeLimitSeconds)
                {
                    specStatus = false;
                    Dispatcher.Invoke(() => { SpecsRedX1.Visibility = Visibility.Visible; });
                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Error: We have detected that your device's CPU falls under the recommended score of 1500. See the links provided at the end of the check for more information. Click 'Proceed with Remaining Checks' to continue."; });
                    await DisplayError();
                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
                }
                else
                {
                    isCPUSufficient = true;
                    Dispatcher.Invoke(() => { SpecsCheck1.Visibility = Visibility.Visible; });
                }
                Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
            }
            // A measured speed below 140 MB/s read or 355 MB/s write fails the disk row, which is
            // reported as a missing SSD. The speeds come from FetchPCSpecs's timed file test.
            if ((readSpeedMBps < 140) || (writeSpeedMBps < 355))
            {
                specStatus = false;
                Dispatcher.Invoke(() => { SpecsRedX2.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = $"Warning: We have detected that your device does not use an SSD. This may result in unexpected performance issues. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            else
            {
                Dispatcher.Invoke(() => { SpecsCheck2.Visibility = Visibility.Visible; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
            // Uses the result FetchPCSpecs stored; nothing is measured again here.
            if (!isScreenSizeSufficient)
            {
                specStatus = false;
                Dispatcher.Invoke(() => { SpecsRedX3.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = $"Warning: This PC's screen resolution settings are not compatible with CNC12 PC Screen resolution settings.\n- 1920x1080 (16:9) is required for use with the Quatelio Virtual Touch Screen Control Panel\n- 1024x768 (4:3) is required for Quatelio M400/T400 CNC Consoles with the Hard Operators Panel\n- Higher resolutions may work as long as they maintain the intended aspect ratio for use with the VCP (16:9) or without the VCP (4:3)"; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            else
            {
                Dispatcher.Invoke(() => { SpecsCheck3.Visibility = Visibility.Visible; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
            // Reads Release under the 32-bit registry view of HKLM, and 528040 or higher passes.
            // Convert.ToInt32 turns a missing value (null) into 0, which fails.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                int releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));
                if (releaseKey >= 528040)
                {
                    isFrameworkSufficient = true;
                    Dispatcher.Invoke(() => { SpecsCheck4.Visibility = Visibility.Visible; });
                }
                else
                {
                    specStatus = false;
                    Dispatcher.Invoke(() => { OpenNETSpec.Visibility = Visibility.Visible; SpecsRedX4.Visibility = Visibility.Visible; });
                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Error: We have detected that your .NET Framework is out of date. To fix this, follow the link included below. Click 'Proceed with Remaining Checks' to continue."; });
                    await DisplayError();
                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
                }
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
            if (validWindowsVersion)
            {
                Dispatcher.Invoke(() => { SpecsCheck5.Visibility = Visibility.Visible; });
            }
            else
            {
                Dispatcher.Invoke(() => { SpecsRedX5.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Error: We have detected that you are using a version of Windows other than 10 or 11. You may experience unexpected performance issues. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
            // Counts every interface, of any type. An empty list raises an error, but the adapter
            // search below still runs.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            bool willNICProceed = false;
            if (networkInterfaces.Length == 0)
            {
                specStatus = false;
                Dispatcher.Invoke(() => { SpecsRedX6.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Error: We were unable to find any ethernet network adapter connection. You may experience unexpected performance issues. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            bool adptConnected = false;
            // The row passes only if some Ethernet interface already has the same IPv4 address
            // that the setup below would assign. The first match ends both loops.
            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                if (adptConnected)
                {
                    break;
                }
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ipAddress in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (ipAddress.Address.AddressFamily == AddressFamily.InterNetwork && ipAddress.Address.ToString() == "10.168.41.1")
                        {
                            adptConnected = true;
                            Dispatcher.Invoke(() => { SpecsCheck6.Visibility = Visibility.Visible; });
                            break;
                        }
                    }
                }
            }
            // Leaves out adapters by manufacturer, software devices whose PNPDeviceID begins with
            // ROOT, AdapterTypeID 71 and the connection named exactly Wi-Fi; there is no wildcard
            // in that last pattern.
            mos = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter " +
                   "WHERE Manufacturer != 'Microsoft' " +
                   "AND NOT PNPDeviceID LIKE 'ROOT\\\\%' " +
                   "AND AdapterTypeID != 71 " +
                   "AND NOT NetConnectionID LIKE 'Wi-Fi'");
            // Sorted by numeric Index, so the adapter list shows in a stable order.
            managementObjectList = mos.Get().Cast<ManagementObject>().OrderBy(p => Convert.ToUInt32(p.Properties["Index"].Value)).ToList();
            // With no adapter already on the fixed address, the user is asked whether to set one
            // up. Proceed returns true; Skip or Cancel returns false and marks the row with a red
            // X.
            if (!adptConnected)
            {
                Dispatcher.Invoke(() =>
                {
                    SpecsMessage.Text = AllMessage.Text += $"Would you currently like to set up your adapter for CNC use? You may cancel this process at any time.";
                    SkipNICMainButton.Visibility = Visibility.Visible;
                });
                willNICProceed = await NICMenu();
            }
            if (willNICProceed)
            {
                Dispatcher.Invoke(() =>
                {
                    SpecsMessage.Text = AllMessage.Text = "";
                    NICFetchMessage.Visibility = Visibility.Visible;
                    AdapterListView.Visibility = Visibility.Visible;
                });
                string ipAddress = "10.168.41.1";
                string subnetMask = "255.255.255.0";
                string preferredAdapter = "";
                int numAdapter = 0;
                // Queried once per window. A later run that reaches this point reuses the items
                // already in Adapters.
                if (!adaptersChecked)
                {
                    foreach (ManagementObject mo in managementObjectList)
                    {
                        // Name shows the connection name and Description the hardware name. ID is
                        // the DeviceID, which the selection handler later stores in adapterID.
                        NetworkAdapter currentAdapter = new NetworkAdapter()
                        {
                            Name = mo.Properties["NetConnectionID"].Value.ToString(),
                            Description = mo.Properties["Name"].Value.ToString(),
                            ID = Convert.ToInt32(mo.Properties["DeviceID"].Value)
                        };
                        currentAdapter.Address = GetIPAddress(currentAdapter.ID);
                        Dispatcher.Invoke(() =>
                        {
                            Adapters.Add(currentAdapter);
                        });
                    }
                    adaptersChecked = true;
                }
                // Counted from the list itself, so a later run that skips the fill still sees it.
                numAdapter = Adapters.Count;
                Dispatcher.Invoke(() =>
                {
                    NICFetchMessage.Visibility = Visibility.Hidden;
                    SpecsMessage.Text = AllMessage.Text = "";
                });
                Dispatcher.Invoke(() =>
                {
                    ProceedNICMainButton.Content = "Use Selected Adapter";
                    SpecsMessage.Text = AllMessage.Text += "Select the adapter to modify\n";
                    if (numAdapter == 1)
                    {
                        SpecsMessage.Text = AllMessage.Text += "Note: We detected only one adapter, this means you will need to find an alternate method " +
                            "of connecting to the internet (e.g. Wi-Fi) as a board connection requires a dedicated ethernet adapter.\n";
                    }
                    else if (!String.IsNullOrEmpty(preferredAdapter))
                    {
                        SpecsMessage.Text = AllMessage.Text += "We have detected that " + preferredAdapter + " is the ideal adapter to use for this setup\n";
                    }
                });
                // The Proceed button now reads "Use Selected Adapter". A Cancel here returns false
                // and leaves the row as the Cancel handler set it.
                if (await NICMenu())
                {
                    // Keeps prompting while nothing is selected. A Cancel during this loop breaks
                    // out with red X's on both the adapter row and the Run All spec row.
                    while (adapterID == 0)
                    {
                        Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "No adapter selected. Please select an adapter before proceeding"; });
                        if (!await NICMenu())
                        {
                            Dispatcher.Invoke(() =>
                            {
                                SpecsRedX6.Visibility = Visibility.Visible;
                                RunAllRedX1.Visibility = Visibility.Visible;
                            });
                            break;
                        }
                    }
                    if (adapterID != 0)
                    {
                        try
                        {
                            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                                $"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE Index = {adapterID}");

                            // Each matching configuration gets EnableStatic with exactly one
                            // address and one subnet mask.
                            foreach (ManagementObject mo in searcher.Get())
                            {
                                ManagementBaseObject args = mo.GetMethodParameters("EnableStatic");
                                args["IPAddress"] = new string[] { ipAddress };
                                args["SubnetMask"] = new string[] { subnetMask };

                                ManagementBaseObject result = mo.InvokeMethod("EnableStatic", args, null);
                                Dispatcher.Invoke(() => AdapterListView.Visibility = Visibility.Hidden);
                                // ReturnValue is boxed as a uint, so it is unboxed with that type
                                // before the comparison. 0 means the settings were applied.
                                if ((uint)result["ReturnValue"] == 0)
                                {
                                    wasIPSet = true;
                                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "IP address and subnet mask modified successfully\n"; });
                                }
                                else
                                {
                                    Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Failed to modify IP address and subnet mask\n"; });
                                }
                            }
                        }
                        catch (Exception)
                        {
                            Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "An unexpected error occurred"; });
                        }
                        if (wasIPSet)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                SpecsMessage.Text = AllMessage.Text += "NIC Settings Successfully Set. Click 'Finish' to finalize NIC setup";
                                ProceedNICMainButton.Content = "Finish";
                            });
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                            {
                                ProceedNICMainButton.Visibility = Visibility.Hidden;
                                SpecsMessage.Text = AllMessage.Text += "Something went wrong and we were unable to successfully set your NIC settings. Click 'Cancel to return to the rest of the PC check";
                            });
                        }
                        // Waits for Finish after a success, or for Cancel after a failure, before
                        // the NIC controls are hidden below.
                        await NICMenu();
                    }
                    // On success the adapter row gets a check mark. Otherwise the red X set
                    // earlier by Skip or Cancel stays visible.
                    Dispatcher.Invoke(() => { if (wasIPSet) SpecsCheck6.Visibility = Visibility.Visible; else SpecsRedX6.Visibility = Visibility.Visible; });
                }
            }
            // Whatever the NIC path did, the adapter list and NIC buttons are hidden and the
            // adapter row's progress share is added.
            Dispatcher.Invoke(() =>
            {
                SpecsMessage.Text = AllMessage.Text = "";
                AdapterListView.Visibility = Visibility.Hidden;
                ProceedNICMainButton.Visibility = Visibility.Hidden;
                CancelNICMainButton.Visibility = Visibility.Hidden;
                Progress.Value += Progress.Maximum / numTasks;
            });
            // The RAM bands are: 4 GB up to less than 8 GB is a warning with a check mark, less
            // than 4 GB is a failure, and 8 GB or more passes.
            if (totalMemoryGB < 8 && totalMemoryGB >= 4)
            {
                Dispatcher.Invoke(() => { SpecsCheck7.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Warning: We have detected that the amount of available RAM on your device is between 4 and 8 GB. We recommend 8 GB or more, as you may experience unexpected issues with lower amounts. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            else if (totalMemoryGB < 4)
            {
                specStatus = false;
                Dispatcher.Invoke(() => { SpecsRedX7.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = "Error: We have detected that the amount of available RAM on your device is less than 4 GB. The recommended value is 8 GB or greater. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { SpecsMessage.Text = AllMessage.Text = ""; });
            }
            else
            {
                Dispatcher.Invoke(() => { SpecsCheck7.Visibility = Visibility.Visible; });
            }
            // The CPU help link stays available after the run whenever the CPU row has not passed.
            if (!isCPUSufficient)
            {
                Dispatcher.Invoke(() => { OpenPCSpec.Visibility = Visibility.Visible; });
            }
            // specStatus decides the spec row on the Run All tab. A pass also sets wasSpecsRun, so
            // later runs only show the check.
            if (specStatus)
            {
                Dispatcher.Invoke(() => { RunAllCheck1.Visibility = Visibility.Visible; });
                wasSpecsRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX1.Visibility = Visibility.Visible; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
        }

        /// <summary>
        /// A return of -1 from SettingsCall.Admin() counts as success; any other value counts as
        /// failure. The outcome marks both the Run All and Configure rows and adds one progress
        /// share.
        /// </summary>
        private async Task SetAdmin()
        {
            if (SettingsCall.Admin() == -1)
            {
                Dispatcher.Invoke(() => { RunAllCheck2.Visibility = Visibility.Visible; ConfigureCheck1.Visibility = Visibility.Visible; });
                wasAdminRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX2.Visibility = Visibility.Visible; ConfigureRedX1.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = "Error: We were unable to modify the current user's access privilges. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
        }

        /// <summary>
        /// Same pattern as SetAdmin, but here a return of 1 is the success value.
        /// </summary>
        private async Task SetUpdates()
        {
            if (SettingsCall.Update() == 1)
            {
                Dispatcher.Invoke(() => { RunAllCheck3.Visibility = Visibility.Visible; ConfigureCheck2.Visibility = Visibility.Visible; });
                wasUpdatesRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX3.Visibility = Visibility.Visible; ConfigureRedX2.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = "Error: We were unable to check for any available Windows updates. To update your system manually, use the provided link. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
        }

        /// <summary>
        /// The spinners show for the duration of the synchronous SettingsCall.Firewall() call and
        /// are hidden afterwards on either outcome. A return of 1 is success.
        /// </summary>
        private async Task SetFirewall()
        {
            Dispatcher.Invoke(() => { LoadingSpinnerFirewall.Visibility = Visibility.Visible; LoadingSpinnerAllFirewall.Visibility = Visibility.Visible; RunAllSet4Loading.Visibility = Visibility.Visible; FirewallLoading.Visibility = Visibility.Visible; });
            if (SettingsCall.Firewall() == 1)
            {
                Dispatcher.Invoke(() => { RunAllCheck4.Visibility = Visibility.Visible; ConfigureCheck3.Visibility = Visibility.Visible; });
                wasFirewallRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX4.Visibility = Visibility.Visible; ConfigureRedX3.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = "Error: We were unable to access your device's firewall. If you are using a 3rd party firewall, you will have to manually add exceptions for Quatelio software. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => { LoadingSpinnerFirewall.Visibility = Visibility.Hidden; LoadingSpinnerAllFirewall.Visibility = Visibility.Hidden; RunAllSet4Loading.Visibility = Visibility.Hidden; FirewallLoading.Visibility = Visibility.Hidden; });
            Dispatcher.Invoke(() => { Progress.Value += Progress.Maximum / numTasks; });
        }

        /// <summary>
        /// Same pattern as SetUpdates: a return of 1 marks both power rows with a check, and
        /// anything else marks them with red X's and waits on DisplayError.
        /// </summary>
        private async Task SetPower()
        {
            if (SettingsCall.Power() == 1)
            {
                Dispatcher.Invoke(() => { RunAllCheck5.Visibility = Visibility.Visible; ConfigureCheck4.Visibility = Visibility.Visible; });
                wasPowerRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX5.Visibility = Visibility.Visible; ConfigureRedX4.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = "Error: We were unable to access one or more of your device's power settings. To manually change these, go to your device's Control Panel and follow the instructions provided in TB#309 provided by Quatelio. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => Progress.Value += Progress.Maximum / numTasks);
        }

        /// <summary>
        /// Same pattern for the time and region settings, where 1 is the success value.
        /// </summary>
        private async Task SetTimeAndRegion()
        {
            if (SettingsCall.TimeAndRegion() == 1)
            {
                Dispatcher.Invoke(() => { RunAllCheck6.Visibility = Visibility.Visible; ConfigureCheck5.Visibility = Visibility.Visible; });
                wasTimeAndRegionRun = true;
            }
            else
            {
                optionsCompletedSuccessfully = false;
                Dispatcher.Invoke(() => { RunAllRedX6.Visibility = Visibility.Visible; ConfigureRedX5.Visibility = Visibility.Visible; });
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = "Error: We were unable modify the time and region settings of your device. To manually change these, go to your device's Control Panel and follow the instructions provided in TB#309 provided by Quatelio. Click 'Proceed with Remaining Checks' to continue."; });
                await DisplayError();
                Dispatcher.Invoke(() => { ConfigureMessage.Text = AllMessage.Text = ""; });
            }
            Dispatcher.Invoke(() => Progress.Value += Progress.Maximum / numTasks);
        }

        /// <summary>
        /// Covers two rows: the settings call, where 1 is success, and the plugin copy, which is
        /// tried only after the call passes. If the call fails, both rows get red X's without
        /// trying the copy. Either way two progress shares are added.
        /// </summary>
        private async Task SetNotepadExtensions()
        {
            if (SettingsCall.Notepad() == 1)
            {
                Dispatcher.Invoke(() => { RunAllCheck7.Visibility = Visibility.Visible; NotepadCheck1.Visibility = Visibility.Visible; });
                if (NCneticNppSetup())
                {
                    Dispatcher.Invoke(() => { NotepadCheck2.Visibility = Visibility.Visible; RunAllCheck8.Visibility = Visibility.Visible; });
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        NotepadRedX2.Visibility = Visibility.Visible;
                        RunAllRedX8.Visibility = Visibility.Visible;
                        wasNotepadRun = false;
                        // Assigning Text replaces the TextBlock's inline content, so the links
                        // added next sit directly after the message. Clearing Text after the pause
                        // removes them again, which lets the same link objects be added on a later
                        // run.
                        NotepadMessage.Text = AllMessage.Text = "Error: We detected an installation of Notepad++ on your device," +
                        " but were unable to install the NCnetic G&M code editor plugin. Instructions to manually install the plugin can be found here: ";
                        pluginLinkAll.TextDecorations = TextDecorations.Underline;
                        pluginLinkAll.NavigateUri = new Uri("https://ncnetic.com/notepad-gcode-plugin");
                        // The hyperlink objects are fields and are reused across runs. Their
                        // RequestNavigate handlers are attached once, in the constructor.
                        AllMessage.Inlines.Add(pluginLinkAll);
                        pluginLinkNotepad.TextDecorations = TextDecorations.Underline;
                        pluginLinkNotepad.NavigateUri = new Uri("https://ncnetic.com/notepad-gcode-plugin");
                        NotepadMessage.Inlines.Add(pluginLinkNotepad);
                    });
                    await DisplayError();
                    Dispatcher.Invoke(() =>
                    {
                        NotepadMessage.Text = AllMessage.Text = "";
                    });
                }
            }
            else
            {
                notepadStatus = false;
                Dispatcher.Invoke(() => { RunAllRedX7.Visibility = Visibility.Visible; NotepadRedX1.Visibility = Visibility.Visible; });
                // While the error pause lasts, the OpenNP links show and OpenPCAll is hidden.
                // Afterwards the OpenNP links are hidden again.
                Dispatcher.Invoke(() => { OpenPCAll.Visibility = Visibility.Hidden; OpenNPAll.Visibility = Visibility.Visible; OpenNP.Visibility = Visibility.Visible; });
                await DisplayError();
                Dispatcher.Invoke(() => { OpenNPAll.Visibility = Visibility.Hidden; OpenNP.Visibility = Visibility.Hidden; });
                wasNotepadRun = false;
                Dispatcher.Invoke(() => { RunAllRedX8.Visibility = Visibility.Visible; NotepadRedX2.Visibility = Visibility.Visible; });
            }
            // The multiplication applies to the share, (Maximum / numTasks) * 2, because this step
            // covers two rows.
            Dispatcher.Invoke(() => Progress.Value += Progress.Maximum / numTasks * 2);
        }

        /// <summary>
        /// Runs the configuration steps in a fixed order on a pool thread. Each step that passed
        /// before is skipped and only its check marks are shown again, and the third-party firewall
        /// check runs just before the firewall step. UACSettings runs at the end of every call,
        /// whatever the steps returned.
        /// </summary>
        private async Task ExecuteConfiguration()
        {
            await Task.Run(async () =>
            {
                if (!wasAdminRun)
                {
                    await SetAdmin();
                }
                else
                {
                    Dispatcher.Invoke(() => { RunAllCheck2.Visibility = Visibility.Visible; ConfigureCheck1.Visibility = Visibility.Visible; });
                }
                if (!wasUpdatesRun)
                {
                    await SetUpdates();
                }
                else
                {
                    Dispatcher.Invoke(() => { RunAllCheck3.Visibility = Visibility.Visible; ConfigureCheck2.Visibility = Visibility.Visible; });
                }
                if (!was3rdPartyRun)
                {
                    await Check3rdPartyFirewall();
                }
                if (!wasFirewallRun)
                {
                    await SetFirewall();
                }
                else
                {
                    Dispatcher.Invoke(() => { RunAllCheck4.Visibility = Visibility.Visible; ConfigureCheck3.Visibility = Visibility.Visible; });
                }
                if (!wasPowerRun)
                {
                    await SetPower();
                }
                else
                {
                    Dispatcher.Invoke(() => { RunAllCheck5.Visibility = Visibility.Visible; ConfigureCheck4.Visibility = Visibility.Visible; });
                }
                if (!wasTimeAndRegionRun)
                {
                    await SetTimeAndRegion();
                }
                else
                {
                    Dispatcher.Invoke(() => { RunAllCheck6.Visibility = Visibility.Visible; ConfigureCheck5.Visibility = Visibility.Visible; });
                }
                // Runs last, after every step above has finished or been skipped.
                SettingsCall.UACSettings();
            });
        }

        /// <summary>
        /// Replaces each icon with its hover image. VerifyButton has no hover image, so it gets a
        /// black border instead.
        /// </summary>
        private async void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                switch (b.Name)
                {
                    case "ConfigButton":
                        winLogo.Visibility = Visibility.Hidden;
                        winLogoHover.Visibility = Visibility.Visible;
                        break;
                    case "SpecsButton":
                        checkPC.Visibility = Visibility.Hidden;
                        checkPCHover.Visibility = Visibility.Visible;
                        break;
                    case "NotepadButton":
                        notepadLogo.Visibility = Visibility.Hidden;
                        notepadLogoHover.Visibility = Visibility.Visible;
                        break;
                    case "RunAllButton":
                        runAllImage.Visibility = Visibility.Hidden;
                        runAllHover.Visibility = Visibility.Visible;
                        break;
                    case "VerifyButton":
                        VerifyButton.BorderBrush = System.Windows.Media.Brushes.Black;
                        break;
                }
            }
        }

        /// <summary>
        /// Brings back the normal icon, or the white border for VerifyButton, when the pointer
        /// leaves.
        /// </summary>
        private async void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                switch (b.Name)
                {
                    case "ConfigButton":
                        winLogoHover.Visibility = Visibility.Hidden;
                        winLogo.Visibility = Visibility.Visible;
                        break;
                    case "SpecsButton":
                        checkPCHover.Visibility = Visibility.Hidden;
                        checkPC.Visibility = Visibility.Visible;
                        break;
                    case "NotepadButton":
                        notepadLogoHover.Visibility = Visibility.Hidden;
                        notepadLogo.Visibility = Visibility.Visible;
                        break;
                    case "RunAllButton":
                        runAllHover.Visibility = Visibility.Hidden;
                        runAllImage.Visibility = Visibility.Visible;
                        break;
                    case "VerifyButton":
                        VerifyButton.BorderBrush = System.Windows.Media.Brushes.White;
                        break;
                }
            }
        }

        /// <summary>
        /// On press, the hover image is swapped for the click image, and VerifyButton's background
        /// changes to the pressed colour.
        /// </summary>
        private async void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                switch (b.Name)
                {
                    case "ConfigButton":
                        winLogoHover.Visibility = Visibility.Hidden;
                        winLogoClick.Visibility = Visibility.Visible;
                        break;
                    case "SpecsButton":
                        checkPCHover.Visibility = Visibility.Hidden;
                        checkPCClick.Visibility = Visibility.Visible;
                        break;
                    case "NotepadButton":
                        notepadLogoHover.Visibility = Visibility.Hidden;
                        notepadLogoClick.Visibility = Visibility.Visible;
                        break;
                    case "RunAllButton":
                        runAllHover.Visibility = Visibility.Hidden;
                        runAllClick.Visibility = Visibility.Visible;
                        break;
                    case "VerifyButton":
                        VerifyButton.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#0C76EA");
                        break;
                }
            }
        }

        /// <summary>
        /// On release, the hover image returns rather than the normal one, since the pointer is
        /// still over the button.
        /// </summary>
        private async void Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                switch (b.Name)
                {
                    case "ConfigButton":
                        winLogoClick.Visibility = Visibility.Hidden;
                        winLogoHover.Visibility = Visibility.Visible;
                        break;
                    case "SpecsButton":
                        checkPCClick.Visibility = Visibility.Hidden;
                        checkPCHover.Visibility = Visibility.Visible;
                        break;
                    case "NotepadButton":
                        notepadLogoClick.Visibility = Visibility.Hidden;
                        notepadLogoHover.Visibility = Visibility.Visible;
                        break;
                    case "RunAllButton":
                        runAllClick.Visibility = Visibility.Hidden;
                        runAllHover.Visibility = Visibility.Visible;
                        break;
                    case "VerifyButton":
                        VerifyButton.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#EDEDED");
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the Proceed button and waits. ProceedErrorButton_Click hides the button again
        /// after releasing the wait.
        /// </summary>
        private async Task DisplayError()
        {
            Dispatcher.Invoke(() => { ProceedErrorButton.Visibility = Visibility.Visible; });
            // Every wait in the flow shares this single completion source, so an error pause and a
            // NIC menu prompt are released by whichever of the Proceed, Skip or Cancel buttons is
            // clicked first. Each click goes through ReleaseButtonWait, which replaces the source
            // before completing it, or the next await would complete at once.
            await buttonClickedTaskCompletionSource.Task;
        }

        /// <summary>
        /// adapterID is updated only for a non-null selection, so clearing the selection keeps the
        /// previous ID.
        /// </summary>
        private async void AdapterListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NetworkAdapter selectedAdapter = (NetworkAdapter)AdapterListView.SelectedItem;
            if (AdapterListView.SelectedItem != null)
            {
                adapterID = selectedAdapter.ID;
            }
        }

        /// <summary>
        /// Shows Proceed and Cancel and returns the click's result: true from Proceed, false from
        /// Skip or Cancel.
        /// </summary>
        private async Task<bool> NICMenu()
        {
            Dispatcher.Invoke(() => { ProceedNICMainButton.Visibility = Visibility.Visible; CancelNICMainButton.Visibility = Visibility.Visible; });
            return await buttonClickedTaskCompletionSource.Task;
        }

        /// <summary>
        /// Ends the pending DisplayError or NICMenu wait with result. The fresh source is put in
        /// place before the old one is completed, and the waiting step resumes on the pool, not
        /// inside the click handler. So the next prompt waits on the fresh source, and whatever
        /// the handler does after this call runs before that prompt shows its buttons again.
        /// </summary>
        private void ReleaseButtonWait(bool result)
        {
            // Interlocked.Exchange hands back the old source, and only that one is completed. Each
            // source is therefore completed exactly once, and SetResult never meets a finished
            // task.
            System.Threading.Interlocked.Exchange(ref buttonClickedTaskCompletionSource, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously)).SetResult(result);
        }

        /// <summary>
        /// Resumes whichever wait is pending with true, then hides this button.
        /// </summary>
        private async void ProceedErrorButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReleaseButtonWait(true);
            Dispatcher.Invoke(() => { ProceedErrorButton.Visibility = Visibility.Hidden; });
        }

        /// <summary>
        /// The Skip button only makes sense for the first prompt, so any press of Proceed removes
        /// it.
        /// </summary>
        private async void ProceedNICMainButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.Invoke(() => { SkipNICMainButton.Visibility = Visibility.Hidden; });
            // Completes the pending NICMenu wait with true, meaning proceed.
            ReleaseButtonWait(true);
        }

        /// <summary>
        /// Resumes the pending wait with false and marks the adapter row failed. SetSpecs then sees
        /// specStatus false when it grades the Run All spec row.
        /// </summary>
        private async void SkipNICMainButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReleaseButtonWait(false);
            specStatus = false;
            Dispatcher.Invoke(() =>
            {
                ProceedNICMainButton.Visibility = Visibility.Hidden;
                SkipNICMainButton.Visibility = Visibility.Hidden;
                CancelNICMainButton.Visibility = Visibility.Hidden;
                SpecsRedX6.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Click handlers run on the UI thread, so the button visibilities are set directly here.
        /// The adapter list is also hidden, since Cancel can end the adapter selection.
        /// </summary>
        private async void CancelNICMainButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReleaseButtonWait(false);
            ProceedNICMainButton.Visibility = Visibility.Hidden;
            CancelNICMainButton.Visibility = Visibility.Hidden;
            SkipNICMainButton.Visibility = Visibility.Hidden;
            AdapterListView.Visibility = Visibility.Hidden;
            specStatus = false;
            Dispatcher.Invoke(() => { SpecsRedX6.Visibility = Visibility.Visible; });
        }

        /// <summary>
        /// Asks the current process's main window to close when the application exits.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            Process.GetCurrentProcess().CloseMainWindow();
        }

        /// <summary>
        /// Handles the tab buttons (Uid 0 to 3), which only switch grids, reset status flags and
        /// relabel VerifyButton. It also handles the run button (Uid 4), which runs the steps of
        /// the tab chosen last and then fills the progress bar.
        /// </summary>
        private async void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool overallStatus = true;
            OpenPCAll.Visibility = Visibility.Hidden;
            OpenPCSpec.Visibility = Visibility.Hidden;
            OpenNETAll.Visibility = Visibility.Hidden;
            OpenNETSpec.Visibility = Visibility.Hidden;
            OpenUpdateWindowAll.Visibility = Visibility.Hidden;
            OpenUpdateWindowConfig.Visibility = Visibility.Hidden;
            OpenNPAll.Visibility = Visibility.Hidden;
            OpenNP.Visibility = Visibility.Hidden;
            Button clickedButton = sender as Button;
            if (clickedButton != null)
            {
                // Run All resets all three status flags, since it covers specs, configuration and
                // notepad.
                if (clickedButton.Uid == "0")
                {
                    RunAllGrid.Visibility = Visibility.Visible;
                    ConfigureGrid.Visibility = Visibility.Hidden;
                    NotepadGrid.Visibility = Visibility.Hidden;
                    SpecsGrid.Visibility = Visibility.Hidden;
                    buttonID = 0;
                    optionsCompletedSuccessfully = true;
                    notepadStatus = true;
                    specStatus = true;
                    VerifyButton.Width = 392;
                    VerifyButton.Margin = new Thickness(165, 10, 0, 15);
                    VerifyButton.Content = "Click to Run All Windows Setups and PC Checks";
                }
                else if (clickedButton.Uid == "1")
                {
                    RunAllGrid.Visibility = Visibility.Hidden;
                    ConfigureGrid.Visibility = Visibility.Visible;
                    NotepadGrid.Visibility = Visibility.Hidden;
                    SpecsGrid.Visibility = Visibility.Hidden;
                    buttonID = 1;
                    optionsCompletedSuccessfully = true;
                    VerifyButton.Width = 342;
                    VerifyButton.Margin = new Thickness(215, 10, 0, 15);
                    VerifyButton.Content = "Click to Configure Windows for CNC use";
                }
                else if (clickedButton.Uid == "2")
                {
                    RunAllGrid.Visibility = Visibility.Hidden;
                    ConfigureGrid.Visibility = Visibility.Hidden;
                    NotepadGrid.Visibility = Visibility.Visible;
                    SpecsGrid.Visibility = Visibility.Hidden;
                    buttonID = 2;
                    notepadStatus = true;
                    VerifyButton.Width = 342;
                    VerifyButton.Margin = new Thickness(215, 10, 0, 15);
                    VerifyButton.Content = "Click to Configure Notepad++ for CNC use";
                }
                else if (clickedButton.Uid == "3")
                {
                    RunAllGrid.Visibility = Visibility.Hidden;
                    ConfigureGrid.Visibility = Visibility.Hidden;
                    NotepadGrid.Visibility = Visibility.Hidden;
                    SpecsGrid.Visibility = Visibility.Visible;
                    buttonID = 3;
                    specStatus = true;
                    VerifyButton.Width = 355;
                    VerifyButton.Margin = new Thickness(202, 10, 0, 15);
                    VerifyButton.Content = "Click to Check PC Performance Requirements";
                }
                // This is a separate if, not an else-if. Uid 4 is the run button and uses the
                // buttonID left by the last tab click.
                if (clickedButton.Uid == "4")
                {
                    Progress.Value = 0;
                    Finished.Visibility = Visibility.Collapsed;
                    Running.Visibility = Visibility.Collapsed;
                    AllMessage.Text = "";
                    // Both dialogs are created on every press. The restore point dialog is shown
                    // only for tabs 0 and 1, and the TB dialog at most once per window.
                    RestorePointWindow restorePoint = new RestorePointWindow();
                    restorePoint.Owner = this;
                    TBMessage tbMessageWindow = new TBMessage();
                    tbMessageWindow.Owner = this;
                    switch (buttonID)
                    {
                        case 0:
                            restorePoint.ShowDialog();
                            if (restorePointCreated)
                            {
                                // Run All uses 16 shares. With a Maximum of 100, for example, each
                                // step would add 6.25.
                                numTasks = 16;
                                AllMessage.Text = "";
                                RunAllRedX1.Visibility = Visibility.Collapsed;
                                RunAllRedX2.Visibility = Visibility.Collapsed;
                                RunAllRedX3.Visibility = Visibility.Collapsed;
                                RunAllRedX4.Visibility = Visibility.Collapsed;
                                RunAllRedX5.Visibility = Visibility.Collapsed;
                                RunAllRedX6.Visibility = Visibility.Collapsed;
                                RunAllRedX7.Visibility = Visibility.Collapsed;
                                RunAllRedX8.Visibility = Visibility.Collapsed;
                                ConfigureRedX1.Visibility = Visibility.Collapsed;
                                ConfigureRedX2.Visibility = Visibility.Collapsed;
                                ConfigureRedX3.Visibility = Visibility.Collapsed;
                                ConfigureRedX3x.Visibility = Visibility.Collapsed;
                                ConfigureRedX4.Visibility = Visibility.Collapsed;
                                ConfigureRedX5.Visibility = Visibility.Collapsed;
                                SpecsRedX1.Visibility = Visibility.Collapsed;
                                SpecsRedX2.Visibility = Visibility.Collapsed;
                                SpecsRedX3.Visibility = Visibility.Collapsed;
                                SpecsRedX4.Visibility = Visibility.Collapsed;
                                SpecsRedX5.Visibility = Visibility.Collapsed;
                                SpecsRedX6.Visibility = Visibility.Collapsed;
                                SpecsRedX7.Visibility = Visibility.Collapsed;
                                NotepadRedX1.Visibility = Visibility.Collapsed;
                                NotepadRedX2.Visibility = Visibility.Collapsed;
                                RunAllGrid.Visibility = Visibility.Visible;
                                Running.Visibility = Visibility.Visible;
                                // The steps run on a pool thread so the UI stays responsive while
                                // they wait for button clicks. The status flags are reset again at
                                // the start of the task.
                                await Task.Run(async () =>
                                {
                                    optionsCompletedSuccessfully = true;
                                    specStatus = true;
                                    notepadStatus = true;
                                    if (!wasSpecsRun)
                                    {
                                        await SetSpecs();
                                    }
                                    else
                                    {
                                        Dispatcher.Invoke(() => { RunAllCheck1.Visibility = Visibility.Visible; });
                                    }
                                    // Configuration runs after the specs, then the notepad step,
                                    // in this order.
                                    await ExecuteConfiguration();
                                    Dispatcher.Invoke(() => { ConfigureMessage.Text = ""; OpenUpdateWindowConfig.Visibility = Visibility.Visible; });
                                    if (!wasNotepadRun)
                                    {
                                        await SetNotepadExtensions();
                                        NCneticNppSetup();
                                    }
                                    else
                                    {
                                        Dispatcher.Invoke(() => { RunAllCheck7.Visibility = Visibility.Visible; NotepadCheck1.Visibility = Visibility.Visible; });
                                    }
                                });
                                // After the await, execution is back on the UI thread, so these
                                // links are set directly.
                                if (!isCPUSufficient)
                                {
                                    OpenPCAll.Visibility = Visibility.Visible;
                                }
                                if (!isFrameworkSufficient)
                                {
                                    OpenNETAll.Visibility = Visibility.Visible;
                                }
                                OpenUpdateWindowAll.Visibility = Visibility.Visible;
                            }
                            break;
                        case 1:
                            restorePoint.ShowDialog();
                            if (restorePointCreated)
                            {
                                // Configure uses 5 shares. With a Maximum of 100, for example,
                                // each step adds 20.
                                numTasks = 5;
                                ConfigureMessage.Text = "";
                                RunAllRedX2.Visibility = Visibility.Collapsed;
                                RunAllRedX3.Visibility = Visibility.Collapsed;
                                RunAllRedX4.Visibility = Visibility.Collapsed;
                                RunAllRedX5.Visibility = Visibility.Collapsed;
                                RunAllRedX6.Visibility = Visibility.Collapsed;
                                ConfigureRedX1.Visibility = Visibility.Collapsed;
                                ConfigureRedX2.Visibility = Visibility.Collapsed;
                                ConfigureRedX3.Visibility = Visibility.Collapsed;
                                ConfigureRedX3x.Visibility = Visibility.Collapsed;
                                ConfigureRedX4.Visibility = Visibility.Collapsed;
                                ConfigureRedX5.Visibility = Visibility.Collapsed;
                                Running.Visibility = Visibility.Visible;
                                await Task.Run(async () =>
                                {
                                    await ExecuteConfiguration();
                                    Dispatcher.Invoke(() => { OpenUpdateWindowConfig.Visibility = Visibility.Visible; });
                                });
                            }
                            break;
                        // The Notepad and Specs tabs run without asking for a restore point.
                        case 2:
                            numTasks = 7;
                            NotepadMessage.Text = "";
                            RunAllRedX7.Visibility = Visibility.Collapsed;
                            RunAllRedX8.Visibility = Visibility.Collapsed;
                            NotepadRedX1.Visibility = Visibility.Collapsed;
                            NotepadRedX2.Visibility = Visibility.Collapsed;
                            Running.Visibility = Visibility.Visible;
                            await Task.Run(async () =>
                            {
                                if (!wasNotepadRun)
                                {
                                    await SetNotepadExtensions();
                                    NCneticNppSetup();
                                }
                                else
                                {
                                    Dispatcher.Invoke(() => { RunAllCheck7.Visibility = Visibility.Visible; NotepadCheck1.Visibility = Visibility.Visible; });
                                }
                            });
                            break;
                        case 3:
                            numTasks = 10;
                            SpecsMessage.Text = "";
                            RunAllRedX1.Visibility = Visibility.Collapsed;
                            SpecsRedX1.Visibility = Visibility.Collapsed;
                            SpecsRedX2.Visibility = Visibility.Collapsed;
                            SpecsRedX3.Visibility = Visibility.Collapsed;
                            SpecsRedX4.Visibility = Visibility.Collapsed;
                            SpecsRedX5.Visibility = Visibility.Collapsed;
                            SpecsRedX6.Visibility = Visibility.Collapsed;
                            SpecsRedX7.Visibility = Visibility.Collapsed;
                            Running.Visibility = Visibility.Visible;
                            await Task.Run(async () =>
                            {
                                if (!wasSpecsRun)
                                {
                                    await SetSpecs();
                                }
                                else
                                {
                                    Dispatcher.Invoke(() => { RunAllCheck1.Visibility = Visibility.Visible; });
                                }
                            });
                            break;
                    }
                    overallStatus = overallStatus && optionsCompletedSuccessfully;
                    overallStatus = overallStatus && specStatus;
                    overallStatus = overallStatus && notepadStatus;
                    // The bar is topped up to Maximum however many shares were added. For tabs 0
                    // and 1 this needs a restore point, so declining it leaves the bar at 0 and
                    // Finished hidden.
                    if (restorePointCreated || buttonID == 2 || buttonID == 3)
                    {
                        Progress.Value += Progress.Maximum / numTasks;
                        if (Progress.Value != Progress.Maximum)
                        {
                            Progress.Value = Progress.Maximum;
                        }
                        Finished.Visibility = Visibility.Visible;
                        // The TB dialog is shown only after a Run All or Configure run, and only
                        // the first time in the window's lifetime.
                        if (!wasTBMessageDisplayed)
                        {
                            if (buttonID == 0 || buttonID == 1)
                            {
                                tbMessageWindow.ShowDialog();
                                wasTBMessageDisplayed = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
