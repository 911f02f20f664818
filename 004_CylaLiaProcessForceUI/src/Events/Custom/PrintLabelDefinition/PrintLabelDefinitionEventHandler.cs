/*
 * Handles item events on the print label definition form, a screen that edits an
 * IPrintLabelDefinition document. Most handlers create an empty document from the factory, fill it
 * from the form with LoadFromForm, change or keep its fields, and write it back with LoadToForm.
 * The label and printer link buttons open master data forms, and choose-from-list picks write the
 * chosen codes into the document. A user query pick opens a data selector, and its result comes
 * back later through OnDataSelectionAfter. The activeCFL field carries the last choose-from-list
 * UID from the before-event to that callback.
 */
using CylaLia.Core.Models;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Models.Custom;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using System.Reflection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools.DataSelector;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    /// <summary>
    /// Each handler method overrides a base event hook, and HandleEvent decides which forms reach
    /// them.
    /// </summary>
    class PrintLabelDefinitionEventHandler : ApplicationItemEvent
    {
        public PrintLabelDefinitionEventHandler()
        {
            // Starts empty, so OnDataSelectionAfter ignores selections until a choose-from-list
            // before-event has set it.
            activeCFL = "";
            // Item UIDs whose validation, once changed, triggers the form refresh in
            // OnValidateAfter.
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("tbxDefCode");
            ItemsToValidate.Add("pldLfdMtx");
        }

        private string GetLabelCode(string lblCode)
        {
            if (string.IsNullOrEmpty(lblCode)) return "";

            return QueryManager.ExecuteSimpleQuery<string>("", @"@DORBEFEN_OLAB", "Code", "U_LabelCode", lblCode);
        }

        private string GetPrinterCode(string prtCode)
        {
            if (string.IsNullOrEmpty(prtCode)) return "";

            return QueryManager.ExecuteSimpleQuery<string>("", @"@DORBEFEN_OPMD", "Code", "U_PrinterCode", prtCode);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The link button reads the label code from the current form data, not from a saved
            // record, so unsaved edits are followed.
            if (itemEvent.ItemUID == "lnkLblCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IPrintLabelDefinition prtLabel = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);
                prtLabel.LoadFromForm(form);
                var lblCode = GetLabelCode(prtLabel.U_LblCode);
                if (!string.IsNullOrEmpty(lblCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_61", lblCode, ObjectTypes.DORBEFEN_OLAB, false);
                }
                // Bubbling is cancelled even when no code was found, so the default link action
                // never runs for this button.
                SetBubbleEvent(false);
            }
            // Mirrors the label link, using the printer code and the printer master data form.
            if (itemEvent.ItemUID == "lnkPrtCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IPrintLabelDefinition prtLabel = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);
                prtLabel.LoadFromForm(form);
                var prtCode = GetPrinterCode(prtLabel.U_PrtCode);
                if (!string.IsNullOrEmpty(prtCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_62", prtCode, ObjectTypes.DORBEFEN_OPMD, false);
                }
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown of matrix loads to suppress.
                // With a value of 2, the next two loads are cancelled and the third goes ahead. A
                // missing source or a non-numeric value throws, the exception is swallowed, and
                // the load proceeds.
                int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (counter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (counter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        private string activeCFL;
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            // Recorded for every choose-from-list, so a later pick on another list makes the check
            // in OnDataSelectionAfter fail.
            activeCFL = oCFLEvento.ChooseFromListUID;

            if (oCFLEvento.ChooseFromListUID == "CFL_UsrQry")
            {
                try
                {
                    SAPbouiCOM.DataTable oDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");

                    // DataSelectorForm is set up through static members before LoadForm. FormUid
                    // lets the selection be routed back to this form.
                    DataSelectorForm.FormUid = FormUID;
                    // Lists the rows of OUQR, the user query table, for the user to pick from.
                    DataSelectorForm.DataTable = "SELECT * FROM \"OUQR\"";
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryTitle");
                    DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryInfoMessage");
                    DataSelectorForm.GridCaptions = new string[] { "#", Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorColumnNameTitle") };
                    DataSelectorForm.GridWidths = new int[] { 20, 150 };

                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                }
                finally
                {
                    // Runs in finally, so the standard choose-from-list stays cancelled even if
                    // opening the selector throws.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a selector is pending, the target form is this print label type, and
            // the last choose-from-list was the user query one.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PrintLblDef" && activeCFL == "CFL_UsrQry")
            {
                try
                {
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        IPrintLabelDefinition prtLabel = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);

                        form.Freeze(true);
                        prtLabel.LoadFromForm(form);

                        // Only the first row by key is used, because a SortedList orders its keys.
                        // An empty selection throws here, and the error is shown through the catch
                        // below.
                        prtLabel.U_UserQueryName = data[data.Keys[0]]["QName"].ToString();
                        prtLabel.U_UsrQueryCategory = Convert.ToInt32(data[data.Keys[0]]["QCategory"]);
                        prtLabel.U_UsrQueryIntKey = Convert.ToInt32(data[data.Keys[0]]["IntrnalKey"]);

                        prtLabel.LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", ex);
                }
                finally
                {
                    // The selector state is disposed whether the update succeeded or failed, so
                    // the next selection starts fresh.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cbxObjType")
            {
                SAPbouiCOM.DataTable oDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                // Clearing first stops repeated selections from stacking duplicate parameter rows.
                oDataTable.Rows.Clear();

                var doc = typeof(ILicencePlate);
                // Lists the public properties of ILicencePlate whatever object type was chosen,
                // keeping only names with the "U_" prefix.
                foreach (PropertyInfo property in doc.GetProperties())
                {
                    if (property.Name.StartsWith("U_"))
                    {
                        oDataTable.Rows.Add(1);
                        // The row number is one-based. After the first Add, Count is 1, so row
                        // index 0 gets number 1.
                        oDataTable.SetValue("colRowNo", oDataTable.Rows.Count - 1, oDataTable.Rows.Count);
                        oDataTable.SetValue("colParamName", oDataTable.Rows.Count - 1, property.Name);
                        // Each parameter value starts as the property name itself.
                        oDataTable.SetValue("colParamValue", oDataTable.Rows.Count - 1, property.Name);
                    }
                }
                SetBubbleEvent(false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IPrintLabelDefinition udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);
                try
                {
                    form.Freeze(true);
                    // Loading from the form and straight back re-renders the form from the
                    // document after an edit.
                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable lblDataTable = oCFLEvento.SelectedObjects;

            // SelectedObjects is null when the list is closed without a choice.
            if (lblDataTable != null)
            {
                if (oCFLEvento.ChooseFromListUID == "CFL_Label")
                {
                    // Only the first selected row is taken.
                    string lblCode = lblDataTable.GetValue("U_LabelCode", 0).ToString();
                    if (!string.IsNullOrEmpty(lblCode))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IPrintLabelDefinition prtLabel = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);
                        prtLabel.LoadFromForm(form);
                        prtLabel.U_LblCode = lblCode;
                        prtLabel.LoadToForm(form);
                        // Update mode marks the form as changed so the new code can be saved. Add
                        // mode is kept as it is so a new record can still be created.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (oCFLEvento.ChooseFromListUID == "CFL_Printer")
                {
                    string prtCode = lblDataTable.GetValue("U_PrinterCode", 0).ToString();
                    if (!string.IsNullOrEmpty(prtCode))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IPrintLabelDefinition prtLabel = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLD) as IPrintLabelDefinition);
                        prtLabel.LoadFromForm(form);
                        prtLabel.U_PrtCode = prtCode;
                        prtLabel.LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_PrintLblDef" are handled; the base class uses this
            // result to choose which events reach the overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
