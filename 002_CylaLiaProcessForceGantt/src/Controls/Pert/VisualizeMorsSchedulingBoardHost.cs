/*
 * Hosts a WPF relations-map control inside a COM-visible WinForms UserControl so an ActiveX
 * container can embed it. The constructor hooks an assembly resolver and registers a loopback TCP
 * remoting channel. The container then calls SetData with a DLL path and XML: the XML is
 * deserialized on the caller's thread, and the WPF host, view model and data are built on the UI
 * thread through BeginInvoke. SetLanguage and Authenticate set process-wide state, and the static
 * register functions add the COM registry entries that mark the class as a control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Windows.Forms;
using static CylaLia.Core.CoreConfiguration;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Translations;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Gantt.Controls.Pert.ViewModel;
using CylaLia.ProcessForce.Gantt.Controls.Pert.View;
using DlhSoft.Windows.Controls.Licensing;
using DlhSoft.Windows.Data.Licensing;
using DlhSoft.Windows.Controls.Pert.Licensing;
using Microsoft.Win32;
using TranslationStreamDelegate = CylaLia.Core.Translations.TranslationStreamDelegate;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    /// <summary>
    /// The fixed Guid is the CLSID, and AutoDual exposes the public members to both early- and
    /// late-bound COM clients.
    /// </summary>
    [
        Guid("3301204C-2842-4088-9F4A-AEAFEE3D4A49"),
        ComVisible(true),
        ProgId(ClassId),
        ClassInterface(ClassInterfaceType.AutoDual)
    ]
    public class VisualizeMorsSchedulingBoardHost : UserControl
    {
        /// <summary>
        /// Used as the ProgId in the attribute above.
        /// </summary>
        public const string ClassId = "CylaLia.ProcessForce.Gantt.View.VisualizeMorsSchedulingBoardMapx64";
        private System.Windows.Forms.Integration.ElementHost _elementHost;
        private MorRelationsMapControl _wpfControl;
        /// <summary>
        /// Throws NullReferenceException until VisualizeMorsSchedulingBoardHost_Load has created
        /// _wpfControl; LoadData's catch absorbs that case.
        /// </summary>
        private object ViewModel { get { return _wpfControl.DataContext; } }
        /// <summary>
        /// Static, so the values are shared by every instance in the AppDomain and overwritten by
        /// each Authenticate call.
        /// </summary>
        public static string ServerName;
        public static string ServerPassword;
        public VisualizeMorsSchedulingBoardHost()
        {
            try
            {
                InitializeComponent();
                // Each constructed instance adds one more subscription to the same handler.
                AppDomain.CurrentDomain.AssemblyResolve += PF_AssemblyResolver.CurrentDomain_AssemblyResolve;
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // Low limits the binary formatter to deserializing basic remoting types.
                provider.TypeFilterLevel = TypeFilterLevel.Low;
                Hashtable props = new Hashtable();
                // Port 0 lets the OS pick a free port, and the random name keeps a second instance
                // from failing RegisterChannel with a duplicate channel name.
                props["port"] = 0;
                props["name"] = Guid.NewGuid().ToString();
                props["machineName"] = "127.0.0.1";  // this ensures it listens on IPv4            
                TcpChannel channel = new TcpChannel(
                    props,
                    null,
                    provider);

                ChannelServices.RegisterChannel(channel, false);
            }
            catch (Exception ex)
            {
                // Construction errors are only shown; the control still exists, and later calls
                // meet whatever state was reached.
                MessageBox.Show(ex.Message + Environment.NewLine + ex.Source + Environment.NewLine + ex.StackTrace);
            }
        }

        #region "DLH licences"

        /// <summary>
        /// Registers keys for the DlhSoft control, data and Pert libraries; it runs on every Load
        /// call, before the WPF control is created.
        /// </summary>
        private static void DLHLicencesApply()
        {
            GanttChartTaskListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            GanttChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            LoadChartResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            LoadChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ResourceGanttChartViewBase.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ScheduleChartResourceListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ScheduleChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ScheduleDefinitionView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            TaskGanttChartViewBase.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            TaskListView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            // DlhSoft.Windows.Data library license.
            ResourceManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            TaskManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            AssignmentManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            PredecessorManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            ScheduleDefinitionManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            // DlhSoft.Windows.Controls.Pert library license.
            PertChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
            NetworkDiagramView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");
        }

        #endregion

        [ComVisible(true)]
        public void SetData(string dll, string xml)
        {
            // The path is set before InitTranslations and Deserialize so the resolver can find
            // dependent assemblies they load.
            PF_AssemblyResolver.DllPath = dll; 
            PF_AssemblyResolver.InitTranslations();
            // Runs on the COM caller's thread and is not caught, so bad XML fails back to the
            // caller.
            PertMorRelationDataCollection pertData = PertMorRelationDataCollection.Deserialize(xml);
            // BeginInvoke needs the window handle to exist, otherwise it throws
            // InvalidOperationException.
            BeginInvoke(new Action(() =>
            {
                // Load is called directly because InitializeComponent subscribes no Load handler;
                // repeat calls reuse the existing host.
                VisualizeMorsSchedulingBoardHost_Load(null, new EventArgs());
                LoadData(pertData.Data, pertData.Source);
            }));
        }

        private void LoadData(MORRelationData[] data, string source)
        {
            try
            {
                // Null data leaves the items already in the view model unchanged.
                if (data == null)
                {
                    return;
                }
                // Convert must run before Items is read, since it fills Items from data.
                PertDataConverter converter = new PertDataConverter(data);
                converter.Convert();
                (ViewModel as MorRelationsMapViewModel).Items = converter.Items;
                (ViewModel as MorRelationsMapViewModel).Source = source;
            }
            catch (Exception ex)
            {
                // Errors, including a null ViewModel, go to the shared handler instead of the COM
                // caller.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [ComVisible(true)]
        public void SetLanguage(string Language)
        {
            try
            {
                // Failures are swallowed, leaving previously loaded translations in effect.
                Translation.LoadMessageTranslations(Language);
            }
            catch 
            {
            }
        }

        private void VisualizeMorsSchedulingBoardHost_Load(object sender, EventArgs e)
        {
            try
            {
                DLHLicencesApply();
                // Log names are set before any later step can report an error.
                ExceptaionHandler.LogName = "CylaLia";
                ExceptaionHandler.SourceName = "CylaLia ProcessForce";
                TranslationStreamDelegate tfn = GetTranslationResources.TranslationStreamDelegate;
                // An invoker installed earlier by other code is kept; this one is only a fallback.
                if (CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker == null)
                {
                    CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker = tfn;
                }
                // Licences and translation setup above run on every call, but the WPF host is
                // built once.
                if (_elementHost != null)
                {
                    return;
                }
                _elementHost = new System.Windows.Forms.Integration.ElementHost();
                _elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
                this.Controls.Add(_elementHost);
                _wpfControl = new MorRelationsMapControl();
                // The view model is attached before the control goes into the host, so ViewModel
                // never returns null after this point.
                _wpfControl.DataContext = new MorRelationsMapViewModel();
                _elementHost.Child = _wpfControl;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        [ComVisible(true)]
        public void Authenticate(string name, string password)
        {
            ServerName = name;
            ServerPassword = password;
        }

        #region ActiveX Focus Support

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // WM_SETFOCUS: the native container can focus the window without WinForms noticing, so
            // OnEnter is raised by hand.
            if (m.Msg == 7)
            {
                OnEnter(EventArgs.Empty);
            }
            else if (m.Msg == 528)
            {
                // WM_PARENTNOTIFY for a left or right button press in a child window raises
                // OnEnter when focus is not already inside.
                if (m.WParam.ToInt32() == 513 || m.WParam.ToInt32() == 516)
                {
                    if (!this.ContainsFocus)
                    {
                        OnEnter(EventArgs.Empty);
                    }
                }
            }
            else
            {
                // WM_DESTROY disposes the control; the guard stops a second Dispose once it is
                // under way.
                if (m.Msg == 0x0002)
                {
                    if (!this.IsDisposed && !this.Disposing)
                    {
                        this.Dispose();
                    }
                }
            }
            // Every message still reaches the base handler after the custom handling.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Called by COM registration with a key such as HKEY_CLASSES_ROOT\CLSID\{guid}; the prefix
        /// is stripped so it opens relative to ClassesRoot.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            //open the CLSID\{guid} key for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            //add the Control key
            k.CreateSubKey("Control").Close();
            
            //and a subkey named InprocServer32
            RegistryKey ips32 = k.OpenSubKey("InprocServer32", true);

            // CodeBase lets COM load the assembly from its file location instead of the GAC.
            ips32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);

            ips32.Close();

            //close the key
            k.Close();
        }

        /// <summary>
        /// Reverses RegisterClass; missing subkeys and values are tolerated.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            //open the CLSID\{guid} key for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            //delete the 'Control' key, but don't throw an exception if it does not exist
            k.DeleteSubKey("Control", false);

            //open the InprocServer32 subkey
            RegistryKey ips32 = k.OpenSubKey("InprocServer32", true);

            //delete the value
            if (ips32 != null)
            {
                // False means no exception when the value is absent.
                ips32.DeleteValue("CodeBase", false);
                ips32.Close();
            }

            //close the key
            k.Close();
        }

        #endregion

        /// <summary>
        /// Only components is released here; the WPF host goes with the Controls collection through
        /// the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Stays null because InitializeComponent creates no components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets only scaling and name; the hosted WPF content is built in
        /// VisualizeMorsSchedulingBoardHost_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VisualizeMorsSchedulingBoardHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VisualizeMorsSchedulingBoardHost";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
