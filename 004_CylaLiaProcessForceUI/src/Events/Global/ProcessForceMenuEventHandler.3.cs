/*
 * Handles menu clicks for the add-on in two stages. OnMenuClickBefore matches the menu UID and
 * does one of three things: it opens a form through FormDispatcher or AppEngineManagerUI, it runs
 * a restoration or synchronization job, or it adjusts the active form. OnMenuClickAfter finishes a
 * few of those menus once the application has acted on them. Some state links the two stages: menu
 * 1282 sets the licence plate flag before and clears it after, and DORBEFEN_7 loads its form
 * before and initializes it after. The restore jobs in the private methods report through message
 * boxes and the status bar and register their exceptions. Helpers that read the form XML and its
 * user data sources serve menu 8802.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Lib;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CylaLia.Core.DI.Database;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents._Bill_Of_Materials_.BillOfMaterials.Synchronization;
using CylaLia.ProcessForce.API.Queries.PickAndPack;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Synchronization;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Vendors;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using System.Reflection;
using CylaLia.Core.DI.Common;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using System.Diagnostics;
// ReSharper disable RedundantAssignment

namespace CylaLia.ProcessForce.UI.Events.Global
{
    #region MenuIds

    /// <summary>
    /// Receives both the before and after menu events, with one instance holding the per-instance
    /// fields below; SetBubbleEvent(false) is how a branch cancels the menu.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent]
    internal class ProcessForceMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Shared by every instance. Within this class, only the 5890 branch assigns it.
        /// </summary>
        public static bool DisableUIControl = false;
        /// <summary>
        /// Keyed by form UniqueID. The 4876 branch adds an entry with false the first time a
        /// DORBEFEN_ form in OK mode asks for its change log. When an entry holds true, that branch
        /// sets it back to false and activates 4876 again. The capacity of 1 only sizes the
        /// dictionary at the start.
        /// </summary>
        public static Dictionary<string, bool> LogChangesRefreshStates = new Dictionary<string, bool>(1);
        /// <summary>
        /// Maps positions 0 to 23 to translated account titles. The order is queue, setup, run and
        /// stock time, each as base, fixed overhead and variable overhead, then the same twelve
        /// again as variance accounts.
        /// </summary>
        private Dictionary<int, string> accountTitles;
        /// <summary>
        /// Set by the before event of 1282 when the active form is DORBEFEN_LicPlate, and read and
        /// cleared by the after event of the same menu.
        /// </summary>
        private bool isAddButtonPressedOnLicensePlate;
        /// <summary>
        /// Has no members apart from a public parameterless constructor.
        /// </summary>
        internal class MenuIds
        {
            public MenuIds()
            {
            }
        }
        /// <summary>
        /// Translates all 24 account title keys once per handler instance. Dictionary.Add throws on
        /// a repeated key, so each index used here must be distinct.
        /// </summary>
        public ProcessForceMenuEventHandler()
        {
            accountTitles = new Dictionary<int, string>();
            // The variance titles sit 12 places after their base titles. For example, index 4 is
            // setup time fixed overhead, and 4 + 12 = 16 is setup time fixed overhead variance.
            accountTitles.Add(0, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeAccount"));
            accountTitles.Add(1, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadAccount"));
            accountTitles.Add(2, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadAccount"));
            accountTitles.Add(3, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeAccount"));
            accountTitles.Add(4, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadAccount"));
            accountTitles.Add(5, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadAccount"));
            accountTitles.Add(6, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeAccount"));
            accountTitles.Add(7, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadAccount"));
            accountTitles.Add(8, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadAccount"));
            accountTitles.Add(9, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeAccount"));
            accountTitles.Add(10, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadAccount"));
            accountTitles.Add(11, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadAccount"));
            accountTitles.Add(12, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVarianceAccount"));
            accountTitles.Add(13, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadVarianceAccount"));
            accountTitles.Add(14, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadVarianceAccount"));
            accountTitles.Add(15, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVarianceAccount"));
            accountTitles.Add(16, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadVarianceAccount"));
            accountTitles.Add(17, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadVarianceAccount"));
            accountTitles.Add(18, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVarianceAccount"));
            accountTitles.Add(19, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadVarianceAccount"));
            accountTitles.Add(20, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadVarianceAccount"));
            accountTitles.Add(21, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVarianceAccount"));
            accountTitles.Add(22, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadVarianceAccount"));
            accountTitles.Add(23, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadVarianceAccount"));
        }

        /// <summary>
        /// The checks for 5890, whtThsCtx and 4876 are plain ifs, so after them the UID still goes
        /// through the else-if chain. A UID that matches no named branch there reaches the
        /// AppEngine check and then the final else. The only early return in those first blocks is
        /// the one for non DORBEFEN_ forms under 4876.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Flags DisableUIControl only for DORBEFEN_ forms. The flag is static and is not reset
            // here.
            if (menuEvent.MenuUID == "5890")
            {
                // The active form may be null here, and the null check keeps the TypeEx test from
                // being reached in that case.
                Form activeForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                if (activeForm != null && activeForm.TypeEx.StartsWith("DORBEFEN_"))
                {
                    DisableUIControl = true;
                }
            }
            // The help menu opens the configured help file. When no path is configured, it shows a
            // status bar message instead.
            if (menuEvent.MenuUID == "whtThsCtx")
            {
                try
                {
                    // The path comes from the help configuration handler, and an empty or null
                    // path counts as not configured.
                    var fileName = CylaLia.ProcessForce.Tools.HelpConfigHandler.HelpConfigHandler.GetHelpFilePath();
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // The path is handed to Process.Start as the file name. Disposing the
                        // Process object afterwards releases only this object, not the program
                        // that was started.
                        using (System.Diagnostics.Process p = new System.Diagnostics.Process())
                        {
                            p.StartInfo.FileName = fileName;
                            p.Start();
                        }
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_HelpConfig_NoHelpAvailable");
                    }
                }
                finally
                {
                    // The handler is disposed on every path: when the file was found, when it was
                    // missing, and when Start threw.
                    CylaLia.ProcessForce.Tools.HelpConfigHandler.HelpConfigHandler.Dispose();
                }

            }
            if (menuEvent.MenuUID == "4876")
            {
                // The active form is read without a null check, and the finally below releases it
                // whether or not the type test passes.
                Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The id and title are read before the type test because both are needed
                    // later: the id as the dictionary key and the title for the update mode
                    // message.
                    string activeFormUniqueId = activeForm.UniqueID;
                    string activeFormTitle = activeForm.Title;

                    if (!activeForm.TypeEx.StartsWith("DORBEFEN_"))
                    {
                        return;
                    }

                    // The first change-log request on a DORBEFEN_ form in OK mode records the form
                    // with the value false. It then activates 1289 and 1288 under Freeze to step
                    // the record away and back, and lets the event bubble. In update mode the menu
                    // is cancelled and a message is shown instead, and no state is recorded.
                    if (!LogChangesRefreshStates.ContainsKey(activeFormUniqueId))
                    {
                        if (activeForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            // The entry is added before the two menu activations, so any event
                            // those activations raise already finds the form recorded.
                            LogChangesRefreshStates.Add(activeFormUniqueId, false);
                            try
                            {
                                // Freeze keeps the form from redrawing while 1289 and 1288 are
                                // activated one after the other, and the finally lifts the freeze
                                // even if an activation throws.
                                activeForm.Freeze(true);
                                Core.Connection.ConnectionHolder.Application.Menus.Item("1289").Activate();
                                Core.Connection.ConnectionHolder.Application.Menus.Item("1288").Activate();
                            }
                            finally
                            {
                                activeForm.Freeze(false);
                            }
                        }
                        else if (activeForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            // Cancelling the menu here stops the change log from opening while the
                            // form has unsaved changes.
                            SetBubbleEvent(false);
                            Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("LogChanges_FormIsInUpdateModeInformation",
                                activeFormTitle), 1, Translation.GetTranslatedMessage("OK"), "", "");
                        }
                    }
                    else
                    {
                        // An entry holding false does nothing here, and the menu goes ahead
                        // normally.
                        if (LogChangesRefreshStates[activeFormUniqueId])
                        {
                            LogChangesRefreshStates[activeFormUniqueId] = false;
                            // The entry is set to false before 4876 is activated again. If that
                            // activation raises this handler again, it finds false and goes
                            // straight through.
                            Core.Connection.ConnectionHolder.Application.Menus.Item("4876").Activate();
                        }
                    }
                }
                finally
                {
                    // The active form COM object is released on every path, including the early
                    // return for non DORBEFEN_ forms.
                    Core.DI.Tools.Memory.ReleaseComObject(activeForm);
                }
            }
            // The test report menu only forwards to menu 5946.
            if (menuEvent.MenuUID == "DORBEFEN_Test_Rep")
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.ActivateMenuItem("5946");
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                // The form is loaded before the event, and its initialization is done by
                // OnMenuClickAfter for the same UID.
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();

                // The dispatched form is expected to have become the current form of the event.
                // Its matrix is then bound to every row of @DORBEFEN_OMOR with no filter.
                // OnMenuClickAfter finishes initialization for the same menu.
                Form activeForm = menuEvent.CurrentForm;
                // The freeze covers the query and all column bindings, so the matrix is drawn once
                // when it is released.
                activeForm.Freeze(true);
                activeForm.Settings.Enabled = true;
                // ms_Auto hands row selection behaviour to the matrix's automatic mode.
                Matrix matrix = activeForm.Items.Item("mtx_0").Specific as Matrix;
                matrix.SelectionMode = BoMatrixSelect.ms_Auto;
                // The DataTable named ManufacturingOrders must already exist on the loaded form.
                // ExecuteQuery replaces its columns and rows with the query result.
                DataTable dataTable = activeForm.DataSources.DataTables.Item("ManufacturingOrders");
                var queryBuilder = new StringBuilder();
                // Six columns are selected. Each one is bound to a matrix column below, with the
                // DataTable column name given as the bound alias.
                queryBuilder.Append("SELECT \"DocEntry\", \"U_ItemCode\", \"U_Description\", \"U_Warehouse\", \"U_Quantity\", \"U_Revision\" ");
                queryBuilder.Append("FROM \"@DORBEFEN_OMOR\"");
                dataTable.ExecuteQuery(queryBuilder.ToString());
                var columns = matrix.Columns;
                columns.Item("index").DataBind.Bind("ManufacturingOrders", "U_ItemCode");
                columns.Item("desc").DataBind.Bind("ManufacturingOrders", "U_Description");
                columns.Item("whs").DataBind.Bind("ManufacturingOrders", "U_Warehouse");
                columns.Item("qty").DataBind.Bind("ManufacturingOrders", "U_Quantity");
                columns.Item("rev").DataBind.Bind("ManufacturingOrders", "U_Revision");
                // Every Bind call names the DataTable by its unique id and a column from the
                // SELECT. A column missing from the query would fail at binding time.
                columns.Item("docEntry").DataBind.Bind("ManufacturingOrders", "DocEntry");

                // Rows are copied into the matrix only after all six bindings are in place, so
                // each matrix column fills from its own field.
                matrix.LoadFromDataSource();
                activeForm.Freeze(false);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_2"))
            {
                // This branch and the following ones that only dispatch act like the final else.
                // The difference is that they call LoadForm on the Dispatch result directly, while
                // the final else first checks it for null.
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_1"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_6"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_8"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_33"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_34"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_11"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_12"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_54")
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_13"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_49"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_50"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_51"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_52"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_60"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_14"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_42"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_43"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_44"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_45"))
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_46"))
            {
                // Here FormDispatcher is the same type as the fully qualified name used above,
                // referenced through the using directive.
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_47"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_61"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_65")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_19"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_21"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_CCCT")
            {
                try
                {
                    // GetForm throws when no DORBEFEN_CostCategory form with count 1 is open. That
                    // exception is the path that loads a new form. When the form already exists,
                    // the menu is cancelled so a second instance is not opened.
                    if (Core.Connection.ConnectionHolder.Application.Forms.GetForm("DORBEFEN_CostCategory", 1) != null)
                    {
                        // The menu is cancelled, so the existing DORBEFEN_CostCategory form is the
                        // only instance.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                    // Any exception from GetForm leads here, not only the one for a missing form.
                    // The new form is then loaded.
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
                }
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_22"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_23"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_24")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_25")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_26")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_27")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_29")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_30")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_ORAC")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_15"))
            {

                // Stays false unless the setting parses as a boolean true.
                bool isEnabled = false;
                try {
                    // A missing key makes ToString throw on null, and any text that is not a
                    // boolean makes Parse throw; both are caught and leave isEnabled false.
                    // Boolean.Parse ignores case and surrounding spaces, so " TRUE " enables the
                    // form while "1" does not.
                    isEnabled = System.Boolean.Parse(System.Configuration.ConfigurationManager.AppSettings["EnableInitialDataCreatorForm"].ToString());
                }
                catch (Exception) { }
                if (isEnabled)
                {
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
                }
                else
                {
                    // Shown when the setting is absent or false. The button label is the literal
                    // "Ok", not a translated text.
                    Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CannotLoadInitialDataCreatorFormError"), 1, "Ok", "", "");
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_2_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID == "DORBEFEN_1_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID.Equals("1282"))
            {               
                // The Add menu only records the licence plate case here. The form is filled in
                // OnMenuClickAfter once the application has switched it to add mode.
                if (Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.TypeEx.Equals("DORBEFEN_LicPlate"))
                {
                    isAddButtonPressedOnLicensePlate = true;
                }
               
            }

            else if (menuEvent.MenuUID == "DORBEFEN_70")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_71")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            } 
            else if (menuEvent.MenuUID == "DORBEFEN_74")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            } else if (menuEvent.MenuUID == "DORBEFEN_75" || menuEvent.MenuUID == "DORBEFEN_76" || menuEvent.MenuUID == "DORBEFEN_77")
            {
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestIDT")
            {
                // Licence validation runs before RestoreItemDetails shows its Yes/No prompt, so it
                // happens even if the user then answers No.
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                RestoreItemDetails();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestPVR")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // MessageBox returns the 1-based index of the clicked button, so 1 means the first
                // button, Yes. Any other answer skips the restore.
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("PreferredVendors_DoYouWantToRestore"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Initialize is called before Restore on the same synchronizer. The empty
                    // string is passed as its only constructor argument.
                    var synchronizer = new PreferredVendorSynchronizer("");
                    synchronizer.Initialize();
                    synchronizer.Restore();
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCL")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // The resource calendar restorer is built and run straight away, with no
                // confirmation prompt.
                ResourceCalendarRestorator calendarRestorator = new ResourceCalendarRestorator();
                calendarRestorator.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestBOMD")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
               // Restores bills of materials through a static call that takes no arguments.
               BillOfMaterialsRestore.RestoreAllBoms();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestADB")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // Restores additional batch details, with string.Empty as the argument.
                RestoreAditionalBatchDetails.Restore(string.Empty);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestECL")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // Same pattern as the resource calendar branch, but for employee calendars.
                EmployeeCalendarRestorator calendarRestorator = new EmployeeCalendarRestorator();
                calendarRestorator.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestROR")
            {
                // This branch requires the data layer to be LicensedAndConnected. Otherwise it
                // shows three error lines and returns before any revaluation work.
                if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.LicensedAndConnected)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                    return;
                }

                // Holds the result of Restore. It stays false on the early return and in the
                // catch, so only a successful Restore leads to the configuration update below.
                bool shouldUpdateRollOverConfiguration = false;
                try
                {
                    // The configuration must be read before IsItemRevaluationNeeded is asked,
                    // since the check comes after ReadConfiguration.
                    var itemCostingRevaluationRestorer = new ItemRevaluationRestorer();

                    // load item costing revaluation restorer configuration from back end
                    itemCostingRevaluationRestorer.ReadConfiguration();

                    // When no revaluation is needed, the method returns with a status message, and
                    // the roll over configuration is left unchanged.
                    if (!itemCostingRevaluationRestorer.IsItemRevaluationNeeded())
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_ThereIsNoNeedToRunItemRevaluation");
                        return;
                    }

                    //start revaluation for today
                    shouldUpdateRollOverConfiguration = itemCostingRevaluationRestorer.Restore();
                    // A true result shows the success text in both the status bar and a message
                    // box. A false result shows only a status message.
                    if (shouldUpdateRollOverConfiguration)
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedSuccessfully");
                        Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("ItemRevaluationRestorer_FinishedSuccessfully"),
                            1, "Ok", "", "");
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedWithError");
                    }
                }
                catch (Exception ex)
                {
                    // The error is shown and registered, and the return skips the configuration
                    // update.
                    StatusBarTools.DisplayErrorMessage("ItemRevaluationRestorer_Failed", ex.Message);
                    StatusBarTools.DisplayMessage("ItemRevaluationRestorer_PleaseFixTheProblemsWithDataAndTryToRunItOnceAgain");
                    ExceptionHandler.RegisterError(ex.Message, true);
                    return;
                }

                // The update runs outside the try, so an exception from it is not reported through
                // the revaluation failure messages of the catch above.
                if (shouldUpdateRollOverConfiguration)
                {
                    UpdateRollOverConfiguration();
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestITC")
            {
                // There are two paths. With dynamic costing enabled, the manager runs under a
                // transaction status record; otherwise the older ItemCostingRestorer runs. The
                // outer catch covers the enabled check itself and the older path.
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                try
                {
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                    {
                        try
                        {
                            // The data layer check applies only to the dynamic costing path. When
                            // it fails, three errors are shown and the method returns without
                            // touching any transaction status.
                            if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.LicensedAndConnected)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Started");

                            // shouldEraseStatus turns true only when this call writes the status,
                            // so the finally erases only a status it wrote itself. For example, a
                            // stored status with an empty or dead connection id is taken over and
                            // erased at the end. A status held by a live connection stops the run,
                            // and the finally leaves that status in place.
                            var transactionChecker = new TransactionChecker();
                            var shouldEraseStatus = false;
                            try
                            {

                                if (transactionChecker.GetStatus())
                                {
                                    if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                    {
                                        // The existing status belongs to no live connection, so
                                        // this run claims it for ItemCosting.
                                        transactionChecker.SetStatus(TransactionEngineType.ItemCosting);
                                        shouldEraseStatus = true;
                                    }
                                    else
                                    {
                                        // The message shows the engine name, host name and
                                        // connection id of the run that still holds the status.
                                        StatusBarTools.DisplayMessage("ItemCostingRestoration_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(), transactionChecker.ConnectionHostName, transactionChecker.ConnectionId);
                                        return;
                                    }
                                }
                                else
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.ItemCosting);
                                    shouldEraseStatus = true;
                                }

                                // Answering Yes passes true as the manager's second constructor
                                // argument, and any other answer passes false.
                                var setSystemCostingOnBill = false;
                                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingRestoration_DoYouWantToDeleteAllDataMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                                {
                                    setSystemCostingOnBill = true;
                                }

                                // Initialize must come before Restore. Dispose runs even when
                                // either of them throws, and the exception then goes on to the
                                // catch below.
                                var manager = new ItemCostingRestorationManager("", setSystemCostingOnBill);
                                try
                                {
                                    manager.Initialize();
                                    manager.Restore(true);
                                }
                                finally
                                {
                                    manager.Dispose();
                                }

                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Finished");
                            }
                            finally
                            {
                                if (shouldEraseStatus)
                                {
                                    transactionChecker.EraseStatus();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures in the dynamic path, including those from the transaction
                            // checker, are registered and shown here. The status finally has
                            // already run by this point.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_Failure");
                        }
                    }
                    else
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Started");

                        // The older restorer reports success as a bool and does not throw on
                        // failure, so each outcome picks its own status message.
                        if (!new CylaLia.ProcessForce.API.Documents.Costing.Restoration.ItemCostingRestorer(string.Empty).Restore())
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_Failure");
                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Finished");
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_FailureException", e.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCT")
            {
                // Same structure as the item costing branch, but with the ResourceCosting engine
                // type and a manager that takes no constructor arguments. This branch asks no
                // confirmation question.
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                try
                {
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                    {
                        try
                        {
                            if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.LicensedAndConnected)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Started");

                            var transactionChecker = new TransactionChecker();
                            var shouldEraseStatus = false;
                            try
                            {
                                // The stored status is handled as in the item costing branch: an
                                // empty or dead connection id is taken over, and a live one stops
                                // the run.
                                if (transactionChecker.GetStatus())

                                {
                                    if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                    {
                                        transactionChecker.SetStatus(TransactionEngineType.ResourceCosting);
                                        shouldEraseStatus = true;
                                    }
                                    else
                                    {
                                        StatusBarTools.DisplayMessage("ResourceCostingRestoration_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(), transactionChecker.ConnectionHostName, transactionChecker.ConnectionId);
                                        return;
                                    }
                                }
                                else
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.ResourceCosting);
                                    shouldEraseStatus = true;
                                }

                                // Initialize runs before Restore, and Dispose runs in the finally
                                // even if either throws.
                                var manager = new ResourceCostingRestorationManager();
                                try
                                {
                                    manager.Initialize();
                                    manager.Restore();
                                }
                                finally
                                {
                                    manager.Dispose();
                                }

                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Finished");
                            }
                            finally
                            {
                                if (shouldEraseStatus)
                                {
                                    transactionChecker.EraseStatus();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_Failure");
                        }
                    }
                    else
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Started");

                        if (!new CylaLia.ProcessForce.API.Documents.Costing.Restoration.ResourceCostingRestorer(string.Empty).Restore())
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_Failure");
                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Finished");
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_FailureException", e.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Departments")
            {
                try
                {
                    // Opens the employee master data form, then selects the value "-9" in the
                    // combo box of item 45. Afterwards it checks what form has become active.
                    Form tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee);
                    try
                    {
                        tempForm.Freeze(true);
                        SAPbouiCOM.Items items = tempForm.Items;
                        Item item = items.Item("45");
                        ComboBox combo = item.Specific as ComboBox;
                        // The combo, item and items COM objects are released in the finally, in
                        // the reverse order of how they were obtained, even if Select throws.
                        try
                        {
                            combo.Select("-9", BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(combo);
                            Core.DI.Tools.Memory.ReleaseComObject(item);
                            Core.DI.Tools.Memory.ReleaseComObject(items);
                        }

                        // The form that is active after the selection is read, and it is recorded
                        // only when its type is 942.
                        Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                        string formKey = activeForm.UniqueID;

                        if (activeForm.TypeEx == "942")
                        {
                            // The key is the active form's UniqueID and the value is the employee
                            // form's UniqueID. A repeated key overwrites the old value, so each
                            // active form maps to its latest employee form.
                            if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(formKey))
                                EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[formKey] = tempForm.UniqueID;
                            else
                                EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.Add(formKey, tempForm.UniqueID);
                        }
                    }
                    finally
                    {
                        // The employee form is unfrozen and hidden, not closed. This also runs
                        // when the selection or the binding step fails.
                        tempForm.Freeze(false);
                        tempForm.VisibleEx = false;
                    }
                }
                catch { }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Branches")
            {
                // Mirrors the departments branch, but with combo item 46, form type 943 and the
                // branch bindings dictionary.
                try
                {
                    Form tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee);
                    try
                    {
                        tempForm.Freeze(true);
                        SAPbouiCOM.Items items = tempForm.Items;
                        Item item = items.Item("46");
                        ComboBox combo = item.Specific as ComboBox;
                        try
                        {
                            combo.Select("-9", BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(combo);
                            Core.DI.Tools.Memory.ReleaseComObject(item);
                            Core.DI.Tools.Memory.ReleaseComObject(items);
                        }

                        Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                        string formKey = activeForm.UniqueID;

                        if (activeForm.TypeEx == "943")
                        {
                            if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(formKey))
                                EmployeeMasterDataForm.EmployeeBranchesFormBindings[formKey] = tempForm.UniqueID;
                            else
                                EmployeeMasterDataForm.EmployeeBranchesFormBindings.Add(formKey, tempForm.UniqueID);
                        }
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                        tempForm.VisibleEx = false;
                    }
                }
                catch { }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestPickRef")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // Set only in the catch, so the finally shows the finished message only when the
                // restoration did not throw.
                bool exit = false;
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MOR5DocumentsResorationProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    try
                    {
                        var pAndpQueries = new  PickAndPackBaseQuerties();
                        // After a successful call, the return still runs the finally first, and
                        // with exit false that shows the finished message box and warning.
                        pAndpQueries.RestorePickDocumentReferences();

                        return;
                    }
                    catch (Exception ex)
                    {
                        // exit is set before the failure messages, so the finally that runs on
                        // this return adds no finished message.
                        exit = true;
                        Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MOR5DocumentsResorationProcessFailedMessage"), 1, "Ok", "", "");
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MOR5DocumentsResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                        return;
                    }
                    finally
                    {
                        if (!exit)
                        {
                            Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MOR5DocumentsResorationProcessFinishedMessage"), 1, "Ok", "", "");
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MOR5DocumentsResorationProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                        
                    }
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_MORSched")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_SyncMor")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // A failed result shows a status message and is then registered through
                // Result.Register with an empty string.
                Result result = ProductionOrderSynchronizer.Synchronize();
                if (result.Success) CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationSucess");
                else
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationFail");
                    result.Register("");
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RacaMORs")
            {
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                // Uses the same exit flag pattern as the pick reference branch: the return on
                // success runs the finally and shows the finished message, and an exception sets
                // exit so the finally stays silent.
                bool exit = false;

              

                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    try
                    {
                        // Updates account costing on every manufacturing order in one static query
                        // call.
                        CylaLia.ProcessForce.API.Queries.Query.CostingQueries.UpdateAccountCostingOnAllMORs();
                        return;
                    }
                    catch (Exception ex)
                    {
                        exit = true;
                        Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), 1, "Ok", "", "");
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                        return;
                    }
                    finally
                    {
                        if (!exit)
                        {
                            Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), 1, "Ok", "", "");
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestCHL")
            {
                // Licence validation runs before RestoreChangeLog, which has no confirmation
                // prompt.
                FormDispatcher.ValidateLicence(menuEvent.MenuUID);
           
                RestoreChangeLog(menuEvent);
            }
            else if (AppEngineManagerUI.IsAEForm(menuEvent.MenuUID))
            {
                AppEngineManagerUI.OpenForm(menuEvent.MenuUID);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_HltChck")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else
            {
                // Dispatch can return null, and then nothing is loaded and the menu goes ahead
                // unchanged. This is where 5890, whtThsCtx, 4876 and any other unlisted UID end
                // up.
                CylaLia.Core.UI.Forms.IFormInitializer formInitializer = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID);
                if (formInitializer != null)
                {
                    formInitializer.LoadForm();
                }
            }
        }

        /// <summary>
        /// The outer catch covers the two lookup queries, and the inner one covers the per-UDO
        /// loop. Either of them shows the failure message box and status text and registers the
        /// error without adding it to the errors list.
        /// </summary>
        private void RestoreChangeLog(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                // Every DORBEFEN UDO gets its child line ids renumbered through the stored procedure,
                // except document entries listed as having duplicated U_LineNum. The progress
                // bar's maximum is the UDO count plus one.
                List<Tuple<string, string>> udoObjectsCodes = GetUdoObjectsCodes();
                Dictionary<string, List<int>> duplicatedULineNumsObjects = GetDuplicatedULineNumsObjects();

                // One QueryManager is reused: first for each DocEntry list, then for each stored
                // procedure call, with CommandText set before every Execute.
                QueryManager queryManager = new QueryManager();
                // When no DORBEFEN UDO is found, no progress bar and no message appears.
                if (udoObjectsCodes.Count > 0)
                {
                    string updateQuery;
                    ProgressBarManager progressBarManager = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), udoObjectsCodes.Count + 1);
                    try
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessStarted"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        // The list is cleared for each UDO, so each UDO's procedure calls use only
                        // its own document entries.
                        List<int> tempULineNumsDocEntriesToUpdate = new List<int>();
                        // Collects failures across all documents, so a single failed call does not
                        // stop the others from running.
                        bool anyDocumentFailed = false;
                        foreach (Tuple<string, string> objectCode in udoObjectsCodes)
                        {
                            tempULineNumsDocEntriesToUpdate.Clear();
                            // The UDO's TableName is used as the table after an @ prefix, with any
                            // double quote doubled so the name stays inside the quoted identifier.
                            // For example, a table X becomes FROM "@X".
                            queryManager.CommandText = string.Format("SELECT \"DocEntry\" FROM \"@{0}\"", objectCode.Item2.Replace("\"", "\"\""));
                            using (CTRecordset rec = queryManager.Execute())
                                for (int i = 0; i < rec.RecordCount; i++)
                                {
                                    // Documents are excluded by the UDO Code in Item1, not by the
                                    // table name in Item2. Every path through the loop calls
                                    // MoveNext once, including the skip path.
                                    if (duplicatedULineNumsObjects.ContainsKey(objectCode.Item1) && duplicatedULineNumsObjects[objectCode.Item1].Any(p => p == rec.Fields.Item("DocEntry").Value))
                                    {
                                        rec.MoveNext();
                                        continue;
                                    }

                                    tempULineNumsDocEntriesToUpdate.Add(rec.Fields.Item("DocEntry").Value);
                                    rec.MoveNext();
                                }

                            // Single quotes are doubled so the code stays inside the SQL string
                            // literal. For example, O'X becomes 'O''X'.
                            string escapedObjectCode = objectCode.Item1.Replace("'", "''");
                            foreach (int tempDocEntry in tempULineNumsDocEntriesToUpdate)
                            {
                                // Uses EXEC on SQL Server and CALL on any other database type.
                                // A failing document is recorded and the rest still get
                                // processed.
                                if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                                {
                                    // For example, a code of DORBEFEN_A with document entry 15
                                    // gives EXEC DORBEFEN_UpdateUDOChildLineId 'DORBEFEN_A',15.
                                    updateQuery = string.Format("EXEC DORBEFEN_UpdateUDOChildLineId '{0}',{1}", escapedObjectCode, tempDocEntry);
                                }
                                else//HDB
                                {
                                    updateQuery = string.Format("CALL \"DORBEFEN_UpdateUDOChildLineId\" ('{0}', {1});", escapedObjectCode, tempDocEntry);
                                }
                                queryManager.CommandText = updateQuery;
                                try
                                {
                                    // The result is disposed at once because only the procedure's
                                    // effect is needed.
                                    using (queryManager.Execute())
                                    {
                                    }
                                }
                                catch (Exception docEx)
                                {
                                    anyDocumentFailed = true;
                                    ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(docEx.Message, docEx);
                                }
                            }
                            // The progress bar moves once per UDO, not once per document.
                            progressBarManager.NextPosition();
                        }
                        // Per-document failures get a single summary message after all UDOs have
                        // been processed. With no failures, only the success status text is shown.
                        if (anyDocumentFailed)
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_RestoreChangeLogRogressBarFinished"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                    }
                    finally
                    {
                        // The progress bar is stopped and disposed on every path once it has been
                        // created.
                        progressBarManager.Stop();
                        progressBarManager.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns each UDO whose Code starts with DORBEFEN as a pair of Code and TableName, in the
        /// order the query returns them. With no rows, the list is empty.
        /// </summary>
        private List<Tuple<string, string>> GetUdoObjectsCodes()
        {
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();

            QueryManager queryManager = new QueryManager();
            queryManager.CommandText = "SELECT \"Code\", \"TableName\" FROM \"OUDO\" WHERE \"Code\" LIKE 'DORBEFEN%'";
            using (CTRecordset rec = queryManager.Execute())
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    retList.Add(new Tuple<string, string>(rec.Fields.Item("Code").Value, rec.Fields.Item("TableName").Value));
                    rec.MoveNext();
                }

            return retList;
        }
        /// <summary>
        /// Merges the rows of two system queries into a map from object code to the document
        /// entries to skip. Rows with a docEntry of zero or less, or an empty objectCode, are
        /// ignored.
        /// </summary>
        private Dictionary<string, List<int>> GetDuplicatedULineNumsObjects()
        {
            Dictionary<string, List<int>> dupObjDocEntries = new Dictionary<string, List<int>>();

            QueryManager queryManager = new QueryManager();
            int tempDocEntry = 0;
            string tempObjCode = string.Empty;
            queryManager.CommandText = SystemQueries.GetDuplicatedULineNumsObj();
            using (CTRecordset rec = queryManager.Execute())
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    // The docEntry and objectCode columns are read by name, so both queries must
                    // return columns with these names.
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    tempObjCode = rec.Fields.Item("objectCode").Value;
                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempObjCode))
                    {
                        if (dupObjDocEntries.ContainsKey(tempObjCode))
                        {
                            // The first query adds each entry only once per code. For example,
                            // rows (A,5), (A,5) and (B,7) give A:[5] and B:[7].
                            if (!dupObjDocEntries[tempObjCode].Any(p => p == tempDocEntry))
                                dupObjDocEntries[tempObjCode].Add(tempDocEntry);
                        }
                        else
                        {
                            dupObjDocEntries.Add(tempObjCode, new List<int>() { tempDocEntry });
                        }
                    }
                    rec.MoveNext();
                }

            queryManager.CommandText = SystemQueries.GetDuplicatedULineNumsLogs();
            using (CTRecordset rec = queryManager.Execute())
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    tempObjCode = rec.Fields.Item("objectCode").Value;
                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempObjCode))
                    {
                        // The second query appends without checking for duplicates. Following the
                        // example above, rows (A,5) and (C,2) give A:[5,5] and C:[2]. The repeat
                        // has no effect, since the list is only tested with Any.
                        if (dupObjDocEntries.ContainsKey(tempObjCode))
                            dupObjDocEntries[tempObjCode].Add(tempDocEntry);
                        else
                        {
                            dupObjDocEntries.Add(tempObjCode, new List<int>() { tempDocEntry });
                        }
                    }
                    rec.MoveNext();
                }

            return dupObjDocEntries;
        }

        private void UpdateRollOverConfiguration()
        {
            // On SQL Server the literal gets the N prefix and becomes N'Y'. On other databases it
            // gets the lowercase n and becomes n'Y'.
            var t = CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n";
            // Sets U_ROFinished on every row of @DORBEFEN_CONFIG.
            var command = $"UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROFinished\" = {t}'Y'";
            // The DI API recordset is released in the finally, whether DoQuery succeeds or throws.
            var recordSet = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

            try
            {
                recordSet.DoQuery(command);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Makes sure the form has the MaxiForm (length 10) and MaxGridUDS (length 40) user data
        /// sources. Item throws when a source is missing, and only then is it added, so repeated
        /// calls leave existing sources and their values as they are.
        /// </summary>
        private static void CheckAndAddResizeUDS(Form frm)
        {
            try
            {
                frm.DataSources.UserDataSources.Item("MaxiForm");
            }
            catch
            {
                frm.DataSources.UserDataSources.Add("MaxiForm", BoDataType.dt_SHORT_TEXT, 10);
            }
            try
            {
                frm.DataSources.UserDataSources.Item("MaxGridUDS");
            }
            catch
            {
                frm.DataSources.UserDataSources.Add("MaxGridUDS", BoDataType.dt_SHORT_TEXT, 40);
            }
        }

        /// <summary>
        /// Runs after the application has handled the menu. The if chain handles DORBEFEN_7, 1282,
        /// or any other UID, and the 8802 check below it is separate, so 8802 also passes through
        /// the final else of that chain first.
        /// </summary>
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                // Completes the form that OnMenuClickBefore loaded for the same UID. It uses the
                // active form because the new form is expected to be the active one after loading.
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(menuEvent.MenuUID).InitializeForm(GetApplication().Forms.ActiveForm);
            }
            else if (menuEvent.MenuUID.Equals("1282"))
            {
                // A new licence plate document is created and only its header is loaded into the
                // current form. The flag is then cleared so the next Add click on another form is
                // not treated as a licence plate.
                if (isAddButtonPressedOnLicensePlate)
                {
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as CylaLia.ProcessForce.API.Documents.LicencePlate.ILicencePlate).LoadToForm(menuEvent.CurrentForm, new string[] { "header" });
                    isAddButtonPressedOnLicensePlate = false;
                }
                else if (menuEvent.CurrentForm.TypeEx == "DORBEFEN_ORAC")
                {
                    // On a resource accounting form in add mode, the rscAcct grid gets one row per
                    // account property, and each row's title column is filled from
                    // ResourceAccountingTitles by row index.
                    var titles = new ResourceAccountingTitles();
                    Form oForm = menuEvent.CurrentForm;
                    oForm.Freeze(true);
                    try
                    {
                        Grid oGrid = oForm.Items.Item("rscAcct").Specific as Grid;
                        // The row count comes from reflection over the Accounts object's
                        // properties of a new resources accounting document. Adding an account
                        // property that starts with U_ therefore adds a grid row.
                        var props = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                        var count = GetAccountsCount(props);
                        var dataTable = oGrid.DataTable;
                        // Clearing the rows before adding them means the grid always ends with
                        // exactly count rows, whatever it held before.
                        dataTable.Rows.Clear();
                        dataTable.Rows.Add(count);
                        for (int i = 0; i < count; i++)
                        {
                            dataTable.SetValue("title", i, titles.GetTitle(i));
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            else
            {
                try
                {
                    // For every other menu, an active form of type DORBEFEN_OverheadType gets its
                    // translated title back. Any failure here is swallowed.
                    Form oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    if (oForm.TypeEx == "DORBEFEN_OverheadType")
                        oForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadTypesForm_Title");
                }
                catch { }
            }

            if (menuEvent.MenuUID == "8802")
            {
                Form frm = menuEvent.CurrentForm;
                // Only form types that have a registered item event handler get the maximize
                // handling.
                if (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(frm.TypeEx) != null)
                {
                    // The UID of the item that fills the form is stored in MaxGridUDS. When no
                    // item fills it, an empty string is stored.
                    string tmpMaximizedItemUID = ReturnItemUIDIfIsMaximized(frm);
                    CheckAndAddResizeUDS(frm);
                    frm.DataSources.UserDataSources.Item("MaxGridUDS").Value = tmpMaximizedItemUID;
                    // Runs only when no item fills the form and MaxiForm still holds a value.
                    // MaxiForm is cleared first, so the next 8802 event skips this step.
                    if (string.IsNullOrEmpty(tmpMaximizedItemUID)
                        && !string.IsNullOrEmpty(frm.DataSources.UserDataSources.Item("MaxiForm").Value))
                    {
                        frm.DataSources.UserDataSources.Item("MaxiForm").Value = string.Empty;
                        try
                        {
                            frm.Freeze(true);
                            // Under Freeze, the form steps through the other state and back, so it
                            // ends in the state it started in. For example, a maximized form goes
                            // to restore and then back to maximized.
                            if (frm.State == BoFormStateEnum.fs_Maximized)
                            {
                                frm.State = BoFormStateEnum.fs_Restore;
                                frm.State = BoFormStateEnum.fs_Maximized;
                            }
                            else
                            {
                                frm.State = BoFormStateEnum.fs_Maximized;
                                frm.State = BoFormStateEnum.fs_Restore;
                            }
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts properties whose names start with U_, other than U_Title and U_LineNum. For
        /// example, U_Title, U_LineNum, U_A, U_B and Code give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach(var prop in accountsProps) 
            {
                if(prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    count++;
                }
            }
            return count;
        }

        private void RestoreItemDetails()
        {
            // Starts true and turns false only when there are no items to restore. The creation
            // loop runs only while it is true.
            bool shouldExitItemDetails = true;
            // Set by either failure path. Once set, it stops the costing pass and the finished
            // messages in the finally.
            bool shouldExitItemDetailsBecauseOfCostingError = false;
            int restoredItemsCount = 0; ;
            if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
            {
                try
                {
                    // The suspension is turned on only when dynamic costing is enabled, but the
                    // finally always resets it to false.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                    {
                        //ONLY ON THE BEGINING OF RestoreItemDetails() method
                        //this stops data from passing to DORBEFEN_IDT_DETAIL Udt tables from DORBEFEN_OIDT 
                        ItemCostingRestorationManager.SuspendItemCostingRestoration = true;
                    }

                    // Clears the old data in @DORBEFEN_IDT1 through @DORBEFEN_IDT13 and then
                    // @DORBEFEN_OIDT. Each clear is independent, and a failure is ignored so the
                    // remaining tables are still cleared.
                    for (int i = 1; i <= 13; i++)
                    {
                        try
                        {
                            SystemQueries.RestoreItemDetailsRemoveOldData("", $"@DORBEFEN_IDT{i}");
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        //ItemDetails Full Costing Table
                        SystemQueries.RestoreItemDetailsRemoveOldData("", "@DORBEFEN_OIDT");
                    }
                    catch
                    {
                    }
                    // The recordset is disposed when the block ends. The progress bar maximum is
                    // the item count plus one.
                    using (var restorationItems = SystemQueries.GetItemsToRestoreItemDetails())
                    {
                        ProgressBarManager progressBarManager = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), restorationItems.RecordCount + 1);
                        try
                        {
                                
                                if (restorationItems.RecordCount == 0)
                                {
                                    shouldExitItemDetails = false;
                                }
                                if (shouldExitItemDetails)
                                {
                                    int itemsToRestoreLeft = restorationItems.RecordCount;
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStarted", itemsToRestoreLeft), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                                    for (int c = 0; c < restorationItems.RecordCount; c++)
                                    {
                                        // One ItemDetails document is created and added for each
                                        // returned row, with its item code taken from the first
                                        // field of that row.
                                        IItemDetails iDT = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                                        iDT.U_ItemCode = restorationItems.Fields.Item(0).Value; //new items's code
                                        // Every document is added with CFG_RestoreItemCosting set
                                        // to "N". When dynamic costing is enabled, a single
                                        // costing pass runs later, in the finally.
                                        iDT.CFG_RestoreItemCosting = "N";
                                        iDT.Add();
                                        restoredItemsCount++;

                                        // Every 15th item, pending timer messages are removed and
                                        // the progress text is refreshed. For example, c = 0, 15
                                        // and 30 show 1/N, 16/N and 31/N.
                                        if ((c % 15) == 0)
                                        {
                                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                                            //to make sure Item Details Form is enable.
                                            progressBarManager.SetText($"{c + 1}/{itemsToRestoreLeft}");
                                        }


                                        // MoveNext comes before NextPosition, so the progress bar
                                        // advances once per item after the item has been added.
                                        restorationItems.MoveNext();
                                        progressBarManager.NextPosition();
                                    }
                                }

                                // Inventory lines are updated even when no item was restored.
                                ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
                            
                        }

                        finally
                        {
                            progressBarManager.Stop();
                            progressBarManager.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in clearing, reading or adding stops the loop. The flag then keeps
                    // the finally from running the costing pass or showing a finished message.
                    shouldExitItemDetailsBecauseOfCostingError = true;
                    Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), 1, "Ok", "", "");
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                }
                finally
                {
                    //OneOnly at the end of StartItemCostingRestoration() method
                    //revmoes the above time blocade
                    ItemCostingRestorationManager.SuspendItemCostingRestoration = false;
                    // Item costing runs once, after all item details exist, and only when nothing
                    // failed earlier and dynamic costing is enabled.
                    if (!shouldExitItemDetailsBecauseOfCostingError && DynamicCostingDataManager.IsDynamicCostingEnabled())
                    {
                        if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.LicensedAndConnected)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingResorationProcessStarted"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                            var manager = new ItemCostingRestorationManager("", false);
                            try
                            {
                                manager.Initialize();
                                // Restore(false) is used here, and the manager is constructed with
                                // false. The RestITC branch uses true for Restore and for the
                                // constructor when the user answers Yes.
                                manager.Restore(false);
                            }
                            catch (Exception ex)
                            {
                                shouldExitItemDetailsBecauseOfCostingError = true;
                                Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedCostingMessage"), 1, "Ok", "", "");
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedCostingMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                            }
                            finally
                            {
                                manager.Dispose();
                            }
                        }
                    }

                    // The finished message includes the number of created documents when it is
                    // above zero. Otherwise it uses the plain finished text.
                    if (!shouldExitItemDetailsBecauseOfCostingError)
                    {
                        if (restoredItemsCount > 0)
                        {
                            Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedItemsMessage", restoredItemsCount), 1, "Ok", "", "");
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedItemsMessage", restoredItemsCount), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);

                        }
                        else
                        {
                            Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedMessage"), 1, "Ok", "", "");
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                }            
            }
           
        }

        /// <summary>
        /// Returns the uid of the item whose height and width are equal to the form's client_height
        /// and client_width. When several items match, the last one wins, and when none match the
        /// result is an empty string.
        /// </summary>
        private string ReturnItemUIDIfIsMaximized(Form frm)
        {
            // The form XML must contain the Application, forms, action, form and items path. Each
            // item must have height and width attributes, or reading .Value on the missing
            // attribute throws.
            XDocument doc = XDocument.Parse(frm.GetAsXML());
            var items =
                from i in doc.Element("Application")
                    .Element("forms")
                    .Element("action")
                    .Element("form")
                    .Element("items")
                    .Element("action").Elements("item")
                select i;

            string retValue = "";

            XElement activeForm = doc.Element("Application").Element("forms").Element("action").Element("form");
            string activeFormWidth = activeForm.Attribute("client_width").Value;
            string activeFormHeight = activeForm.Attribute("client_height").Value;
            foreach (XElement i in items)
            {
                string tempHeight = i.Attribute("height").Value;
                string tempWidth = i.Attribute("width").Value;
                // The sizes are compared as text, so they must be written in exactly the same
                // form. For example, an item of 800 by 600 on a form with a client area of 800 by
                // 600 matches.
                if ((tempHeight == activeFormHeight) && (tempWidth == activeFormWidth))
                {
                    retValue = i.Attribute("uid").Value;
                }
            }
            return retValue;
        }
    }

    #endregion
}
