/*
 * Handles UI events for the form type DORBEFEN_TempCheck, which edits a template checkpoint
 * document with a findings matrix (DORBEFEN_TCH1) and a values matrix (DORBEFEN_TCH2). Nearly
 * every handler follows the same cycle: take the current form, create an empty TemplateCheckpoint
 * document from UdoFactoryClass, fill it with LoadFromForm, read or change it, and where it
 * changed write it back with LoadToForm. Link and link-arrow handlers only read the document to
 * decide whether to open a related form, and then cancel default handling. Every COM object a
 * handler takes from the form or event is released in a finally block, and UI redraw is frozen
 * around multi-step updates.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// The attribute registers this handler for the DORBEFEN_TempCheck form type, and HandleEvent
    /// below checks the same string per event, so both must change together.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fills the inherited _validateItems list with the header text boxes for code, class,
        /// category, item code and scope, plus the findings matrix ID. The initial capacity of 1
        /// only sizes the list at first; the list grows as the six entries are added.
        /// </summary>
        public TemplateCheckpointEventHandler()
        {
            _validateItems = new List<string>(1);
            _validateItems.Add("CodeTbx");
            _validateItems.Add("MiClassTbx");
            _validateItems.Add("MiCtgTbx");
            _validateItems.Add("MiCodeTbx");
            _validateItems.Add("ChScopeTbx");
            _validateItems.Add("DORBEFEN_TCH1");
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown that suppresses matrix loads. If it
        /// holds a positive integer, this load is cancelled and the counter drops by one. For
        /// example, "2" cancels this load and stores "1", the next load is cancelled and stores
        /// "0", and the load after that goes through. If the value is zero, negative or not
        /// numeric, the load is not cancelled, because a failed conversion is caught and the method
        /// returns.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var sources = form.DataSources;
                var uds = sources.UserDataSources;
                var load = uds.Item("Load");

                try
                {
                    // Convert.ToInt32 throws on non-numeric text, and the empty catch below turns
                    // that into a plain return.
                    int count = Convert.ToInt32(load.ValueEx);
                    if (count > 0)
                    {
                        // Cancelling must come before the decrement, so that a later write failure
                        // cannot let the load go through.
                        SetBubbleEvent(false);
                        load.ValueEx = (count - 1).ToString();
                        return;
                    }
                }
                catch { return; }
                finally
                {
                    // Objects are released in reverse order of how they were obtained, from the
                    // data source item out to the form. This runs on every exit path, including
                    // the early return and the swallowed exception.
                    Memory.ReleaseComObject(load);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(sources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Handles the header link buttons. Each branch loads the document only to read one header
        /// field, opens the related form when that field has a value, and always cancels the
        /// platform's default link handling.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "MiClassLnk")
                    {
                        try
                        {
                            // The document is created empty and then filled from the form, so it
                            // reflects what is currently on screen, including unsaved edits.
                            ITemplateCheckpoint doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (doc as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(doc.U_MIClass))
                            {
                                // The class form is opened with a null key, so no specific record
                                // is requested; the only condition is that the header class field
                                // is filled in.
                                FormDispatcher.Dispatch("DORBEFEN_Class")
                                    .LoadForm((string)null);
                            }
                        }
                        finally
                        {
                            // The finally block cancels default handling even when the field is
                            // empty or opening the form throws, so the built-in link behaviour
                            // never runs for this button.
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ItemUID == "MiCtgLnk")
                    {
                        try
                        {
                            ITemplateCheckpoint doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (doc as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(doc.U_MICategory))
                            {
                                FormDispatcher.Dispatch("DORBEFEN_Category")
                                    .LoadForm((string)null);
                            }
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ItemUID == "MiCodeLnk")
                    {
                        try
                        {
                            ITemplateCheckpoint doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (doc as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(doc.U_MICode))
                            {
                                // Unlike the class and category links, this branch opens the
                                // maintainable item's master data form keyed by the header item
                                // code.
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", doc.U_MICode, ObjectTypes.MaintainableItem, false);
                            }
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ItemUID == "TempMOLnk")
                    {
                        try
                        {
                            ITemplateCheckpoint doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (doc as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(doc.U_TemplateMainOrder))
                            {
                                // Opens the template maintenance order master data form keyed by
                                // the header's template order code.
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", doc.U_TemplateMainOrder, ObjectTypes.TemplateMaintenanceOrder, false);
                            }
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ItemUID == "MoPrtyLnk")
                    {
                        try
                        {
                            ITemplateCheckpoint doc = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (doc as UIUDOBean).LoadFromForm(form);
                            // The priority form opens with no field check, so it opens even when
                            // no priority is set. The loaded document is not read in this branch.
                            FormDispatcher.Dispatch("DORBEFEN_Priority")
                                    .LoadForm((string)null);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Handles button and tab presses after the platform has processed them. Each action branch
        /// reloads the document, changes it, writes it back to the form, and marks the form as
        /// modified.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Runs for every pressed item before the switch, so tab presses change the
                    // folder settings even though they have no case of their own.
                    ChangeFolder(form, itemEvent.ItemUID);

                    switch (itemEvent.ItemUID)
                    {
                        case "SelectBtn":
                            try
                            {
                                // Redraw is frozen so that the reload and rewrite of the whole
                                // form appears as a single change. The finally block unfreezes it
                                // even if a step throws.
                                form.Freeze(true);
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);

                                // Toggles the Select flag on every finding that has a code; see
                                // SelectDeselectFindings for how the direction is chosen.
                                SelectDeselectFindings(udo);

                                (udo as UIUDOBean).LoadToForm(form);
                                // The form switches from OK to Update mode so it shows unsaved
                                // changes after the programmatic edit. Find and Add modes are left
                                // as they are.
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;

                        case "ImportBtn":
                            try
                            {
                                form.Freeze(true);
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);
                                // ImportFindings exists on the concrete TemplateCheckpoint class,
                                // so the interface reference is cast to it. Its boolean result
                                // controls whether the form is marked as modified below.
                                var result = (udo as global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint.TemplateCheckpoint).ImportFindings();
                                (udo as UIUDOBean).LoadToForm(form);
                                // The form is rewritten from the document either way, but it is
                                // only marked as modified when the import reports success.
                                if (result && form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;

                        case "FollowCbx":
                            try
                            {
                                form.Freeze(true);
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);
                                // This branch passes false as the last SetControls argument, while
                                // the combo and form-status handlers pass true.
                                TemplateCheckpointForm.SetControls(form, udo, false);
                                (udo as UIUDOBean).LoadToForm(form);
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;

                        default:
                            break;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Handles link arrows inside the findings matrix columns. The row's values decide whether
        /// to open the findings, class or category form, and default link handling is always
        /// cancelled for these three columns.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "DORBEFEN_TCH1")
                    {
                        if (itemEvent.ColUID == "ColFndCode")
                        {
                            try
                            {
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);
                                (udo.Findings as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                // The findings form opens only when the clicked row has a finding
                                // code; an empty row is cancelled without opening anything.
                                if (string.IsNullOrEmpty(udo.Findings.U_FindCode) == false)
                                {
                                    FormDispatcher.Dispatch("DORBEFEN_InsFind")
                                        .LoadForm((string)null);
                                }
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        else if (itemEvent.ColUID == "ColMiClass")
                        {
                            try
                            {
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);
                                (udo.Findings as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(udo.Findings.U_MIClass) == false)
                                {
                                    // Opens the class form with a null key when the row has a
                                    // class, in the same way as the header class link.
                                    FormDispatcher.Dispatch("DORBEFEN_Class")
                                        .LoadForm((string)null);
                                }
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        else if (itemEvent.ColUID == "ColMiCtg")
                        {
                            try
                            {
                                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                (udo as UIUDOBean).LoadFromForm(form);
                                (udo.Findings as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(udo.Findings.U_MICategory) == false)
                                {
                                    // Opens the category form with a null key when the row has a
                                    // category.
                                    FormDispatcher.Dispatch("DORBEFEN_Category")
                                        .LoadForm((string)null);
                                }
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Narrows choose-from-list queries before the list opens, using the header values
        /// currently on the form. The document is loaded once, before the switch, so every case can
        /// read those values.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cflEvent = itemEvent.CFL_Event;
                try
                {
                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                    (udo as UIUDOBean).LoadFromForm(form);
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_HdrMiCategory":
                            {
                                var fields = form.ChooseFromLists;
                                var chooseFromList = fields.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                    // The category list is restricted by the header class together
                                    // with "MI". When the header class is empty, the condition is
                                    // built from an empty string.
                                    chooseFromList.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(udo.U_MIClass, "MI"));
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(chooseFromList);
                                    Memory.ReleaseComObject(fields);
                                }
                                break;
                            }
                        case "CFL_FndFindCode":
                            {
                                // The finding code list is fetched and released without setting
                                // any conditions.
                                var fields = form.ChooseFromLists;
                                var chooseFromList = fields.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(chooseFromList);
                                    Memory.ReleaseComObject(fields);
                                }
                                break;
                            }
                        case "CFL_FndMiClass":
                            {
                                // The class list is fetched and released without setting any
                                // conditions.
                                var fields = form.ChooseFromLists;
                                var chooseFromList = fields.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(chooseFromList);
                                    Memory.ReleaseComObject(fields);
                                }
                                break;
                            }
                        case "CFL_HdrMiCode":
                            {
                                var fields = form.ChooseFromLists;
                                var chooseFromList = fields.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                    // The maintainable item list is filtered by both the header
                                    // class and category, with empty strings passed for the last
                                    // two criteria.
                                    chooseFromList.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(udo.U_MIClass, udo.U_MICategory, "", ""));
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(chooseFromList);
                                    Memory.ReleaseComObject(fields);
                                }
                                break;
                            }
                        default: break;
                    }
                }
                finally
                {
                    // The choose-from-list event object and the form are released after the switch
                    // on every path.
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Applies a value picked in a choose-from-list to the document. It handles the header
        /// class, category and item code, the header template order, and the template order in a
        /// findings row or values row. It then writes the document back and marks the form as
        /// modified.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cflEvent = itemEvent.CFL_Event;
                var cflData = cflEvent.SelectedObjects;
                try
                {
                    // Nothing is applied in Find mode, or when the list closed with no selection.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE || cflData == null)
                    { return; }
                    var rows = cflData.Rows;
                    try
                    {
                        // An empty selection also returns. Returning from inside these try blocks
                        // still runs every finally, so the rows, the selection data, the event and
                        // the form are all released.
                        if (rows.Count == 0)
                        { return; }
                        try
                        {
                            form.Freeze(true);
                            ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            (udo as UIUDOBean).LoadFromForm(form);
                            switch (cflEvent.ChooseFromListUID)
                            {
                                case "CFL_HdrMiClass":
                                    {
                                        // Only the first selected row's "Code" column is used. Any
                                        // further selected rows are ignored.
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        // When the picked code equals the current one, the field
                                        // is first set to empty and then to the code. The final
                                        // write therefore always moves the property from a
                                        // different value, even if the same code was chosen again.
                                        if (udo.U_MIClass == code)
                                        {
                                            udo.U_MIClass = "";
                                        }
                                        udo.U_MIClass = code;
                                        // Category and item code depend on the class, so both are
                                        // cleared whenever a class is picked, even if it is the
                                        // same class as before.
                                        udo.U_MICategory = "";
                                        udo.U_MICode = "";
                                    }
                                    break;

                                case "CFL_HdrMiCategory":
                                    {
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        if (udo.U_MICategory == code)
                                        {
                                            udo.U_MICategory = "";
                                        }
                                        // Picking a category leaves the item code unchanged.
                                        udo.U_MICategory = code;
                                    }
                                    break;

                                case "CFL_HdrMiCode":
                                    {
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        if (udo.U_MICode == code)
                                        {
                                            udo.U_MICode = "";
                                        }
                                        udo.U_MICode = code;
                                        // What gets reset depends on the checkpoint type. Standard
                                        // clears aspect and point type and refills their combos
                                        // for the new item. MeterReading clears the meter type,
                                        // sets the entry type to Actual and refills the meter type
                                        // combo. Any other type only changes the code.
                                        switch (udo.U_Type)
                                        {
                                            case CheckpointType.Standard:
                                                {
                                                    udo.U_Aspect = "";
                                                    udo.U_AspectDescription = "";
                                                    udo.U_PointType = "";
                                                    udo.U_PointTypeDescription = "";
                                                    // The combos are refilled from the new item code
                                                    // while the cleared fields wait in the document.
                                                    // LoadToForm then writes the empty selections into
                                                    // the refreshed combos.
                                                    TemplateCheckpointForm.FillAspectPointTypeComboBoxes(form, code);
                                                    break;
                                                }
                                            case CheckpointType.MeterReading:
                                                {
                                                    udo.U_MeterType = "";
                                                    udo.DS_EntryType = EntryType.Actual;

                                                    TemplateCheckpointForm.FillEmTypeComboBox(form, code);
                                                    break;
                                                }
                                        }
                                    }
                                    break;

                                case "CFLTempMainOrders":
                                    {
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        if (udo.U_TemplateMainOrder == code)
                                        {
                                            udo.U_TemplateMainOrder = "";
                                        }
                                        udo.U_TemplateMainOrder = code;
                                    }
                                    break;

                                case "CFLTempMainOrdersFind":
                                    {
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        (udo.Findings as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                        if (udo.Findings.U_TemplateMO == code)
                                        {
                                            udo.Findings.U_TemplateMO = "";
                                        }
                                        udo.Findings.U_TemplateMO = code;

                                        break;
                                    }
                                case "CFLTempMainOrdersVal":
                                    {
                                        var code = cflData.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(code))
                                        { return; }
                                        (udo.CheckPointValues as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                        // Same row-to-line conversion, but applied to the
                                        // CheckPointValues child rather than Findings.
                                        if (udo.CheckPointValues.U_TemplateMO == code)
                                        {
                                            udo.CheckPointValues.U_TemplateMO = "";
                                        }
                                        udo.CheckPointValues.U_TemplateMO = code;
                                        break;
                                    }
                                // An unrecognised list returns before LoadToForm, so the form is
                                // not rewritten and its mode is not changed. The finally block
                                // still unfreezes redraw.
                                default:
                                    return;
                            }

                            (udo as UIUDOBean).LoadToForm(form);
                            // The form moves from OK to Update mode so the picked value counts as
                            // an unsaved change.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cflData);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Reacts to combo selections only when the value actually changed. Each case reloads the
        /// document, adjusts fields linked to the combo, and writes the document back, without
        /// changing the form mode.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemChanged)
                    {
                        switch (itemEvent.ItemUID)
                        {
                            case "EMTypeCmb":
                                {
                                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                    (udo as UIUDOBean).LoadFromForm(form);
                                    // Selecting a meter type recalculates entry type and unit of
                                    // measure through the document's own
                                    // UpdateDatasourcesEntryTypeAndUoM.
                                    udo.UpdateDatasourcesEntryTypeAndUoM();
                                    (udo as UIUDOBean).LoadToForm(form);
                                    break;
                                }
                            case "AspectCmb":
                                {
                                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                    (udo as UIUDOBean).LoadFromForm(form);
                                    // The aspect's description text is taken from the combo into
                                    // the document before the entry type and unit of measure are
                                    // recalculated, so both updates are in place before
                                    // LoadToForm.
                                    udo.U_AspectDescription = TemplateCheckpointForm.GetDescriptionFromCombo(form, "AspectCmb");
                                    udo.UpdateDatasourcesEntryTypeAndUoM();
                                    (udo as UIUDOBean).LoadToForm(form);
                                    break;
                                }
                            case "PointCmb":
                                {
                                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                    (udo as UIUDOBean).LoadFromForm(form);
                                    // Only the point type description is copied; no recalculation
                                    // follows, unlike the aspect case.
                                    udo.U_PointTypeDescription = TemplateCheckpointForm.GetDescriptionFromCombo(form, "PointCmb");
                                    (udo as UIUDOBean).LoadToForm(form);
                                    break;
                                }
                            case "TypeCmb":
                                {
                                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                    (udo as UIUDOBean).LoadFromForm(form);
                                    // Changing the checkpoint type re-runs SetControls with true,
                                    // the same argument used when the form status changes.
                                    TemplateCheckpointForm.SetControls(form, udo, true);
                                    (udo as UIUDOBean).LoadToForm(form);
                                    break;
                                }
                            case "UoMCmb":
                                {
                                    ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                                    (udo as UIUDOBean).LoadFromForm(form);
                                    // The unit of measure is read from the "UoMDs" user data
                                    // source rather than from the document, then stored on the
                                    // document before it is written back.
                                    udo.U_UoM = GetUoMFromDatasource(form);
                                    (udo as UIUDOBean).LoadToForm(form);
                                    break;
                                }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// When the form status changes, the document is loaded from the form so that SetControls
        /// can apply control states for the current values. The document is not written back.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                (udo as UIUDOBean).LoadFromForm(form);
                TemplateCheckpointForm.SetControls(form, udo, true);
            }
            catch { throw; }
        }

        /// <summary>
        /// Accepts only events from forms whose FormTypeEx is DORBEFEN_TempCheck.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        { return itemEvent.FormTypeEx == "DORBEFEN_TempCheck"; }

        /// <summary>
        /// Decides the direction of the select toggle. If any finding with a code is unselected,
        /// all coded findings become selected; otherwise all become unselected. Example: findings
        /// A=Yes, B=No and a blank-code row give true, so A and B are set to Yes. If A and B are
        /// both Yes, both are set to No. Rows without a code never affect the choice.
        /// </summary>
        private void SelectDeselectFindings(ITemplateCheckpoint udo)
        {
            bool deselectAll = udo.Findings.Any(f => !string.IsNullOrEmpty(f.U_FindCode) && f.U_Select == YesNoType.No);
            SetSelectionState(udo, deselectAll ? YesNoType.Yes : YesNoType.No);
        }

        /// <summary>
        /// Writes the state only to findings that have a code, so blank rows stay as they are.
        /// </summary>
        private void SetSelectionState(ITemplateCheckpoint udo, YesNoType state)
        {
            foreach (var item in udo.Findings)
            {
                if (!string.IsNullOrEmpty(item.U_FindCode))
                {
                    item.U_Select = state;
                }
            }
        }

        /// <summary>
        /// Points the form settings dialog at the matrix shown on the chosen tab. The Findings tab
        /// uses DORBEFEN_TCH1 and the Values tab uses DORBEFEN_TCH2, while the Remarks tab turns
        /// settings off. Any other item changes no settings, and Freeze(false) in the finally block
        /// runs for every item.
        /// </summary>
        private void ChangeFolder(SAPbouiCOM.Form form, string itemId)
        {
            try
            {
                switch (itemId)
                {
                    case "FindTab":
                        {
                            form.Freeze(true);
                            form.Settings.Enabled = true;
                            form.Settings.MatrixUID = "DORBEFEN_TCH1";
                            break;
                        }
                    case "ValTab":
                        {
                            form.Freeze(true);
                            form.Settings.Enabled = true;
                            form.Settings.MatrixUID = "DORBEFEN_TCH2";
                            break;
                        }
                    case "RmkTab":
                        {
                            form.Freeze(true);
                            form.Settings.Enabled = false;
                            break;
                        }
                    default:
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns the value of the "UoMDs" user data source. Only reading ValueEx is guarded, so a
        /// failure there returns an empty string. Failures while fetching the data sources or the
        /// UoMDs item happen before the try block and propagate to the caller.
        /// </summary>
        private string GetUoMFromDatasource(SAPbouiCOM.Form form)
        {
            var result = "";
            var datasource = form.DataSources;
            var userDataSources = datasource.UserDataSources;
            var userDataSource = userDataSources.Item("UoMDs");
            try
            {
                result = userDataSource.ValueEx;
                return result;
            }
            catch { return result; }
            finally
            {
                // The three data-source objects are released in reverse order of how they were
                // obtained. The form itself belongs to the caller and is not released here.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(datasource);
            }
        }
    }
}
