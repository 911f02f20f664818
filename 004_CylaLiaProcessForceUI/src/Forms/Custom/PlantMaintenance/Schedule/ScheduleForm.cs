/*
 * Prepares the plant maintenance schedule form when it opens. With the form frozen, InitializeForm
 * first selects the "SrvMITab" folder. It then fills the header combo boxes and the
 * "DORBEFEN_PMS1" matrix columns with valid values from MaintenanceOrderTools and
 * MaintainableItemForm, and sets up user fields from a newly created schedule document. It resizes
 * the form last. Each COM object taken from the form is released in a finally block once used.
 * Errors go to the shared exception handler, and the form always ends up visible and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Schedule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
    using CylaLia.ProcessForce.Code.PlantMaintenance.ValidValues;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
    using SAPbouiCOM;
    using System.Windows.Forms;
    using CylaLia.ProcessForce.API.UI.Tools;

    /// <summary>
    /// Registers this initializer for the "DORBEFEN_PMSchedule" form type, built from the given XML
    /// file and bound to the "DORBEFEN_OPMS" object; it requires both the PlantMaintenance and
    /// Standard licence types.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_PMSchedule", "UI/Forms/Custom/PlantMaintenance/Schedule/ScheduleForm.xml", new[] { "DORBEFEN_OPMS" }, CylaLia.Core.UI.Attributes.RequiredLicenceType.PlantMaintenance, CylaLia.Core.UI.Attributes.RequiredLicenceType.Standard)]
    partial class ScheduleForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Hands the application to the base initializer and clears IsFileDialogDisplayed, so every
        // new initializer starts with that flag off.
        public ScheduleForm(SAPbouiCOM.Application application)
            : base(application)
        {
            IsFileDialogDisplayed = false;
        }
        // The order of the steps matters: the tab selection, combo filling and user field setup
        // all finish before FormResizer runs, so the resize works on the completed layout. If any
        // step throws, the steps after it are skipped, but the finally block still runs.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redrawing while many controls change. It is undone in the
                // finally block on both the success and the failure path.
                form.Freeze(true);
                // Makes the "SrvMITab" folder the active tab before anything else is filled.
                SelectFolder(form);
                SetComboBoxes(form);
                // The schedule document is created only to supply user field definitions to
                // UDFInitializator. The explicit cast throws if the factory returns an object that
                // is not an ISchedule, and the catch below reports that. Because form is passed by
                // ref, the call may replace the reference that the resize and finally steps then
                // use.
                UDFInitializator.InitializeUserFields((ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenanceSchedule), ref form);
                // Scales the form using its type and the width and height it had in its XML
                // definition. This runs last, so all added fields are already in place.
                CylaLia.Core.UI.Resizing.FormResizer.ResizeFormOnInitialize(form, FormType, originalXmlWidth, originalXmlHeight);
            }
            catch (Exception ex)
            {
                // Reports the exception and carries on rather than rethrowing. A failure part way
                // through leaves the controls filled up to that point.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both paths, so the form is never left hidden or frozen after
                // initialization.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Fills the header combo boxes and the "DORBEFEN_PMS1" matrix columns with their valid
        // values. Each list is read once and reused wherever several controls show the same
        // values.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            // The Items collection is fetched once and used for every header lookup. The finally
            // block releases it even when one of the value loads throws.
            Items items = form.Items;
            try
            {
                // These six header combo boxes are switched to show descriptions only. SuperCmb
                // and CrByCmb also receive their values further down.
                string[] comboBoxes = { "PMTypeCmb", "PEveryTCmb", "FWarnTCmb", "SuperCmb", "CrByCmb", "RTempMoCmb" };
                foreach (string item in new List<string>(comboBoxes))
                {
                    MaintenanceOrderTools.SetComboBoxExpandType(items, item, BoExpandType.et_DescriptionOnly);
                }
                // The same description-only display is applied to three combo columns of the
                // "DORBEFEN_PMS1" matrix.
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_PMS1", "PMType", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_PMS1", "PeEveryTyp", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_PMS1", "FreqWarTyp", BoExpandType.et_DescriptionOnly);

                // Unit keys are turned into strings so they can be loaded as valid values. If two
                // keys produce the same string, ToDictionary throws ArgumentException, which ends
                // the method and skips every load after this one.
                Dictionary<string, string> units = MaintainableItemForm.GetUnitsOfMeasure().ToDictionary(x => x.Key.ToString(), x => x.Value);
                // The header MetUnitCmb and the matrix MeterUnit column are given the same
                // dictionary, so both offer identical units.
                MaintenanceOrderTools.LoadValidValues(items, "MetUnitCmb", units);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "MeterUnit", units);

                Dictionary<string, string> moTypes = MaintenanceOrderTools.GetMOTypes();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "MOType", moTypes);
                // A single status list feeds both the MOStatus and LsMOStatus columns, so the two
                // columns always offer the same statuses.
                Dictionary<string, string> statuses = MaintenanceOrderTools.GetMOStatuses();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "MOStatus", statuses);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "LsMOStatus", statuses);
                
                // CrByCmb is filled from GetUsers. The variable is then reused for employees, so
                // the creator combo lists users while the supervisor combo and the assignee column
                // list employees.
                Dictionary<string, string> employees = MaintenanceOrderTools.GetUsers();
                MaintenanceOrderTools.LoadValidValues(items, "CrByCmb", employees);

                // From here, employees holds the GetEmployees result, and both SuperCmb and the
                // AsgTo column use it.
                employees = MaintenanceOrderTools.GetEmployees();
                MaintenanceOrderTools.LoadValidValues(items, "SuperCmb", employees);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "AsgTo", employees);

                // The Priority and TriggerBy matrix columns each get their own list, read once and
                // loaded only into that column.
                Dictionary<string, string> priorities = MaintenanceOrderTools.GetMOPriorities();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "Priority", priorities);
                
                Dictionary<string, string> triggeredBy = MaintenanceOrderTools.GetTriggeredBy();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_PMS1", "TriggerBy", triggeredBy);

            }
            finally
            {
                // Releases the Items wrapper taken at the start of the method, whether the loads
                // succeeded or not.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
        // Activates the "SrvMITab" folder, which is the tab shown when the form opens. The folder
        // is reached through its Item, whose Specific object is cast to Folder with as.
        private void SelectFolder(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item folderItem = items.Item("SrvMITab");
            Folder mainFormFolder = folderItem.Specific as Folder;
            try
            {
                mainFormFolder.Select();
            }
            finally
            {
                // The wrappers are released in reverse order of acquisition: the folder, then its
                // item, then the Items collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mainFormFolder);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folderItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // The nested groups are named after form sections: Header, ServicedMis, TasksChecklists,
        // Route, Materials, Tools, Remarks and Attachments. Route repeats the task, checklist,
        // material and tool groups, each with a Current variant.
        internal class Controls
        {
            public Controls() { }
            internal class Header
            {
                public Header() { }
            }
            internal class ServicedMis
            {
                public ServicedMis() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal class TasksChecklists
            {
                public TasksChecklists() { }
                internal class Tasks
                {
                    public Tasks() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
                internal class Checklists
                {
                    public Checklists() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
                internal class CurrentChecklists
                {
                    public CurrentChecklists() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
            internal class Route
            {
                public Route() { }
                internal class TemplatesTasksChecklists
                {
                    public TemplatesTasksChecklists() { }
                    internal class Templates
                    {
                        public Templates() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class Tasks
                    {
                        public Tasks() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentTasks
                    {
                        public CurrentTasks() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class Checklists
                    {
                        public Checklists() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentChecklists
                    {
                        public CurrentChecklists() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                }
                internal class Materials
                {
                    public Materials() { }
                    internal class DbMaterials
                    {
                        public DbMaterials() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentMaterials
                    {
                        public CurrentMaterials() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                }
                internal class Tools
                {
                    public Tools() { }
                    internal class DbTools
                    {
                        public DbTools() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentTools
                    {
                        public CurrentTools() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                }
            }
            internal class Materials
            {
                public Materials() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal class Tools
            {
                public Tools() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal class Remarks
            {
                public Remarks() { }
            }
            internal class Attachments
            {
                public Attachments() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        // Data sources are split into DataTables and UserDataSources. Under DataTables, only
        // Current groups appear, for Tasks and for Route.
        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class Tasks
                {
                    public Tasks() { }
                    internal class CurrentChecklists
                    {
                        public CurrentChecklists() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                }
                internal class Route
                {
                    public Route() { }
                    internal class CurrentTasks
                    {
                        public CurrentTasks() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentChecklists
                    {
                        public CurrentChecklists() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentMaterials
                    {
                        public CurrentMaterials() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                    internal class CurrentTools
                    {
                        public CurrentTools() { }
                        internal class Columns
                        {
                            public Columns() { }
                        }
                    }
                }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    public Header() { }
                }
                internal class ServicedMis
                {
                    public ServicedMis() { }
                }
                internal class TasksChecklists
                {
                    public TasksChecklists() { }
                    internal class Tasks
                    {
                        public Tasks() { }
                    }
                    internal class Checklists
                    {
                        public Checklists() { }
                    }
                }
                internal class Route
                {
                    public Route() { }
                    internal class Templates
                    {
                        public Templates() { }
                    }
                    internal class Tasks
                    {
                        public Tasks() { }
                    }
                    internal class Checklists
                    {
                        public Checklists() { }
                    }
                    internal class Materials
                    {
                        public Materials() { }
                    }
                    internal class Tools
                    {
                        public Tools() { }
                    }
                }
                internal class Materials
                {
                    public Materials() { }
                }
                internal class Tools
                {
                    public Tools() { }
                }
                internal class Attachments
                {
                    public Attachments() { }
                }
            }
        }
        // ChooseFromLists uses the same section names as Controls but has no Remarks or
        // Attachments group.
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
            internal class Header
            {
                public Header() { }
            }
            internal class ServicedMis
            {
                public ServicedMis() { }
            }
            internal class TasksChecklists
            {
                public TasksChecklists() { }
            }
            internal class Route
            {
                public Route() { }
            }
            internal class Materials
            {
                public Materials() { }
            }
            internal class Tools
            {
                public Tools() { }
            }
        }
        // ContextMenu has a single nested group, ServisedMIs, and, as shown, no other members.
        internal class ContextMenu
        {
            public ContextMenu() { }
            internal class ServisedMIs
            {
                public ServisedMIs() { }
            }
        }
    }
}
