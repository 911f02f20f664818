/*
 * Wraps a WPF batch traceability view in a COM-visible WinForms user control so that an ActiveX
 * container can host it. The constructor hooks the assembly resolver and registers a loopback TCP
 * remoting channel. The container then calls Authenticate, which stores connection details in
 * static fields, and SetData, which passes a resolver path and an XML payload. SetData
 * deserializes the payload and queues work on the UI thread: the load routine applies component
 * licenses, configures logging and translations, and builds the WPF view, then LoadData converts
 * the records into view-model items. WndProc maps native focus and destroy messages onto WinForms
 * behaviour, and the static functions add and remove the ActiveX registry keys.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    [ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("CylaLia.ProcessForce.Gantt.View.BatchTraceability_13_x64")]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("0CD70BE8-91F4-4C77-A1D5-25007BE1835D")]
    public partial class BatchTraceabilityHost : UserControl
    {
        /// <summary>
        /// Matches the ProgId attribute value; keep the two identical if either changes.
        /// </summary>
        public const string ClassId = "CylaLia.ProcessForce.Gantt.View.BatchTraceability_13_x64";

        /// <summary>
        /// Both fields stay null until BatchTraceabilityHost_Load runs, which happens only through
        /// SetData.
        /// </summary>
        System.Windows.Forms.Integration.ElementHost _elementHost;
        Controls.Pert.View.BatchTraceabilityControl _wpfControl;
        /// <summary>
        /// Throws a NullReferenceException if read before _wpfControl exists, so LoadData checks
        /// for that first.
        /// </summary>
        object ViewModel
        {
            get { return _wpfControl.DataContext; }
        }

        /// <summary>
        /// Static, so a value stored through one instance is seen by every instance in the
        /// AppDomain.
        /// </summary>
        public static string ServerName = null;
        public static string ServerPassword = null;

        public BatchTraceabilityHost()
        {
            try
            {
                InitializeComponent();

                // The handler is subscribed on every construction, so each instance adds one more
                // handler to the AppDomain event.
                AppDomain.CurrentDomain.AssemblyResolve += PF_AssemblyResolver.CurrentDomain_AssemblyResolve;

                System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider serverProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                // The Low filter level restricts which types the binary formatter will deserialize
                // from incoming remoting calls.
                serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                System.Collections.Hashtable properties = new System.Collections.Hashtable();
                // Port 0 lets the OS choose a free port. A fresh GUID name is used because
                // RegisterChannel throws on a duplicate channel name, and several instances may
                // register in one AppDomain.
                properties["port"] = 0;
                properties["name"] = Guid.NewGuid().ToString();
                properties["machineName"] = "127.0.0.1";
                // With both values set to loopback, the channel listens and advertises only on the
                // local interface.
                properties["bindTo"] = "127.0.0.1";
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Tcp.TcpChannel(properties, null, serverProvider), false);
            }
            catch (Exception e)
            {
                // Errors are shown, not rethrown, so construction completes even if channel
                // registration fails.
                MessageBox.Show(e.Message + Environment.NewLine + e.Source + Environment.NewLine + e.StackTrace);
            }
        }
        private static void DLHLicencesApply()
        {
            // Every DlhSoft component type gets its license here, before the load routine creates
            // any of those controls.
            DlhSoft.Windows.Controls.Licensing.GanttChartTaskListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.GanttChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.LoadChartResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.LoadChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.ResourceGanttChartViewBase.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.ResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.ScheduleChartResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.ScheduleChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.ScheduleDefinitionView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.TaskGanttChartViewBase.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Licensing.TaskListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Data.Licensing.ResourceManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Data.Licensing.TaskManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Data.Licensing.AssignmentManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Data.Licensing.PredecessorManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Data.Licensing.ScheduleDefinitionManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Pert.Licensing.PertChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            DlhSoft.Windows.Controls.Pert.Licensing.NetworkDiagramView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
        }

        [ComVisible(true)]
        public void SetData(string dll, string xml)
        {
            // The resolver path, the translations and the XML deserialization all run on the
            // caller's thread. Only view construction and data binding are queued to the UI
            // thread.
            PF_AssemblyResolver.DllPath = dll;
            PF_AssemblyResolver.InitTranslations();
            var pertDataCollection = Model.PertDataCollection.Deserialize(xml);
            // BeginInvoke needs a created window handle and returns at once, so SetData returns
            // before any data is shown. The load routine runs first because LoadData does nothing
            // while _wpfControl is null. Each call adds a new ElementHost and an empty view model
            // before binding the data.
            this.BeginInvoke(() =>
            {
                BatchTraceabilityHost_Load(null, new EventArgs());
                LoadData(pertDataCollection.Data);
            });
        }
        void LoadData(Controls.Pert.Model.PertData[] data)
        {
            // A payload with no Data array, or a call made before the view exists, is ignored
            // without error.
            if (data == null || _wpfControl == null)
                return;
            // Convert must run before Items is read; its result replaces the whole Items
            // collection on the view model.
            Logic.PertDataConverter converter = new Logic.PertDataConverter(data);
            converter.Convert();
            (ViewModel as Controls.Pert.ViewModel.PertViewModel).Items = converter.Items;
        }
        private void BatchTraceabilityHost_Load(object sender, EventArgs e)
        {
            try
            {
                DLHLicencesApply();
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.LogName = "CylaLia";
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.SourceName = "CylaLia ProcessForce";

                CylaLia.Core.Translations.TranslationStreamDelegate tran = new CylaLia.Core.Translations.TranslationStreamDelegate(API.UI.Translations.GetTranslationResources.TranslationStreamDelegate);
                // The delegate is installed only if none is set, so an invoker configured earlier
                // is kept.
                if (CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker == null)
                    CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker = tran;

                _elementHost = new System.Windows.Forms.Integration.ElementHost();
                _elementHost.Dock = DockStyle.Fill;
                // The host is docked and added to Controls before it receives its WPF child.
                Controls.Add(_elementHost);

                _wpfControl = new Controls.Pert.View.BatchTraceabilityControl();
                _wpfControl.DataContext = new Controls.Pert.ViewModel.PertViewModel();

                _elementHost.Child = _wpfControl;
            }
            catch (Exception ex) { MessageBox.Show(ex.ToString()); }
        }

        // Set connection information
        [ComVisible(true)]
        public void Authenticate(string name, string password)
        {
            // Values are stored as given, replacing those from any earlier call.
            ServerName = name;
            ServerPassword = password;
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Native focus arriving at the window raises Enter directly.
            if (m.Msg == 0x0007/*WM_SETFOCUS*/)
                this.OnEnter(EventArgs.Empty);
            else if (m.Msg == 0x0210/*WM_PARENTNOTIFY*/ && (m.WParam.ToInt32() == 513 || m.WParam.ToInt32() == 516/*WM_LBUTTONDOWN, WM_RBUTTONDOWN*/))
            {
                // A left (513) or right (516) button-down reported from a child window raises
                // Enter only when focus is not already inside this control. This way a click in
                // the hosted WPF content still counts as entering it.
                if (!this.ContainsFocus)
                    this.OnEnter(EventArgs.Empty);
            }
            else if (m.Msg == 0x0002/*WM_DESTROY*/ && !this.IsDisposed && !this.Disposing)
                // Dispose the control explicitly once its window is destroyed.
                this.Dispose();

            // Every message, including the ones handled above, still reaches the base WndProc.
            base.WndProc(ref m);
        }

        #region COM Registration Functions
        /// <summary>
        /// Runs during COM registration with a key of the form HKEY_CLASSES_ROOT\CLSID\{guid}.
        /// OpenSubKey returns null for a missing key, and the calls made on that result would then
        /// throw.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterClass(string key)
        {
            // Strip off HKEY_CLASSES_ROOT\ from the passed key as it is not needed
            System.Text.StringBuilder sb = new System.Text.StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open the CLSID\{guid} key for write access
            Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // And create the 'Control' key - this allows it to show up in
            // the ActiveX control container 
            Microsoft.Win32.RegistryKey ctrl = k.CreateSubKey("Control");
            ctrl.Close();

            // Next create the CodeBase entry - needed if not strong named and GACced.
            Microsoft.Win32.RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
            // CodeBase is the executing assembly's file URI, which tells COM where to load the
            // assembly from.
            inprocServer32.SetValue("CodeBase", System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            inprocServer32.Close();

            // Finally close the main key 
            k.Close();
        }

        /// <summary>
        /// Runs during COM unregistration and receives the same key form as RegisterClass.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterClass(string key)
        {
            // Strip off HKEY_CLASSES_ROOT\ from the passed key as it is not needed
            System.Text.StringBuilder sb = new System.Text.StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open HKCR\CLSID\{guid} for write access
            Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // Delete the 'Control' key, but don't throw an exception if it does not exist
            k.DeleteSubKey("Control", false);

            // Next open up InprocServer32
            k.OpenSubKey("InprocServer32", true);

            // And delete the CodeBase key, again not throwing if missing 
            k.DeleteSubKey("CodeBase", false);

            // Finally close the main key
            k.Close();
        }
        #endregion
    }
}
