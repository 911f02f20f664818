/*
 * Handles UI events for the print label definition form: link buttons, choose-from-list pickers, a
 * user-query selector, the object-type combo that fills the print-parameter table, field
 * validation and deferred matrix loads. Most handlers follow one pattern: a fresh print label
 * definition bean is created through UdoFactoryClass, filled from the form with LoadFromForm,
 * changed, then written back with LoadToForm. The activeCFL field links two steps:
 * OnChooseFromListBefore records which chooser opened, and OnDataSelectionAfter applies a
 * selection only when that chooser was CFL_UsrQry. SetBubbleEvent(false) stops the platform's
 * default handling wherever the handler does the work itself.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Services;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.StringIDs;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    /// <summary>
    /// PostSharp's Log attribute adds logging to the members of this handler, so they need no
    /// explicit trace calls.
    /// </summary>
    [Log]
  internal  class PrintLabelDefinitionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// activeCFL starts empty, so OnDataSelectionAfter ignores any selection until a chooser
        /// has opened. ItemsToValidate names the header code field and the matrix whose changes
        /// make OnValidateAfter refresh the form.
        /// </summary>
        public PrintLabelDefinitionEventHandler()
        {
            activeCFL = "";
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("tbxDefCode");
            ItemsToValidate.Add("pldLfdMtx");
        }

        private string GetLabelCode(string lblCode)
        {
            if (string.IsNullOrEmpty(lblCode))
            {
                return "";
            }
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OLAB", "Code", "U_LabelCode", lblCode);
        }
        private string GetPrinterCode(string prtCode)
        {
            if (string.IsNullOrEmpty(prtCode))
            {
                return "";
            }
            return QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OPMD", "Code", "U_PrinterCode", prtCode);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                // Link buttons read the current field value from the form into a bean instead of
                // from the item. The bubble is then stopped even when no code resolves, so the
                // default link action never runs for these items.
                if (itemEvent.ItemUID == "lnkLblCode")
                {
                    Form webTemplate = itemEvent.CurrentForm;
                    var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webTemplate);
                    string lblCode = GetLabelCode(printLabelDefinition.U_LblCode);
                    if (!string.IsNullOrEmpty(lblCode))
                    {
                        // The resolved code is the key of the record that the label definition
                        // master data form opens.
                        API.UI.FormOpener.OpenMasterDataForm(@"DORBEFEN_61", lblCode, API.Core.ObjectTypes.LabelDefinition, false);
                    }

                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "lnkPrtCode")
                {
                    Form webTemplate = itemEvent.CurrentForm;
                    var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webTemplate);
                    string prtCode = GetPrinterCode(printLabelDefinition.U_PrtCode);
                    if (!string.IsNullOrEmpty(prtCode))
                    {
                        // This branch does the same thing as the label link, but for printer
                        // master data through form type DORBEFEN_62.
                        API.UI.FormOpener.OpenMasterDataForm(@"DORBEFEN_62", prtCode, API.Core.ObjectTypes.OpenPrinterMasterData, false);
                    }

                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The form's "Load" user data source acts as a countdown of matrix loads to skip. For
        /// example, with a value of "2" this load is suppressed and the value becomes "1"; the next
        /// load is suppressed and the value becomes "0"; the load after that goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form webTemplate = itemEvent.CurrentForm;
                try
                {
                    int btnIndex = Convert.ToInt32(webTemplate.DataSources.UserDataSources.Item("Load").Value);
                    if (btnIndex > 0)
                    {
                        SetBubbleEvent(false);
                        webTemplate.DataSources.UserDataSources.Item("Load").Value = (btnIndex - 1).ToString();
                    }

                }
                catch (Exception e)
                {
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Every chooser that opens on this form overwrites activeCFL, so the field always names
        /// the most recent one. OnDataSelectionAfter relies on this value.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                activeCFL = cfl.ChooseFromListUID;

                // For the user-query chooser, the standard list is replaced by the DataSelector
                // form listing the OUQR user queries. The finally block suppresses the standard
                // list even if building the selector throws.
                if (cfl.ChooseFromListUID == "CFL_UsrQry")
                {
                    try
                    {
                        DataTable printParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");



                        // The DataSelector is configured through static properties, so all of them
                        // must be set before Dispatch loads the form. The form then reads them,
                        // including the caller's FormUID used to route the result back.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = "SELECT * FROM \"OUQR\"";
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryTitle");
                        DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryInfoMessage");
                        DataSelectorForm.GridCaptions = new[] { "#", Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorColumnNameTitle") };
                        // The two widths match the two captions: a narrow row-number column and
                        // the column-name column.
                        DataSelectorForm.GridWidths = new[] { 20, 150 };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler runs only when a selector is still registered, the target form is a print
        /// label definition and the last chooser was CFL_UsrQry, so selections from other choosers
        /// are left alone.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PrintLblDef" && activeCFL == "CFL_UsrQry")
                    {
                        try
                        {
                            var webForm = ConnectionHolder.Application.Forms.Item(FormUid);
                            try
                            {
                                IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;

                                webForm.Freeze(true);
                                (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webForm);

                                // data.Keys[0] is the first selected row, because the SortedList
                                // is ordered by key. Its QName, QCategory and IntrnalKey columns
                                // become the stored user query name, category and internal key.
                                printLabelDefinition.U_UserQueryName = data[data.Keys[0]]["QName"].ToString();
                                printLabelDefinition.U_UsrQueryCategory = Convert.ToInt32(data[data.Keys[0]]["QCategory"]);
                                printLabelDefinition.U_UsrQueryIntKey = Convert.ToInt32(data[data.Keys[0]]["IntrnalKey"]);
                                (printLabelDefinition as API.Core.UIUDOBean).LoadToForm(webForm);

                            }
                            finally
                            {
                                webForm.Freeze(false);

                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure while applying the selection is shown on the status bar
                            // rather than rethrown. The finally block below still releases the
                            // selector either way.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", exc);
                        }
                        finally
                        {

                            // Disposing both the selector form state and its holder clears
                            // DataSelectorHolder.FormUid, so a later selection is not handled
                            // twice.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any choice in the object-type combo rebuilds the print-parameter table from
                // scratch, using the properties of ILicencePlate whose names start with "U_".
                if (itemEvent.ItemUID == "cbxObjType")
                {
                    var printParams = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                    printParams.Rows.Clear();

                    Type type = typeof(ILicencePlate);
                    foreach  (System.Reflection.PropertyInfo property in type.GetProperties())
                    {
                        if (property.Name.StartsWith("U_"))
                        {
                            printParams.Rows.Add();
                            // After each Add, the new row's index is Count - 1 and its row number
                            // is Count. The first row gets index 0 and number 1, the second gets
                            // index 1 and number 2.
                            printParams.SetValue("colRowNo", printParams.Rows.Count - 1, printParams.Rows.Count);
                            printParams.SetValue("colParamName", printParams.Rows.Count - 1, property.Name);
                            // The parameter value starts as the property name itself, the same as
                            // the parameter name.
                            printParams.SetValue("colParamValue", printParams.Rows.Count - 1, property.Name);
                        }
                    }

                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change in a listed item triggers the refresh. Edits elsewhere, or
                // leaving a field unchanged, cost nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var webForm = itemEvent.CurrentForm;
                    var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    try
                    {
                        // The form is read into the bean and written straight back so it is
                        // redrawn from the bean's view of the data. Freezing keeps this read and
                        // write from flickering on screen, and the finally block always unfreezes
                        // the form.
                        webForm.Freeze(true);
                        (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webForm);
                        (printLabelDefinition as API.Core.UIUDOBean).LoadToForm(webForm);

                    }
                    catch (Exception exc)
                    {
                        // A refresh error is reported on the status bar and not rethrown, so
                        // validation continues.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);

                    }
                    finally
                    {
                        webForm.Freeze(false);

                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                var cfl = itemEvent.CFL_Event;
                DataTable resultDt = cfl.SelectedObjects;
                // SelectedObjects is null when the chooser closes without a selection. In that
                // case nothing changes.
                if (resultDt != null)
                {

                    if (cfl.ChooseFromListUID == "CFL_Label")
                    {
                        // Only row 0 of the selection is used; any other rows are ignored.
                        string lblCode = resultDt.GetValue("U_LabelCode", 0).ToString();
                        if (!string.IsNullOrEmpty(lblCode))
                        {
                            var webForm = itemEvent.CurrentForm;
                            IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                            (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webForm);
                            printLabelDefinition.U_LblCode = lblCode;
                            (printLabelDefinition as API.Core.UIUDOBean).LoadToForm(webForm);
                            // In add mode the form stays as it is, so the record is still created.
                            // Any other mode switches to update mode so that saving writes the new
                            // label code.
                            if (webForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                webForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    if (cfl.ChooseFromListUID == "CFL_Printer")
                    {
                        // The printer chooser mirrors the label branch, reading U_PrinterCode and
                        // writing it to the bean's printer code.
                        string prtCode = resultDt.GetValue("U_PrinterCode", 0).ToString();
                        if (!string.IsNullOrEmpty(prtCode))
                        {
                            var webForm = itemEvent.CurrentForm;
                            IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                            (printLabelDefinition as API.Core.UIUDOBean).LoadFromForm(webForm);
                            printLabelDefinition.U_PrtCode = prtCode;
                            (printLabelDefinition as API.Core.UIUDOBean).LoadToForm(webForm);
                            if (webForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                webForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only takes events from forms of type DORBEFEN_PrintLblDef.
            return itemEvent.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
