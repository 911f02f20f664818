/*
 * Handles UI events for forms of type DORBEFEN_PrintLblDef, keeping the form and a print label
 * definition document in step. Most handlers create a fresh PLD document from the factory, fill it
 * from the form with LoadFromForm, change one or more fields, then write it back with LoadToForm,
 * often between Freeze(true) and Freeze(false). The field activeCFL is set whenever a
 * choose-from-list opens, and OnDataSelectionAfter reads it so it only applies a data selector
 * result that came from the user query list. HandleEvent returns true only for this form type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Crystal;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    /// <summary>
    /// Keeps state across events: activeCFL and the item IDs whose changes trigger a form refresh.
    /// </summary>
    class PrintLabelDefinitionEventHandler : ApplicationItemEvent
    {
        public PrintLabelDefinitionEventHandler()
            : base()
        {
            // Starts empty, so OnDataSelectionAfter ignores selector results until a
            // choose-from-list has been opened on this handler.
            activeCFL = "";
            // Only a changed value in tbxDefCode or in the pldLfdMtx matrix makes OnValidateAfter
            // refresh the form.
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("tbxDefCode");
            ItemsToValidate.Add("pldLfdMtx");
        }
        /// <summary>
        /// Gets label (DORBEFEN_OLAB) code based on LabelCode
        /// </summary>
        private string GetLabelCode(string lblCode)
        {
            // An empty code returns "" without a query; callers treat "" as not found and open
            // nothing.
            if (string.IsNullOrEmpty(lblCode))
                return "";
            // Reads the Code column of @DORBEFEN_OLAB for U_LabelCode equal to lblCode; the result
            // is the key passed to OpenMasterDataForm.
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OLAB", "Code", "U_LabelCode", lblCode);
        }

        /// <summary>
        /// Gets printer (DORBEFEN_OPMD) code based on U_PrinterCode
        /// </summary>
        private string GetPrinterCode(string prtCode)
        {
            if (string.IsNullOrEmpty(prtCode))
                return "";
            // Same lookup as GetLabelCode, against @DORBEFEN_OPMD filtered on U_PrinterCode.
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OPMD", "Code", "U_PrinterCode", prtCode);
        }

        public override void OnItemPressedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                //button Label Code
                if (itemEvent.ItemUID == "lnkLblCode")
                {
                    var oForm = itemEvent.CurrentForm;
                    // The document is loaded from the current form, so the code typed on screen is
                    // used even if it has not been saved.
                    var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                    (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    string lblcode = GetLabelCode(oDoc.U_LblCode);

                    //if label for that code exists => open that label
                    if (!string.IsNullOrEmpty(lblcode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_61", lblcode, CylaLia.ProcessForce.API.Core.ObjectTypes.Label);
                    // The press is cancelled whether or not a form was opened.
                    SetBubbleEvent(false);
                }
                //button printer-code
                if (itemEvent.ItemUID == "lnkPrtCode")
                {
                    var oForm = itemEvent.CurrentForm;
                    var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                    (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    string prtcode = GetPrinterCode(oDoc.U_PrtCode);

                    //if printer for that code exsits => open that printer
                    if (!string.IsNullOrEmpty(prtcode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_62", prtcode, CylaLia.ProcessForce.API.Core.ObjectTypes.Printer);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, with the original stack trace kept.
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown: while it is positive, each matrix load
        /// is cancelled and the value drops by one. For example, a value of 2 cancels the next two
        /// loads, and the third goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // A missing "Load" source or a non-numeric value throws here; the empty catch
                    // below swallows it, and the load goes ahead.
                    var loadedElements = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (loadedElements > 0)
                    {
                        //Stop matrix loading
                        SetBubbleEvent(false);
                        //Decrement load datasrc value 
                        oForm.DataSources.UserDataSources.Item("Load").Value = (loadedElements - 1).ToString();
                    }
                }
                catch (Exception)
                {

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // activeCFL is recorded for every choose-from-list, not only CFL_UsrQry, so any later
            // list replaces it.
            try
            {
                var oEvent = itemEvent.CFL_Event;
                activeCFL = oEvent.ChooseFromListUID;

                if (oEvent.ChooseFromListUID == "CFL_UsrQry")
                {
                    // Item("dtPrintParams") throws if the form has no such data table; that skips
                    // the selector setup, but the finally block still cancels the event.
                    try
                    {
                        //Checking datasource
                        itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");

                        //Setting CFL
                        DataSelectorForm.FormUid = FormUID;
                        // The DataSelector form is configured through static properties, which
                        // must be set before LoadForm; it lists the rows of the OUQR table.
                        DataSelectorForm.DataTable = @"SELECT * FROM ""OUQR""";
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryTitle");
                        DataSelectorForm.InfoMessage = CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryInfoMessage");
                        DataSelectorForm.GridCaptions = new[] { "#", CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_PrintLabelDefinition_DataSelectorColumnNameTitle") };
                        // Two widths match the two captions, a row number column and a name
                        // column.
                        DataSelectorForm.GridWidths = new[] { 20, 150 };

                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }
                    finally
                    {
                        // Cancelling here stops the standard choose-from-list, so the DataSelector
                        // replaces it.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Applies only when a selector is registered, the target form is a print label
                // definition form, and the last opened list was CFL_UsrQry.
                if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) &&
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PrintLblDef" &&
                    activeCFL == "CFL_UsrQry")
                {
                    try
                    {
                        var mForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                              CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                            mForm.Freeze(true);
                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(mForm);
                            // Only the first entry of the sorted list is used, the one with the
                            // smallest key. Empty data throws here, and the catch below reports
                            // it.
                            oDoc.U_UserQueryName = data[data.Keys[0]]["QName"].ToString();
                            // Category and internal key are converted to int; a value that cannot
                            // be converted throws and is reported the same way.
                            oDoc.U_UsrQueryCategory = Convert.ToInt32(data[data.Keys[0]]["QCategory"]);
                            oDoc.U_UsrQueryIntKey = Convert.ToInt32(data[data.Keys[0]]["IntrnalKey"]);
                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(mForm);
                        }
                        finally
                        {
                            mForm.Freeze(false);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are shown on the status bar rather than rethrown.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", e);
                    }
                    finally
                    {
                        // The selector form and its holder are disposed in every case, success or
                        // failure.
                        DataSelectorForm.Dispose();
                        CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any selection in cbxObjType rebuilds the parameter table from ILicencePlate,
                // whatever value was picked.
                if (itemEvent.ItemUID == "cbxObjType")
                {
                    DataTable printParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                    // Existing rows are cleared first, so repeated selections don't add duplicate
                    // parameters.
                    printParams.Rows.Clear();
                    Type t = typeof(API.Documents.LicencePlate.ILicencePlate);
                    // Rows follow the property order that reflection returns; only properties
                    // whose names start with "U_" become parameters.
                    foreach (PropertyInfo p in t.GetProperties())
                    {
                        if (p.Name.StartsWith("U_"))
                        {
                            printParams.Rows.Add();
                            // After Rows.Add, Count - 1 is the new row's index and Count is its
                            // 1-based number. The third parameter, for example, goes to index 2
                            // with colRowNo 3.
                            printParams.SetValue("colRowNo", printParams.Rows.Count - 1, printParams.Rows.Count);
                            printParams.SetValue("colParamName", printParams.Rows.Count - 1, p.Name);
                            // The value column starts out holding the property name.
                            printParams.SetValue("colParamValue", printParams.Rows.Count - 1, p.Name);
                        }
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the item's value actually changed and the item is one of
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oForm = itemEvent.CurrentForm;
                    var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                    try
                    {
                        oForm.Freeze(true);
                        (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception e)
                    {
                        // Only the message text is shown; the exception is not rethrown, and the
                        // finally block still unfreezes the form.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oEvent = itemEvent.CFL_Event;
                var oSelectedObj = oEvent.SelectedObjects;
                // SelectedObjects is null when nothing was chosen, and in that case the form is
                // left untouched.
                if (oSelectedObj != null)
                {
                    //Label 
                    if (oEvent.ChooseFromListUID == "CFL_Label")
                    {
                        //Label Code
                        string strCode = oSelectedObj.GetValue("U_LabelCode", 0).ToString();
                        // An empty code is ignored, so the existing value stays on the form.
                        if (!string.IsNullOrEmpty(strCode))
                        {
                            //Set value  the form 
                            var oForm = itemEvent.CurrentForm;
                            var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                            // Only the label code changes; all other fields are written back as
                            // they were read.
                            oDoc.U_LblCode = strCode;

                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                            // Marks an existing record as changed so it can be saved; a new record
                            // stays in add mode.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    //Printer
                    if (oEvent.ChooseFromListUID == "CFL_Printer")
                    {
                        //Printer Code
                        string strCode = oSelectedObj.GetValue("U_PrinterCode", 0).ToString();
                        if (!string.IsNullOrEmpty(strCode))
                        {
                            //Set value  the form 
                            var oForm = itemEvent.CurrentForm;
                            var oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                CylaLia.ProcessForce.API.Core.ObjectTypes.PLD) as IPrintLabelDefinition;
                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                            // Same round trip as the label branch, but setting the printer code.
                            oDoc.U_PrtCode = strCode;

                            (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                }



            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for DORBEFEN_PrintLblDef; any other form type gives false.
                bool bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_PrintLblDef";
                return bubbleEvent;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}
