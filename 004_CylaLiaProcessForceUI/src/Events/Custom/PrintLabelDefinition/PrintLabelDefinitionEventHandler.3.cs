/*
 * Drives the print label definition form (type DORBEFEN_PrintLblDef) in the SAP Business One UI,
 * reacting to its link buttons, choose-from-lists, combo, matrix-load and validate events. Most
 * handlers follow the same round trip: create an empty print label definition UDO bean, fill it
 * from the form, change one or more fields, and write it back with LoadToForm. The user-query
 * picker spans two events: OnChooseFromListBefore records the list UID in activeCFL and opens the
 * data selector, and OnDataSelectionAfter applies the chosen row only while activeCFL still names
 * CFL_UsrQry. Choosing an object type fills the dtPrintParams table with the U_ properties of
 * ILicencePlate.
 */
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.Core.DI.Database;

using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    /// <summary>
    /// Receives events only for forms that HandleEvent accepts, so each override can assume the
    /// print label definition form layout.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.ExtremeLogging]
    class PrintLabelDefinitionEventHandler : ApplicationItemEvent
    {
        public PrintLabelDefinitionEventHandler()
            : base()
        {
            // Starting empty means OnDataSelectionAfter ignores selections until a
            // choose-from-list on this handler has fired.
            activeCFL = "";
            // Item UIDs whose change makes OnValidateAfter re-render the form from the bean.
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("tbxDefCode");
            ItemsToValidate.Add("pldLfdMtx");

        }

        private string GetLabelCode(string lblCode) 
        {
            if (string.IsNullOrEmpty(lblCode)) { return ""; }
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OLAB", "Code", "U_LabelCode", lblCode);
        }

        private string GetPrinterCode(string prtCode) 
        {
            if (string.IsNullOrEmpty(prtCode)) { return ""; }
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OPMD", "Code", "U_PrinterCode", prtCode);
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The label code is read through the bean rather than from a form item, so the
                // value shown is the one the bean binds.
                if (itemEvent.ItemUID == "lnkLblCode")
                {
                    Form form = itemEvent.CurrentForm;
                    IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                    (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                    string code = GetLabelCode(printLabelDefinition.U_LblCode);
                    // An empty lookup result opens nothing, but the press is still cancelled
                    // below.
                    if (!string.IsNullOrEmpty(code)) 
                    { 
                        FormOpener.OpenMasterDataForm(ConnectionHolder.Application.SAPObject.GetMDFindSortOBJByTable(ObjectTypes.oSIS_Label), code, ObjectTypes.oSIS_Label);
                    }

                    // Cancels the default link behaviour whether or not a master data form was
                    // opened.
                    SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "lnkPrtCode")
                {
                    Form form = itemEvent.CurrentForm;
                    IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                    (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                    string code = GetPrinterCode(printLabelDefinition.U_PrtCode);
                    if (!string.IsNullOrEmpty(code)) 
                    {
                        FormOpener.OpenMasterDataForm(ConnectionHolder.Application.SAPObject.GetMDFindSortOBJByTable(ObjectTypes.oSIS_Printer), code, ObjectTypes.oSIS_Printer);
                    }
                    // Cancelled for the same reason as the label link, even when no printer code
                    // resolves.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // "Load" works as a countdown of matrix loads to suppress. With a value of
                    // "2", this load is cancelled and the value becomes "1"; the next is cancelled
                    // and it becomes "0"; after that loads proceed.
                    int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception) {  }
            }
            catch (Exception) { throw; }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // Recorded for every choose-from-list on the form, so opening a different list
                // afterwards stops OnDataSelectionAfter from applying a user-query selection.
                activeCFL = cflEvent.ChooseFromListUID;
                if (cflEvent.ChooseFromListUID == "CFL_UsrQry")
                {
                    try
                    {
                      
                        DataTable dtPrintParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                        // The selector is set up through static properties, which must all be
                        // assigned before the form is dispatched and loaded.
                        DataSelectorForm.FormUid = FormUID;
                        // Offers every row of the OUQR table as the candidate list.
                        DataSelectorForm.DataTable = " SELECT * FROM \"OUQR\"";
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryTitle");
                        DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage( "DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryInfoMessage");
                        DataSelectorForm.GridCaptions = new string[] { "#", Translation.GetTranslatedMessage( "DORBEFEN_PrintLabelDefinition_DataSelectorColumnNameTitle") };
                        // One width per caption: 20 for the row-number column and 150 for the name
                        // column.
                        DataSelectorForm.GridWidths = new int[] { 20, 150 };                
                        
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);                        
                       
                    }
                    finally
                    {
                        // In finally, so the standard choose-from-list window is suppressed even
                        // if setting up the selector throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
             
            try
            {
                // activeCFL is set in OnChooseFromListBefore, so only a selection that began from
                // CFL_UsrQry on a DORBEFEN_PrintLblDef form is applied here.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PrintLblDef" && activeCFL == "CFL_UsrQry")
                {
     
                    try
                    {
                        Form oForm = ConnectionHolder.Application.Forms.Item(FormUid);

                        try
                        {
                            IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                            oForm.Freeze(true);
                            (printLabelDefinition as UIUDOBean).LoadFromForm(oForm);
                            // Only the first row by sorted key is used. An empty selection throws
                            // here, is reported through the catch below, and the selector is still
                            // disposed.
                            printLabelDefinition.U_UserQueryName = data[data.Keys[0]]["QName"].ToString();
                            // QCategory and IntrnalKey must convert to integers; otherwise the
                            // exception goes to the status bar and the form is left unchanged.
                            printLabelDefinition.U_UsrQueryCategory = Convert.ToInt32(data[data.Keys[0]]["QCategory"]);
                            printLabelDefinition.U_UsrQueryIntKey = Convert.ToInt32(data[data.Keys[0]]["IntrnalKey"]);
                            (printLabelDefinition as UIUDOBean).LoadToForm(oForm);
                        }
                        finally
                        {
                            // Unfreezes even when reading or writing the bean fails, so the form
                            // never stays frozen.
                            oForm.Freeze(false);
                        }                     
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", ex);
                    }
                    finally
                    {
                        // Both selector objects are disposed after every handled selection,
                        // success or error, so the next user-query pick sets them up again.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception) { throw; }
        } 
       

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "cbxObjType")
                {
                    DataTable dtPrintParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                    // Previous rows are cleared first, so choosing an object type again rebuilds
                    // the list rather than appending to it.
                    dtPrintParams.Rows.Clear();
                    // The selected combo value is not read; the parameter list always comes from
                    // ILicencePlate. GetProperties on an interface type returns only the
                    // properties that interface itself declares.
                    Type type = typeof(ILicencePlate);
                    foreach (System.Reflection.PropertyInfo pi in type.GetProperties())
                    {
                        if (pi.Name.StartsWith("U_")) 
                        {
                            // Rows are added one at a time, so Rows.Count - 1 is the new row's
                            // index. The first match goes to index 0 with row number 1, the second
                            // to index 1 with row number 2.
                            dtPrintParams.Rows.Add(1);
                            dtPrintParams.SetValue("colRowNo", dtPrintParams.Rows.Count - 1, dtPrintParams.Rows.Count);
                            dtPrintParams.SetValue("colParamName", dtPrintParams.Rows.Count - 1, pi.Name);
                            // Parameter value starts equal to the property name; users can edit it
                            // afterwards in the table.
                            dtPrintParams.SetValue("colParamValue", dtPrintParams.Rows.Count - 1, pi.Name);
                        }
                        
                    }

                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only for a changed value in one of the ItemsToValidate items; unchanged or
                // other items do nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IPrintLabelDefinition license = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                    try
                    {
                        // Reading into the bean and writing it straight back re-renders the form
                        // from the bean's state; freezing stops redraws during the round trip.
                        form.Freeze(true);
                        (license as UIUDOBean).LoadFromForm(form);
                        (license as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors go to the status bar and are not passed on to the caller.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception) { throw; }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing, and then
                // nothing changes.
                DataTable dataTable = cflEvent.SelectedObjects;
                if (dataTable != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Label")
                    {
                        // Only row 0 of the selection is used. An empty U_LabelCode leaves the
                        // form untouched.
                        string code = dataTable.GetValue("U_LabelCode", 0).ToString();
                        if (!string.IsNullOrEmpty(code))
                        {
                            Form form = itemEvent.CurrentForm;
                            IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                            (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                            printLabelDefinition.U_LblCode = code;
                            (printLabelDefinition as UIUDOBean).LoadToForm(form);
                            // Switches to update mode so the changed field counts as an unsaved
                            // edit; add mode is kept so a new record can still be added.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                        }
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_Printer")
                    {

                        // Mirrors the label branch, reading U_PrinterCode from row 0 of the
                        // selection.
                        string code = dataTable.GetValue("U_PrinterCode", 0).ToString();
                        if (!string.IsNullOrEmpty(code))
                        {
                            Form form = itemEvent.CurrentForm;
                            IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oSIS_PrintLabelDefinition) as IPrintLabelDefinition;
                            (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                            printLabelDefinition.U_PrtCode = code;
                            (printLabelDefinition as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type decides alone, so every form instance of DORBEFEN_PrintLblDef goes
            // through these handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
