/*
 * Handles user-interface events for the DORBEFEN_PDCSettings form. It resizes the form from a
 * layout file and enables the resource-code field only for one schedule choice. It replaces two
 * choose-from-list lookups with the shared DataSelectorForm and writes the chosen query or view
 * back to the form. It also clears the task-list fields when that text box is emptied. A lookup
 * opened in OnChooseFromListBefore returns its choice through OnDataSelectionAfter. Every edit
 * that writes to the form follows the same pattern: build an IPDCSettings bean, load it from the
 * form, change fields, then load it back to the form.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using CylaLia.Core.ModelEntitites;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.Custom.ManufacturingOrders360;
using CylaLia.ProcessForce.UI.Forms.RejectsInformation;
using CylaLia.ProcessForce.UI.Forms.SimulationHistory;
using System;
using System.Linq;
using System.Windows;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Documents.RejectsNonconformances;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.ModelEntitites.IModelEntites;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.ModelEntites;
using CylaLia.ProcessForce.API.Documents.WorkOrder;
using CylaLia.ProcessForce.BOM;
using CylaLia.ProcessForce.Simulation.Engine;
using CylaLia.ProcessForce.API.Documents.ManufacturingTemplates;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.API.Core.ModelEntity;
using CylaLia.Core.UI.Events.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize data is read once, when the handler is built, so a missing or broken layout file
        /// makes construction itself fail.
        /// </summary>
        public PDCSettingsEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is relative to the process's current directory, not to the
                // assembly location.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml");
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, "Error initializing resize values" + e.Message, e);
                // Rethrowing after the warning means a resize setup failure is not silently
                // ignored.
                throw;
            }
        }
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form thisForm = itemEvent.CurrentForm;
                // Hidden forms are skipped, so the layout is applied only to forms the user can
                // see.
                if (thisForm.Visible)
                {
                    formresizer.Resize(ref thisForm);
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, "Form Resize Error:" + e.Message, e);
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool ret;
            try
            {
                // Only forms of type DORBEFEN_PDCSettings are routed to this handler; every other
                // form type is left to other handlers.
                ret = itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
                return ret;
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, e.Message, e);
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the default-schedule combo is handled; other combo selections on the form
                // are ignored here.
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    Form thisForm = itemEvent.CurrentForm;
                    Item dftSchCbxItm = thisForm.Items.Item("dftSchCbx");
                    ComboBox cmb = (ComboBox)dftSchCbxItm.Specific;
                    Item rscCodeTxB = thisForm.Items.Item("rscCodeTxB");
                    // Trim makes a value such as " R " count as "R", which enables the
                    // resource-code field; any other value, including an empty one, disables it.
                    if (cmb.Value.Trim() == "R")
                        rscCodeTxB.Enabled = true;
                    else
                        rscCodeTxB.Enabled = false;
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, $"FormUID:{FormUID},UID:{itemEvent.ItemUID},TYPE:{itemEvent.FormTypeEx}\n" + e.Message, e);
                throw;
            }

        }

        /// <summary>
        /// Receives the row chosen in DataSelectorForm. The case labels below match the list IDs
        /// that OnChooseFromListBefore passes to OpenForm.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // A null Values collection is ignored, so nothing on the form changes in that
                // case.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings")
                    if (evargs.Values != null)
                    {
                        switch (evargs.Type)
                        {
                            case "IC":
                                bool resetCategoty = false;
                                // An empty selection for the query list means the user cleared the
                                // choice, so the task list is reset instead of being set.
                                if (evargs.Values.Count == 0)
                                    resetCategoty = true;

                                try
                                {
                                    Form frm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    // Moving from OK to update mode marks the form as changed, so
                                    // the user can save the new values.
                                    if (frm.Mode == BoFormMode.fm_OK_MODE)
                                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    // The bean is created with an empty key and filled from the
                                    // form's current contents, so only the fields set below change
                                    // when it is written back.
                                    IPDCSettings pdcSettings = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                                    (pdcSettings as UIUDOBean).LoadFromForm(frm);
                                    if (resetCategoty)
                                    {
                                        // A task-list ID of -1 with an empty query name is the
                                        // cleared state; OnValidateAfter writes the same pair.
                                        pdcSettings.U_TaskListID = -1;
                                        pdcSettings.QueryName = "";
                                    }
                                    else
                                    {
                                        // Multiple selection is off for this list, so only the
                                        // first selected row is used.
                                        var selectedItem = evargs.Values.First();

                                        // IntrnalKey is the third, hidden column of the query-list
                                        // grid, so it reaches this handler even though the user
                                        // never sees it.
                                        pdcSettings.U_TaskListID= (int)selectedItem.Value["IntrnalKey"];
                                        pdcSettings.QueryName = (string)selectedItem.Value["QName"];
                                    }

                                    (pdcSettings as UIUDOBean).LoadToForm(frm);
                                }
                                catch (Exception e)
                                {
                                    // The inner exception is wrapped and then logged and rethrown
                                    // by the outer catch.
                                    throw new Exception(e.Message,e);
                                }
                                break;
                            case "CFL_MltRsc":
                                // The view is written only when exactly one row comes back; an
                                // empty or larger selection leaves the form unchanged.
                                if (evargs.Values.Count == 1)
                                {
                                    try
                                    {
                                        Form frm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                        if (frm.Mode == BoFormMode.fm_OK_MODE)
                                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        IPDCSettings pdcSettings = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                                        (pdcSettings as UIUDOBean).LoadFromForm(frm);
                                        var selectedItem = evargs.Values.First();
                                        // Code is the first column of the view list and is stored
                                        // as the multiple-resources view.
                                        pdcSettings.U_MultipleResourcesView = (string)selectedItem.Value["Code"];
                                        (pdcSettings as UIUDOBean).LoadToForm(frm);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new Exception(e.Message, e);
                                    }
                                }

                                break;
                            default:
                                // Selections from any other list type are ignored.
                                return;
                    }
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Replaces the standard choose-from-list for two list IDs with the custom
        /// DataSelectorForm. The selector's settings are shared properties, so each one is set
        /// before OpenForm is called.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = (ChooseFromListEvent)itemEvent.CFL_Event;
                switch (cfl.ChooseFromListUID)
                {
                    case "IC":
                        // The query list joins saved queries to their categories, so each row
                        // shows a category name and a query name.
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                            Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")
                        };
                        // The three flags line up with the three selected columns: category and
                        // name are shown, and the internal key stays hidden.
                        DataSelectorForm.GridVisibles = new bool[] { true, true, false };
                        DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                        // Turning off the bubble event stops the standard list from opening
                        // alongside the custom selector.
                        SetBubbleEvent(false);
                        return;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            // Lists the code and name of each row in the user table @CT_GR_OSVW.
                            string qText = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                            // Running the query once before opening the selector means that a
                            // failure, such as the table not existing, is raised here and caught
                            // below.
                            using (var r = new CylaLia.Core.DI.Database.QueryManager { CommandText = qText }.Execute(string.Empty))
                            {

                            }
                            DataSelectorForm.DataTable = qText;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[]
                            {
                                Translation.GetTranslatedMessage("CodeColumnDescription"),
                                Translation.GetTranslatedMessage("NameColumnDescription")
                            };
                            // Both columns are shown; unlike the query list, there is no hidden
                            // key column.
                            DataSelectorForm.GridVisibles = new bool[] { true, true };
                            DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                            return;

                        }
                        catch (Exception e)
                        {
                            // The standard list stays suppressed even on failure, and the error is
                            // wrapped with a translated message before the outer catch logs it.
                            SetBubbleEvent(false);
                            throw new Exception($"{Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {e.Message}", e);
                        }

                    default:
                        // Other list IDs keep their standard choose-from-list behaviour.
                        return;
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, e.Message, e);
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This reacts only when the task-list text box was actually edited, not on every
                // validation of it.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst")
                {
                    // A null or empty text means the user cleared the field. The bean's task-list
                    // ID and query name are then reset to match.
                    if (string.IsNullOrEmpty((string)((EditText)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Value))
                    {
                        IPDCSettings pdcSettings = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                        (pdcSettings as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        pdcSettings.U_TaskListID = -1;
                        pdcSettings.QueryName = "";
                        (pdcSettings as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Handles the resource-code list, which still uses the standard choose-from-list rather
        /// than DataSelectorForm.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                // Checks for a null selection or zero rows before reading any value, so a
                // cancelled choice changes nothing.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 &&
                    cflEvent.ChooseFromListUID == "CFL_ResCode")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    IPDCSettings pdcSettings = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                    (pdcSettings as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        // Only the first selected row's U_RscCode is used.
                        pdcSettings.U_RscCode = (string)cflEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    }
                    catch
                    {
                        // If that value cannot be read or cast, the resource code is cleared
                        // instead of the error being passed on.
                        pdcSettings.U_RscCode = string.Empty;
                    }
                    (pdcSettings as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception e)
            {
                Core.Logging.Log.Warning(this, e.Message, e);
                throw;
            }
        }
    }
}
