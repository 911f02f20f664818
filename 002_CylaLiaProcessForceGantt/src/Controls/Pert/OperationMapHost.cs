/*
 * Hosts a WPF operation map inside a Windows Forms user control that is exposed to COM as an
 * ActiveX control, so a native container can show it. The constructor subscribes an assembly
 * resolver and registers a loopback TCP remoting channel. A COM client then calls SetData with a
 * path and XML: SetData sets the resolver path, loads translations and deserializes the
 * operations, then on the UI thread rebuilds the ElementHost with a new WPF control and view model
 * and fills it with converted items. SetLanguage and Authenticate set process-wide static state,
 * and WndProc forwards focus and mouse notifications so the container sees activation. The static
 * register and unregister functions add or remove the registry entries that control containers
 * look for.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Translations;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Gantt.Controls.Pert.View;
using CylaLia.ProcessForce.Gantt.Controls.Pert.ViewModel;
using DlhSoft.Windows.Controls.Licensing;
using DlhSoft.Windows.Data.Licensing;
using DlhSoft.Windows.Controls.Pert.Licensing;

using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    [ComVisible(true)]
    [ProgId(ClassId)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0309DA2C-D380-4F35-9CCE-4BA560BEE39A")]
    public class OperationMapHost : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The ProgId attribute on the class uses this string, so it is the name native hosts
        /// create the control by.
        /// </summary>
        public const string ClassId = "CylaLia.ProcessForce.Gantt.View.OperationMapx64";

        /// <summary>
        /// Rebuilt on each load: BatchTraceabilityHost_Load disposes any previous host before
        /// creating a new one.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost _elementHost;
        /// <summary>
        /// Null until the first load, so reading ViewModel before SetData's queued work has run
        /// throws a NullReferenceException.
        /// </summary>
        private OperationMapControl _wpfControl;

        /// <summary>
        /// Static, so every instance in the process shares the values last passed to Authenticate.
        /// </summary>
        public static string ServerName;
        public static string ServerPassword;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Returns the WPF control's DataContext as a plain object; LoadData casts it with as,
        /// which yields null if the context has another type.
        /// </summary>
        object ViewModel
        {
            get
            {
                return _wpfControl.DataContext;
            }
        }

        public OperationMapHost()
        {
            try
            {
                // Required for Windows Form Designer support
                InitializeComponent();


                // Subscribed each time a control is constructed; the handler itself is a static
                // method on the resolver.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(PF_AssemblyResolver.CurrentDomain_AssemblyResolve);

                var provider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();

                // Low limits which types the binary formatter will deserialize over this channel.
                provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                System.Collections.IDictionary props = new System.Collections.Hashtable();
                // Port 0 lets the system pick a free port.
                props["port"] = 0; //set to 0  
                // A fresh GUID gives each channel its own name, so constructing more than one
                // control does not register two channels under the same name.
                props["name"] = Guid.NewGuid().ToString();
                props["machineName"] = "127.0.0.1";
                // Binding to the loopback address accepts connections only from the local machine.
                props["bindTo"] = "127.0.0.1";

                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(
                    new System.Runtime.Remoting.Channels.Tcp.TcpChannel(props, null, provider), false);
            }
            catch (Exception e)
            {
                // Errors are shown in a message box rather than rethrown, so construction still
                // completes for the COM host.
                System.Windows.Forms.MessageBox.Show(e.Message + Environment.NewLine + e.Source + Environment.NewLine + e.StackTrace);
            }
        }


        /// <summary>
        /// Sets the license on each DlhSoft view and manager type; run on every load, before the
        /// WPF control is created.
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

            ResourceManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            TaskManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            AssignmentManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            PredecessorManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            ScheduleDefinitionManager.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            PertChartView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

            NetworkDiagramView.SetLicense("DLHSOFT_LICENSE_PLACEHOLDER");

        }


        [ComVisible(true)]
        public void SetData(string dll, string xml)
        {
            // Stored on the resolver before its translations are initialized.
            PF_AssemblyResolver.DllPath = dll;
            PF_AssemblyResolver.InitTranslations();
            // Deserialization runs on the calling thread, so malformed XML throws straight back to
            // the COM caller, outside LoadData's handler.
            var data = PertOperationDataCollection.Deserialize(xml);
            // BeginInvoke queues the rebuild and load on the control's UI thread and returns at
            // once; it needs the control's window handle to exist.
            this.BeginInvoke(new Action(() =>
            {
                // Each SetData call rebuilds the host and creates a new empty view model first, so
                // items from an earlier call are discarded.
                BatchTraceabilityHost_Load(null, new EventArgs());
                LoadData(data.Data, data.Source);
            }));

        }

        private void LoadData(OperationData[] data, string source)
        {

            try
            {
                // A null array leaves the freshly created view model empty.
                if (data == null)
                    return;
                // The converter turns the operation records into the Items collection assigned to
                // the view model below.
                var pdc = new PertDataConverter(data);
                pdc.Convert();
                (ViewModel as OperationMapViewModel).Items = pdc.Items;
                (ViewModel as OperationMapViewModel).Source = source;
            }
            catch(Exception ex)
            {
                // Errors go to the core exception handler instead of escaping the queued callback.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }


        [ComVisible(true)]
        public void SetLanguage(string Language)
        {
            try
            {
                // Any failure is swallowed, so the COM caller gets no error for a language that
                // cannot be loaded.
                Translation.LoadMessageTranslations(Language);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called from SetData; no event is wired to it here. It applies licenses, names the
        /// exception log source, sets the translation stream delegate only when none is set yet,
        /// then replaces the hosted WPF control.
        /// </summary>
        private void BatchTraceabilityHost_Load(object sender, EventArgs e)
        {
            try
            {
                DLHLicencesApply();
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.LogName = "CylaLia";
                CylaLia.Core.CoreConfiguration.ExceptaionHandler.SourceName = "CylaLia ProcessForce";

                TranslationStreamDelegate translationStreamDelegate = new TranslationStreamDelegate(GetTranslationResources.TranslationStreamDelegate);
                if (CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker == null)
                {
                    CylaLia.Core.CoreConfiguration.Translations.TranslationPathInvoker = translationStreamDelegate;
                }

                // Removing and disposing the old host keeps repeated SetData calls from stacking
                // hosts in Controls.
                if (_elementHost != null)
                {
                    Controls.Remove(_elementHost);
                    _elementHost.Dispose();
                }

                _elementHost = new System.Windows.Forms.Integration.ElementHost();
                _elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(_elementHost);

                _wpfControl = new OperationMapControl();
                _wpfControl.DataContext = new OperationMapViewModel();


                // Child is assigned last, so the control already has its DataContext when it is
                // hosted.
                _elementHost.Child = _wpfControl;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.ToString());
            }

        }



        [ComVisible(true)]
        public void Authenticate(String name, String password)
        {
            // Kept in the static fields shared by all instances; nothing here checks them.
            ServerName = name;
            ServerPassword = password;
        }




        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // WM_SETFOCUS raises Enter so the control's focus handling runs when the native
            // container focuses it.
            if (m.Msg == NativeConstants.WM_SETFOCUS)
            {
                this.OnEnter(EventArgs.Empty);
            }
            else
                if (m.Msg == NativeConstants.WM_PARENTNOTIFY)
                {

                    // A left or right button press reported through WM_PARENTNOTIFY, for example
                    // on the ElementHost, raises Enter unless focus is already inside the control.
                    if (m.WParam.ToInt32() == NativeConstants.WM_LBUTTONDOWN || m.WParam.ToInt32() == NativeConstants.WM_RBUTTONDOWN)
                    {
                        if (!this.ContainsFocus)
                        {
                            this.OnEnter(EventArgs.Empty);
                        }
                    }
                }
                else if (m.Msg == NativeConstants.WM_DESTROY && !this.IsDisposed && !this.Disposing)
                    this.Dispose();
            // WM_DESTROY disposes the control unless disposal is already under way; every message,
            // handled or not, still reaches the base procedure.
            base.WndProc(ref m);
        }



        /// <summary>
        /// Called during COM registration with a full key path; the HKEY_CLASSES_ROOT prefix is
        /// removed because Registry.ClassesRoot opens paths relative to that root.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterClass(String key)
        {
            // Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open the CLSID\{guid} key for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // And create the 'Control' key - this allows it to show up in
            // the ActiveX control container 
            RegistryKey ctrl = k.CreateSubKey("Control");
            // An empty Control subkey marks the class as an ActiveX control for containers that
            // list insertable controls.
            ctrl.Close();

            // Next create the CodeBase entry - needed if not string named and GACced.
            RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
            // CodeBase records where the assembly is, so COM can load it when it is not in the
            // global assembly cache.
            inprocServer32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
            inprocServer32.Close();

            // Finally close the main key
            k.Close();
        }

        // This function is called when the assembly is unregistered.
        [ComUnregisterFunction()]
        public static void UnregisterClass(String key)
        {
            // Again, strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it

            StringBuilder sb = new StringBuilder(key);
            // Same prefix removal as in RegisterClass.
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open HKCR\CLSID\{guid} for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // Delete the 'Control' key, but don't throw an exception if it does not exist
            k.DeleteSubKey("Control", false);

            // Next open up InprocServer32
            RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);

            // And delete the CodeBase value, again not throwing if missing 
            if (inprocServer32 != null)
            {
                // false suppresses the exception when the value is absent, so unregistering twice
                // does not fail.
                inprocServer32.DeleteValue("CodeBase", false);
                inprocServer32.Close();
            }

            // Finally close the main key
            k.Close();

        }

        /// <summary>
        /// Disposes designer components; Control's own Dispose also disposes child controls such as
        /// the current ElementHost.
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BatchTraceabilityHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BatchTraceabilityHost";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
