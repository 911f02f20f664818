/*
 * Opens a maximized form that hosts a Gantt ActiveX control and fills the control on a background
 * thread. That thread sets up the control with the SAP date formatting and language, applies the
 * user's saved column order and per-resource column settings, and authenticates against the event
 * server with the form ID. It then passes settings from @DORBEFEN_CONFIG and the model
 * translations to the control and opens the initial view. The form's data package is serialized
 * and handed over in a separate task, so InitializeForm returns before any of this completes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using Newtonsoft.Json;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    [LoadForm(@"UI\Forms\Custom\GanttChartForm\DORBEFEN_GantChartForm.xml", new string[] { "GantChart" }, RequiredLicenceType.Scheduling, RequiredLicenceType.Manufacturing)]
    public class GanttChartForm : AbstractFormInitializer
    {
        // Copies each key/value pair of the DORBEFEN_GANTTChart translation model into a tuple, in
        // enumeration order, for the control's LoadTranslations call.
        private List<Tuple<string, string>> GetGantTranslations()
        {
            List<Tuple<string, string>> gantTranslations = new List<Tuple<string, string>>();

            foreach (var item in Translation.GetTrasnlationsForModel("DORBEFEN_GANTTChart"))
            {
                gantTranslations.Add(new Tuple<string, string>(item.Key, item.Value));
            }

            return gantTranslations;
        }

        public GanttChartForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Applies the resizer of the registered DORBEFEN_GanttChart item event to the newly
            // loaded form.
            var ev = UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_GanttChart");
            var evType = ev as CylaLia.Core.UI.Events.ApplicationItemEvent;
            evType.formresizer.UpdateFromOnLoad(form);

            ActiveX activex = form.Items.Item("gantt").Specific;
            // ClassID selects which ActiveX class is created, so it must be set before
            // activex.Object is read below.
            activex.ClassID = "CylaLia.ProcessForce.Gantt.GantXControl64";

            form.Visible = true;
            form.State = BoFormStateEnum.fs_Maximized;
            // This is the directory that holds the executing assembly, passed as the first
            // argument of InitializeGantChartControl.
            string folder = new System.IO.DirectoryInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Parent.FullName;
            GantXControl gantt = (GantXControl)activex.Object;
            // Everything below runs off the UI thread, so the form is already visible and
            // maximized while the control is being set up.
            Thread thread = new Thread(() =>
            {
                var dateTimeFormmating = new DateTimeFormattingSapSettings();
                gantt.InitializeGantChartControl(folder, dateTimeFormmating.dateFormat, dateTimeFormmating.dateSeparator, dateTimeFormmating.timeFormat, dateTimeFormmating.h24);
                gantt.SetLanguage(ConnectionHolder.Application.Language.ToString());
                var columnOrders = GetColumnOrders();
                // When this user has no saved row, the lookup yields an empty string and no column
                // order is loaded.
                if (!string.IsNullOrEmpty(columnOrders))
                {
                    gantt.LoadColumnOrders(columnOrders);
                }
                var columnConfiguration = GetColumnConfiguration();
                if (!string.IsNullOrEmpty(columnConfiguration))
                {
                    Dictionary<string, List<ResourceColumnElem>> resourcesSettings = new Dictionary<string, List<ResourceColumnElem>>();
                    // Malformed JSON is swallowed, which leaves the empty dictionary, so no column
                    // configuration is loaded.
                    try
                    {
                        resourcesSettings = JsonConvert.DeserializeObject<Dictionary<string, List<ResourceColumnElem>>>(columnConfiguration);
                    }
                    catch { }

                    foreach (var resourceItem in resourcesSettings)
                    {
                        // A resource with a null or empty list still gets one call with ID 0, an
                        // empty name and description, all flags false and position -1.
                        if (resourceItem.Value == null || resourceItem.Value.Any() == false)
                        {
                            gantt.LoadColumnsConfiguration(resourceItem.Key, 0, string.Empty, string.Empty, false, false, false, -1);
                            continue;
                        }

                        foreach (var setting in resourceItem.Value)
                        {
                            gantt.LoadColumnsConfiguration(resourceItem.Key, setting.ID, setting.ColumnName, setting.Description, setting.IsVisible, setting.IsActive, setting.IsEnabled, setting.Position);
                        }
                    }
                }
                var serverName = ConnectionHolder.EventServer.ServerName;
                var serverPassword = ConnectionHolder.EventServer.ServerPassword;
                var formId = form.UniqueID;

                gantt.Authenticate(serverName, serverPassword, formId);
                // This is true unless the config value equals N, ignoring case: "n" gives false,
                // while "Y" or an empty value gives true.
                var includeCurrent = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_OvlGntIncCurr").Equals("N", StringComparison.InvariantCultureIgnoreCase) == false;
                // The reschedule flag, by contrast, is true only for Y, and the rate setting is
                // always 0.
                gantt.SetGantSettongs(GetResourceSettings(), GetGantRateSettings(), QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_SetReSch").Equals("Y", StringComparison.InvariantCultureIgnoreCase), includeCurrent);
                gantt.LoadTranslations(GetGantTranslations());

                // The package is loaded on this thread before the initial view is opened; only its
                // serialization and transfer happen in the task.
                var package = GantDataPreparer.LoadPackage(form.UniqueID);

                var GanttInitialParameters = new GanttInitialParameters();
                InitGanttParameters(GanttInitialParameters);

                gantt.InitializeWithOpenedResourcePlanningBoard(GanttInitialParameters.InitializePlanningBoardFirst, GanttInitialParameters.TimePeriod, GanttInitialParameters.IsResourceInformationVisible);


                // The task is started and not awaited, so the thread ends without waiting for
                // SetData.
                Task task = new Task(() =>
                {
                    var stream = new System.IO.MemoryStream();
                    package.Serialize(stream);
                    // Rewinds the stream after writing so the reader starts at the beginning;
                    // without this, ReadToEnd would return an empty string.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    var serializedPackage = new System.IO.StreamReader(stream).ReadToEnd();
                    gantt.SetData(serializedPackage);
                });
                task.Start();
            });
            thread.Start();
        }

        // Reads the three values from the first record of @DORBEFEN_CONFIG.
        private void InitGanttParameters(GanttInitialParameters gantInitialParameters)
        {
            // U_LPLBGant is true only for Y, while U_HdRioRPB is inverted: Y hides resource
            // information and any other value shows it.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            queryManager.SetSimpleResultFields(new[] { "U_LPLBGant", "U_DflGanttPeriod", "U_HdRioRPB" });
            using (var CTRecordset = queryManager.ExecuteSimpleParameters(string.Empty))
            {
                gantInitialParameters.InitializePlanningBoardFirst = CTRecordset.Fields.Item("U_LPLBGant").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                // TimePeriod takes the raw U_DflGanttPeriod value unchanged.
                gantInitialParameters.TimePeriod = CTRecordset.Fields.Item("U_DflGanttPeriod").Value;
                gantInitialParameters.IsResourceInformationVisible = !CTRecordset.Fields.Item("U_HdRioRPB").Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private string GetColumnOrders()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OUST";
            queryManager.SetSimpleResultFields(new string[] { "U_Value" });
            queryManager.SetSimpleWhereFields(new string[] { "U_UserSign", "U_Settting" });
            // Filters by the current user's signature and the setting name, returning the first
            // field of the first row, or an empty string when no row matches.
            using (var CTRecordset = queryManager.ExecuteSimpleParameters("", ConnectionHolder.Company.UserSignature, "GanttMORColumnOrders"))
            {
                if (CTRecordset.RecordCount == 0)
                    return string.Empty;

                return CTRecordset.Fields.Item(0).Value;
            }
        }

        private string GetColumnConfiguration()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OUST";
            queryManager.SetSimpleResultFields(new string[] { "U_LValue" });
            queryManager.SetSimpleWhereFields(new string[] { "U_UserSign", "U_Settting" });
            // This is the same lookup as GetColumnOrders, but it reads U_LValue for the
            // GanttRscColumnConfig setting, which InitializeForm parses as JSON mapping resource
            // keys to column lists.
            using (var CTRecordset = queryManager.ExecuteSimpleParameters("", ConnectionHolder.Company.UserSignature, "GanttRscColumnConfig"))
            {
                if (CTRecordset.RecordCount == 0)
                    return string.Empty;

                return CTRecordset.Fields.Item(0).Value;
            }
        }

        private double GetGantRateSettings()
        {

            return 0;
        }

        // Returns U_GantResXFld from @DORBEFEN_CONFIG, or an empty string when the table has no rows.
        private string GetResourceSettings()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            queryManager.SetSimpleResultFields(new string[] { "U_GantResXFld" });
            using (var CTRecordset = queryManager.ExecuteSimpleParameters(""))
            {
                if (CTRecordset.RecordCount == 0)
                    return string.Empty;

                return CTRecordset.Fields.Item(0).Value;
            }
        }
    }
}
