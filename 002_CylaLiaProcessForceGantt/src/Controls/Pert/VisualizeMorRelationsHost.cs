/*
 * Wraps a WPF relations-map view in a COM-visible Windows Forms control. The constructor hooks an
 * assembly resolver and registers a loopback TCP remoting channel. SetData points the resolver at
 * a DLL path and deserializes the XML. It then queues work on the UI thread that builds the hosted
 * WPF control on first use and converts the relation rows into view-model items. Static register
 * and unregister methods edit the class's registry entries so COM hosts can find and embed the
 * control.
 */
using CylaLia.ProcessForce.API.UI.Translations;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Gantt.Controls.Pert.View;
using CylaLia.ProcessForce.Gantt.Controls.Pert.ViewModel;
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using DlhSoft.Windows.Controls.Licensing;

using DlhSoft.Windows.Data.Licensing; 

using DlhSoft.Windows.Controls.Pert.Licensing;


namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    /// <summary>
    /// AutoDual exposes the public members to COM clients through a generated dual interface, and
    /// the ProgId comes from ClassId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId(VisualizeMorRelationsHost.ClassId)]
    [Guid("FBF9469B-4B26-4942-A4EF-801C3A5A6522")]
    public class VisualizeMorRelationsHost : UserControl
    {
        public const string ClassId = "CylaLia.ProcessForce.Gantt.View.VisualizeMorRelationsMapx64";

        private const string DlhSoftLicense = "DLHSOFT_LICENSE_PLACEHOLDER";

        /// <summary>
        /// Both stay null until VisualizeMorRelationsHost_Load runs.
        /// </summary>
        ElementHost _elementHost;
        MorRelationsMapControl _wpfControl;
        /// <summary>
        /// Reads DataContext directly, so it throws while _wpfControl is still null; LoadData
        /// depends on SetData creating the control first.
        /// </summary>
        object ViewModel { get { return _wpfControl.DataContext; } }

        /// <summary>
        /// Static, so every instance in the process shares the last values passed to Authenticate.
        /// </summary>
        public static string ServerName;
        public static string ServerPassword;

        public VisualizeMorRelationsHost()
        {
            try
            {
                InitializeComponent();

                // Each constructed instance adds one more handler to the AppDomain event.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(PF_AssemblyResolver.CurrentDomain_AssemblyResolve);
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                System.Collections.IDictionary props = new System.Collections.Hashtable();
                // Port 0 lets the OS choose a free port, and a fresh GUID name keeps a second
                // instance's RegisterChannel call from clashing with an already registered channel
                // name.
                props["port"] = 0;
                props["name"] = Guid.NewGuid().ToString();
                props["machineName"] = "127.0.0.1";
                props["bindTo"] = "127.0.0.1";

                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
            }
            catch (Exception exc) { MessageBox.Show($"{exc.Message}{Environment.NewLine}{exc.Source}{Environment.NewLine}{exc.StackTrace}"); }
        }

        /// <summary>
        /// Passes the same license string to every charting view and manager type; Load calls it
        /// before the WPF control is created.
        /// </summary>
        private static void DLHLicencesApply()
        {
            GanttChartTaskListView.SetLicense(DlhSoftLicense);
            GanttChartView.SetLicense(DlhSoftLicense);
            LoadChartResourceListView.SetLicense(DlhSoftLicense);
            LoadChartView.SetLicense(DlhSoftLicense);
            ResourceGanttChartViewBase.SetLicense(DlhSoftLicense);
            ResourceListView.SetLicense(DlhSoftLicense);
            ScheduleChartResourceListView.SetLicense(DlhSoftLicense);
            ScheduleChartView.SetLicense(DlhSoftLicense);
            ScheduleDefinitionView.SetLicense(DlhSoftLicense);
            TaskGanttChartViewBase.SetLicense(DlhSoftLicense);
            TaskListView.SetLicense(DlhSoftLicense);
            ResourceManager.SetLicense(DlhSoftLicense);
            TaskManager.SetLicense(DlhSoftLicense);
            AssignmentManager.SetLicense(DlhSoftLicense);
            PredecessorManager.SetLicense(DlhSoftLicense);
            ScheduleDefinitionManager.SetLicense(DlhSoftLicense);
            PertChartView.SetLicense(DlhSoftLicense);
            NetworkDiagramView.SetLicense(DlhSoftLicense);
        }

        [ComVisible(true)]
        public void SetData(string dll, string xml)
        {
            // The resolver path and translations are set before Deserialize runs on the calling
            // thread.
            PF_AssemblyResolver.DllPath = dll;
            PF_AssemblyResolver.InitTranslations();

            var data = PertMorRelationDataCollection.Deserialize(xml);

            // BeginInvoke queues the work on the control's UI thread and returns at once, so
            // SetData returns before the view is built or filled.
            this.BeginInvoke(() =>
            {
                // The load handler is called directly here if the WPF control is missing.
                if (_wpfControl == null)
                    VisualizeMorRelationsHost_Load(null, new EventArgs());
                LoadData(data.Data, data.Source);
            });
        }

        void LoadData(MORRelationData[] data, string source)
        {
            try
            {
                // Null data returns early and leaves the current items and source unchanged.
                if (data == null)
                    return;
                // The converter turns the relation rows into items, which then replace the view
                // model's Items, with Source set alongside.
                PertDataConverter converter = new PertDataConverter(data);
                converter.Convert();

                (ViewModel as MorRelationsMapViewModel).Items = converter.Items;
                (ViewModel as MorRelationsMapViewModel).Source = source;
            }
            catch (Exception e)
            {
                // Errors are registered rather than thrown, since this runs inside the queued UI
                // callback.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        [ComVisible(true)]
        public void SetLanguage(string Language)
        {
            try
            {
                // Any failure while loading the language is swallowed, so the COM caller never
                // sees an exception.
                CylaLia.Core.Translations.Translation.LoadMessageTranslations(Language);
            }
            catch (Exception)
            {
            }
        }

        private void VisualizeMorRelationsHost_Load(object sender, EventArgs e)
        {
            try
            {
                DLHLicencesApply();

                // The log and source names are set on the core exception handler that LoadData
                // reports to.
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.LogName = "CylaLia";
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.SourceName = "CylaLia ProcessForce";
                CylaLia.Core.Translations.TranslationStreamDelegate translationPath = GetTranslationResources.TranslationStreamDelegate;
                // An invoker that is already configured is kept.
                if (CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker == null)
                    CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker = translationPath;


                // The ElementHost fills the control, and the WPF control gets a new view model as
                // DataContext, which the ViewModel property casts back.
                _elementHost = new ElementHost();
                _elementHost.Dock = DockStyle.Fill;
                this.Controls.Add(_elementHost);
                _wpfControl = new MorRelationsMapControl();
                _wpfControl.DataContext = new MorRelationsMapViewModel();
                _elementHost.Child = _wpfControl;

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        [ComVisible(true)]
        public void Authenticate(string name, string password)
        {
            ServerName = name;
            ServerPassword = password;
        }


        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // WM_SETFOCUS raises Enter. A left or right button press reported through
            // WM_PARENTNOTIFY raises Enter only when focus isn't already inside. WM_DESTROY
            // disposes the control unless disposal has already started. The base handler runs for
            // every message.
            if (m.Msg == (int)WM.WM_SETFOCUS)   //WM_SETFOCUS = 7
                OnEnter(EventArgs.Empty);
            else if (m.Msg == (int)WM.WM_PARENTNOTIFY  //WM_PARENTNOTIFY = 528
                && (m.WParam.ToInt32() == (int)WM.WM_LBUTTONDOWN || m.WParam.ToInt32() == (int)WM.WM_RBUTTONDOWN))
            {
                if (!ContainsFocus)
                    OnEnter(EventArgs.Empty);
            }
            else if (m.Msg == (int)WM.WM_DESTROY && !IsDisposed && !Disposing)
                Dispose();
            base.WndProc(ref m);
        }

        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            // The key arrives with a HKEY_CLASSES_ROOT prefix, which is removed so it can be
            // opened under Registry.ClassesRoot.
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            // Creates the Control subkey and sets CodeBase under InprocServer32 to the executing
            // assembly's location; a missing key makes OpenSubKey return null and the next call
            // throw.
            k.CreateSubKey("Control").Close();
            RegistryKey ctrl = k.OpenSubKey("InprocServer32", true);
            ctrl.SetValue("CodeBase", System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            ctrl.Close();
            k.Close();
        }

        [ComUnregisterFunction]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            // Passing false lets a missing Control subkey or CodeBase value go without an
            // exception. The null checks cover a missing InprocServer32 key, but k itself is not
            // checked.
            k.DeleteSubKey("Control", false);
            RegistryKey ctrl = k.OpenSubKey("InprocServer32", true);
            ctrl?.DeleteValue("CodeBase", false);
            ctrl?.Close();
            k.Close();
        }

        /// <summary>
        /// Disposes the components container when one exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private IContainer components;
        /// <summary>
        /// Sets font-based autoscaling and the control name, with layout suspended during the
        /// changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VisualizeMorRelationsHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VisualizeMorRelationsHost";
            this.ResumeLayout(false);

        }
    }
}
