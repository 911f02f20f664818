/*
 * Hosts the WPF ExtendedGantt inside a COM-visible Windows Forms control. The constructor
 * registers a loopback .NET Remoting TCP channel and puts the Gantt in an ElementHost that fills
 * the control. RegisterControl stores a pipe name and a password. A later mouse click uses them to
 * open that named pipe, send the password and then a message asking for a response, and read the
 * reply. The static registration methods add or remove the registry entries that mark the class as
 * an ActiveX control and record its assembly location.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using Microsoft.Win32;
using System;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CylaLia.Core.UI.PipeEvents;
using Message = CylaLia.Core.UI.PipeEvents.Message;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// The fixed GUID and the ProgId ClasUID identify the class to COM. AutoDual exposes its public
    /// members through a dual class interface.
    /// </summary>
    [Guid("01D7974B-41BB-48BD-9452-8216F8CEE0E6")]
    [ProgId(ClasUID)]
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class TestHostControl : UserControl
    {
        private ExtendedGantt gantcontrol;
        private ElementHost _elementHost;
        private string serverName;
        private string Password;
        public const string ClasUID = "test_control_gant";
        private System.ComponentModel.IContainer components;
        public TestHostControl()
        {
            InitializeComponent();
            // TypeFilterLevel.Low sets the binary formatter's deserialization level for calls
            // arriving on this channel.
            var sProv = new BinaryServerFormatterSinkProvider()
            {
                TypeFilterLevel = TypeFilterLevel.Low
            };
            // Port 0 lets the system pick a free port. The random GUID gives each instance its own
            // channel name, so a second construction does not clash with one already registered.
            // Both address entries keep the channel on loopback.
            var properties = new System.Collections.Hashtable
            {
                ["port"] = 0,
                ["name"] = Guid.NewGuid().ToString(),
                ["machineName"] = "127.0.0.1",
                ["bindTo"] = "127.0.0.1"
            };
            var chnl = new TcpChannel(properties, null, sProv);
            // The false argument registers the channel without security.
            ChannelServices.RegisterChannel(chnl, false);
            gantcontrol = new ExtendedGantt();
            _elementHost = new ElementHost
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(_elementHost);
            _elementHost.Child = gantcontrol;
        }

        [ComVisible(true)]
        public void LoadData(SchedulingDataPackage package)
        {
           
        }
        [ComVisible(true)]
        public void RegisterControl(string servername, string password)
        {
            this.serverName = servername;
            this.Password = password;
        }

        [ComRegisterFunction()]
        public static void RegisterClass(string key)
        {
            // The key arrives as a full HKEY_CLASSES_ROOT path, but
            // Registry.ClassesRoot.OpenSubKey expects a path relative to that hive, so the prefix
            // is stripped.
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            // The empty Control subkey marks the class as an ActiveX control. CodeBase lets the
            // assembly be located by its file path.
            regKey.CreateSubKey("Control").Close();
            RegistryKey ctrl = regKey.OpenSubKey("InprocServer32", true);
            ctrl.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
            ctrl.Close();
            regKey.Close();
        }

        [ComUnregisterFunction()]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);            
            // Passing false makes each delete do nothing, instead of throwing, when the subkey or
            // value is already gone.
            regKey.DeleteSubKey("Control", false);
            RegistryKey ctrl = regKey.OpenSubKey("InprocServer32", true);
            ctrl.DeleteValue("CodeBase", false);
            ctrl.Close();
            regKey.Close();
        }

        private void TestHostControl_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                this.Send();
            }
            catch (Exception)
            {
                // The click is ignored when the message cannot be sent.
            }
        }

        private void Send()
        {
            try
            {
                var reply = new Message();
                reply.WaitForResponse = true;
                // The pipe is on the local machine ('.') and named by RegisterControl.
                // Identification level lets the server identify this client but not impersonate
                // it.
                using (var pipeStream = new NamedPipeClientStream(
               ".",
               this.serverName,
               PipeDirection.InOut,
               PipeOptions.None,
               System.Security.Principal.TokenImpersonationLevel.Identification))
                {
                    // Connect throws if no server accepts within 2000 ms; the catch below wraps
                    // that exception.
                    pipeStream.Connect(2000);
                    var welcomeMessage = new Message();
                    // Wire order: the password message first, then the request with
                    // WaitForResponse set, each drained before the next write, and finally a
                    // Response read back.
                    welcomeMessage.MessageText = this.Password;
                    welcomeMessage.Serialize(pipeStream);
                    pipeStream.WaitForPipeDrain();

                    reply.Serialize(pipeStream);
                    pipeStream.WaitForPipeDrain();
                    var result = Response.Deserialize(pipeStream);
                    pipeStream.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Message send failed", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "TestHostControl";
            this.MouseClick += new MouseEventHandler(this.TestHostControl_MouseClick);
            this.ResumeLayout(false);
        }
    }
}
