/*
 * Opens the Gantt chart form. It binds the form's ActiveX item to the Gantt control, gathers
 * display, column, resource and scheduling settings into a GantControlParameters object, and hands
 * them to the control on a background thread. InitializeForm fills the parameters that can be read
 * at once. A new thread then loads the scheduling package for the form and calls
 * SendDataToGantControls, which pushes everything into the control in a fixed order that ends with
 * the data and the planning board. Several of the private readers query @DORBEFEN_CONFIG or the
 * per-user @DORBEFEN_OUST table and return an empty string when no record exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CylaLia.Core.Configuration;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;
using CylaLia.ProcessForce.Gantt.NEW.Serialize;
using CylaLia.ProcessForce.ServiceClients;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Panel = CylaLia.Core.UI.Controls.Panel;
using CylaLia.Core.Translations;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    [LoadForm("DORBEFEN_GanttChart", "UI\\Forms\\Custom\\GanttChartForm\\DORBEFEN_GantChartForm.xml", new[] { "GantChart" }, RequiredLicenceType.Production, RequiredLicenceType.None)]
    public class GanttChartForm : AbstractFormInitializer
    {
        // This copies the key/value pairs for the "DORBEFEN_GANTTChart" model into tuples, the shape
        // LoadTranslations accepts.
        private List<Tuple<string, string>> GetGantTranslations()
        {
            var translations = new List<Tuple<string, string>>();
            var rawTrasnlations = Core.Translations.Translation.GetTrasnlationsForModel("DORBEFEN_GANTTChart");
            foreach (var rawTranslation in rawTrasnlations)
            {
                var translation = new Tuple<string, string>(rawTranslation.Key, rawTranslation.Value);
                translations.Add(translation);
            }

            return translations;
        }

        public GanttChartForm(Application application) : base(application)
        {
        }

        [LogMethod]
        [LogException]
        public override void InitializeForm(Form form)
        {
            (UIInitializator.ItemEventRegister.GetProperEvent(FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            var targetForm = form;
            var activeX = (ActiveX)targetForm.Items.Item("gantt").Specific;


            // The ClassID is set before activeX.Object is read further down, so that the cast to
            // GantXControl targets this control class.
            activeX.ClassID = "CylaLia.ProcessForce.Gantt.GantXControl64";


            targetForm.Visible = true;
            targetForm.State = BoFormStateEnum.fs_Maximized;

            // "1" and "AddRes" are disabled unless the user has DORBEFEN_OMOR permission.
            FormTools.DisableControlsIfHaventPermission(targetForm, new[] { "1", "AddRes" }, "DORBEFEN_OMOR");

            var parameters = new GantControlParameters();

            // The folder holding the executing assembly is passed to the control's initialization
            // as its DLL folder.
            parameters.DllFolder = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
            parameters.dispaly = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            parameters.Language = Core.Connection.ConnectionHolder.Application.Language.ToString();
            parameters.columnOrders = GetColumnOrders();
            parameters.ColumnConfiguration = GetColumnCOnfigurationStructure();
            // This is true unless the config value is "N", in any case, so an empty value or "Y"
            // both give true. U_SetReSch below works the other way round: it is true only for "Y".
            parameters.LoadedEntitiiesCumulateFromGant =
                !Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_OvlGntIncCurr").Equals("N",
                    StringComparison.InvariantCultureIgnoreCase);
            parameters.resourceSettings = GetResourceSettings();
            parameters.RateSettings = GetGantRateSettings();
            parameters.U_SetReSch = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_SetReSch").Equals("Y",
                        StringComparison.InvariantCultureIgnoreCase);

            var thc = (GantXControl)activeX.Object;


            parameters.gantInitialParameters = InitGanttParameters();

            parameters.SLDServer = Core.Constaints.CachedSLDServer;
            // The scheduling package and all control calls run on a new thread, so InitializeForm
            // returns once the form is shown and maximized. The lambda captures parameters and
            // fills SchedulingDataPackage before sending it.
            new Thread(() =>
            {
                var serverName = Core.Connection.ConnectionHolder.EventServer.ServerName;
                var serverPassword = Core.Connection.ConnectionHolder.EventServer.ServerPassword;
                // The form's unique ID is passed as the third argument of Authenticate, named fuid
                // there.
                var serverPort = form.UniqueID;

                parameters.SchedulingDataPackage = GantDataPreparer.LoadPackage(form.UniqueID);
                // A null cached SLD server is stored in the package as an empty string.
                parameters.SchedulingDataPackage.SLDAddress = parameters.SLDServer == null ? string.Empty : parameters.SLDServer;


                // When a debug session is active, the full parameter set is recorded as JSON under
                // a "GantOpened" action, and SendDataToGantControls switches the control into
                // debug collecting mode.
                var debug = DiagnosticManager.IsDebugSessionActive(string.Empty);
                if (debug)
                {
                    DiagnosticManager.GetDebugSession(string.Empty).Actions.Add(new DebugAction
                    {
                        ActionType = "GantOpened",
                        When = DateTime.Now,
                        Parameter = JsonConvert.SerializeObject(parameters)
                    });
                }

                SendDataToGantControls(
                    thc,
                    parameters,
                    debug,
                    serverName,
                    serverPort,
                    serverPassword);
            }).Start();
        }

        // Feeds the prepared parameters into the control. The sequence is: optional debug mode,
        // date/time initialization, language, column orders and translations, per-resource-type
        // column configuration, authentication, settings, scheduling data, and finally opening the
        // planning board. The password parameter is marked NotLogged so the logging aspect leaves
        // it out.
        [LogMethod(LogSeverity.Debug)]
        [LogException(LogSeverity.Error)]
        public void SendDataToGantControls(
            GantXControl thc,
            GantControlParameters parameters,
            bool debug,
            string snam,
            string fuid,
            [NotLogged] string pass
        )
        {
            if (debug)
            {
                var session = DiagnosticManager.GetDebugSession(string.Empty);
                thc.StartDebugCollectingMode(session.DebugFolder, session.LastLoadedPostsharpSettingsFilePath);
            }

            thc.InitializeGantChartControl(parameters.DllFolder, parameters.dispaly.dateFormat, parameters.dispaly.dateSeparator, parameters.dispaly.timeFormat, parameters.dispaly.h24);

            thc.SetLanguage(parameters.Language);

            thc.LoadColumnOrders(parameters.columnOrders);
            thc.LoadTranslations(GetGantTranslations());

            foreach (var resourceTypeColumns in parameters.ColumnConfiguration)
            {
                // A resource type whose column list is null or empty still gets one call, as a
                // placeholder with ID 0, empty name and description, all flags false and position
                // -1.
                if (resourceTypeColumns.Value == null || !resourceTypeColumns.Value.Any())
                {
                    thc.LoadColumnsConfiguration(resourceTypeColumns.Key, 0, string.Empty, string.Empty, false, false, false, -1);

                    continue;
                }

                foreach (var column in resourceTypeColumns.Value)
                {
                    thc.LoadColumnsConfiguration(resourceTypeColumns.Key, column.ID, column.ColumnName, column.Description, column.IsVisible, column.IsActive, column.IsEnabled, column.Position);
                }
            }

            // The current event server's name and password are used for authentication, together
            // with the form's unique ID.
            thc.Authenticate(snam, pass, fuid);
            thc.SetGantSettongs(parameters.resourceSettings, parameters.RateSettings, parameters.U_SetReSch, parameters.LoadedEntitiiesCumulateFromGant);
            var stream = new MemoryStream();

            parameters.SchedulingDataPackage.Serialize(stream);
            stream.Seek(0, SeekOrigin.Begin);
            new StreamReader(stream).ReadToEnd();
            thc.SetData(parameters.SchedulingDataPackage.Serialize());
            thc.InitializeWithOpenedResourcePlanningBoard(parameters.gantInitialParameters.InitializePlanningBoardFirst,
                parameters.gantInitialParameters.TimePeriod, parameters.gantInitialParameters.IsResourceInformationVisible);
        }


        // Reads the initial view settings from the first record of @DORBEFEN_CONFIG.
        private GanttInitialParameters InitGanttParameters()
        {
            var ganttInitialParameters = new GanttInitialParameters();
            var query = new Core.DI.Database.QueryManager();

            query.SimpleTableName = "@DORBEFEN_CONFIG";
            query.SetSimpleResultFields("U_LPLBGant", "U_DflGanttPeriod", "U_HdRioRPB");

            using (var recordSet = query.ExecuteSimpleParameters(string.Empty))
            {
                var initializePlanningBoardFirst =
                    recordSet.Fields.Item("U_LPLBGant").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                var timePeriod = recordSet.Fields.Item("U_DflGanttPeriod").Value;
                // The stored flag means hide, so it is inverted: "Y" gives false (information
                // hidden), and any other value gives true.
                var isResourceInformationVisible =
                    !recordSet.Fields.Item("U_HdRioRPB").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                ganttInitialParameters.InitializePlanningBoardFirst = initializePlanningBoardFirst;
                ganttInitialParameters.TimePeriod = timePeriod;
                ganttInitialParameters.IsResourceInformationVisible = isResourceInformationVisible;
            }

            return ganttInitialParameters;
        }

        // Returns the saved column order for the current user, found by user signature and the
        // setting key "GanttMORColumnOrders", or an empty string if there is no such row.
        private string GetColumnOrders()
        {
            var query = new Core.DI.Database.QueryManager();
            query.SimpleTableName = "@DORBEFEN_OUST";
            query.SetSimpleResultFields("U_Value");
            query.SetSimpleWhereFields("U_UserSign", "U_Settting");
            using (var recordSet = query.ExecuteSimpleParameters("", Core.Connection.ConnectionHolder.Company.UserSignature, "GanttMORColumnOrders"))
            {
                if (recordSet.RecordCount == 0)
                    return string.Empty;

                return recordSet.Fields.Item(0).Value;
            }
        }

        // Same lookup as GetColumnOrders but reads U_LValue under the key "GanttRscColumnConfig".
        // The result is the JSON that GetColumnCOnfigurationStructure parses.
        private string GetColumnConfiguration()
        {
            var query = new Core.DI.Database.QueryManager();
            query.SimpleTableName = "@DORBEFEN_OUST";
            query.SetSimpleResultFields("U_LValue");
            query.SetSimpleWhereFields("U_UserSign", "U_Settting");
            using (var recordSet = query.ExecuteSimpleParameters("", Core.Connection.ConnectionHolder.Company.UserSignature, "GanttRscColumnConfig"))
            {
                if (recordSet.RecordCount == 0)
                    return string.Empty;

                return recordSet.Fields.Item(0).Value;
            }
        }

        // Parses the user's JSON column configuration, keyed by resource type, into lists of
        // column elements. It always returns a dictionary. An empty setting or JSON that throws
        // while parsing leaves the initial empty dictionary, and JSON "null" deserializes to null,
        // which the check below replaces with an empty one.
        private Dictionary<string, List<ResourceColumnElem>> GetColumnCOnfigurationStructure()
        {
            var result = new Dictionary<string, List<ResourceColumnElem>>();
            var configuration = GetColumnConfiguration();
            if (!string.IsNullOrEmpty(configuration))
            {
                try
                {
                    result = JsonConvert.DeserializeObject<Dictionary<string, List<ResourceColumnElem>>>(configuration);
                }
                catch
                {
                }
            }

            if (result == null)
            {
                result = new Dictionary<string, List<ResourceColumnElem>>();
            }

            return result;
        }

        private double GetGantRateSettings()
        {
            return 0D;
        }

        // Returns U_GantResXFld from the first @DORBEFEN_CONFIG record as a string, or an empty
        // string when the table has no record.
        private string GetResourceSettings()
        {
            var query = new Core.DI.Database.QueryManager();

            query.SimpleTableName = "@DORBEFEN_CONFIG";
            query.SetSimpleResultFields("U_GantResXFld");

            using (var recordSet = query.ExecuteSimpleParameters(string.Empty))
            {
                if (recordSet.RecordCount == 0)
                    return string.Empty;

                return recordSet.Fields.Item(0).Value;
            }
        }

        // Holds everything InitializeForm gathers for the control. The same instance is serialized
        // to JSON for the debug action, and SendDataToGantControls reads it field by field.
        public class GantControlParameters
        {
            public string DllFolder { get; set; }

            public DateTimeFormattingSapSettings dispaly { get; set; }

            public string Language { get; set; }

            public string columnOrders { get; set; }

            public Dictionary<string, List<ResourceColumnElem>> ColumnConfiguration { get; set; }

            public bool LoadedEntitiiesCumulateFromGant { get; set; }

            public string resourceSettings { get; set; }

            public double RateSettings { get; set; }

            public bool U_SetReSch { get; set; }

            public GanttInitialParameters gantInitialParameters { get; set; }

            public string SLDServer { get; set; }

            /// <summary>
            /// Assigned only on the background thread, just before SendDataToGantControls uses it.
            /// </summary>
            public SchedulingDataPackage SchedulingDataPackage { get; set; }
        }

        // Reads the three values from the first record of @DORBEFEN_CONFIG.
        private void InitGanttParameters(GanttInitialParameters gantInitialParameters)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            queryManager.SetSimpleResultFields(new[] { "U_LPLBGant", "U_DflGanttPeriod", "U_HdRioRPB" });
            using (var CTRecordset = queryManager.ExecuteSimpleParameters(string.Empty))
            {
                gantInitialParameters.InitializePlanningBoardFirst = CTRecordset.Fields.Item("U_LPLBGant").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                gantInitialParameters.TimePeriod = CTRecordset.Fields.Item("U_DflGanttPeriod").Value;
                gantInitialParameters.IsResourceInformationVisible = !CTRecordset.Fields.Item("U_HdRioRPB").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
