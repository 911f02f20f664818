using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Startup
{
    /// <summary>
    /// The add-on's entry point: the ERP client starts this exe.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The connection string used when the client passes none (a start from the development
        /// environment); the client in this repo (the stand-in) takes any string.
        /// </summary>
        private const string DevelopmentConnectionString = "development";

        [STAThread]
        private static int Main(string[] args)
        {
            string connectionString = args.Length > 0 ? args[0] : DevelopmentConnectionString;

            SAPbouiCOM.SboGuiApi guiApi = new SAPbouiCOM.SboGuiApi();
            guiApi.Connect(connectionString);
            SAPbouiCOM.Application application = guiApi.GetApplication(-1);
            SAPbobsCOM.Company company = (SAPbobsCOM.Company)application.Company.GetDICompany();
            ConnectionHolder.Initialize(application, company);

            // The hosted views (Gantt, diagrams) talk back to the add-on over this server's pipe.
            ConnectionHolder.EventServer = new CylaLia.Core.UI.PipeEvents.Server.EventServer(
                "ProcessForce_" + System.Diagnostics.Process.GetCurrentProcess().Id, Guid.NewGuid().ToString("N"));
            var ganttEvents = new CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttXControlEventHandler();
            ConnectionHolder.EventServer.MessageReceived += ganttEvents.MessageRecived;
            ConnectionHolder.EventServer.ResponseMessageReceived += ganttEvents.ResponseMessageRecived;
            ConnectionHolder.EventServer.Start();

            new ProcessForceUIInitializer().Initialize();

            // The client's events reach the add-on through this thread's message loop until the
            // client quits (the shutdown event ends the loop).
            System.Windows.Forms.Application.Run();
            return 0;
        }
    }
}
