/*
 * Drives the print label definition form (type DORBEFEN_PrintLblDef). Most handlers copy the form
 * into a new IPrintLabelDefinition UDO with LoadFromForm, read or change its fields, and write it
 * back with LoadToForm. Link buttons resolve the stored label or printer code and open the
 * matching master data form. The user query choose-from-list is replaced by the shared
 * DataSelector form: OnChooseFromListBefore records the opened list in activeCFL, and
 * OnDataSelectionAfter acts only while that value is CFL_UsrQry. Choosing the object type fills
 * dtPrintParams with the U_ properties of ILicencePlate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [CatchException]
    internal partial class PrintLabelDefinitionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only changes to tbxDefCode and pldLfdMtx make OnValidateAfter refresh the form.
        /// activeCFL starts empty, so no data selection is accepted before a choose-from-list has
        /// opened.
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
            return
                QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OLAB", "Code", "U_LabelCode", lblCode);
        }
        
        private string GetPrinterCode(string prtCode)
        {
            if (string.IsNullOrEmpty(prtCode))
            {
                return "";
            }
            return
                QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OPMD", "Code", "U_PrinterCode", prtCode);
        }

        #region ItemEvents before action

        /// <summary>
        /// Each link button reads the form into a new UDO to get the stored code. The master data
        /// form opens only when the lookup returns a key. The default press is always cancelled by
        /// clearing the bubble flag, even when nothing opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkLblCode")
            {
                Form form = itemEvent.CurrentForm;

                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);

                var lblCode = GetLabelCode(udo.U_LblCode);
                if (!string.IsNullOrEmpty(lblCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_61", lblCode, ObjectTypes.omdLabel);
                }
                SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "lnkPrtCode")
            {
                Form form = itemEvent.CurrentForm;

                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);

                var prtCode = GetPrinterCode(udo.U_PrtCode);
                if (!string.IsNullOrEmpty(prtCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_62", prtCode, ObjectTypes.omdPrintMasterData);
                }
                SetBubbleEvent(false);
            }
        }

        #endregion

        #region MatrixEvent before action

        /// <summary>
        /// The user data source Load counts matrix loads still to skip. With Load at 2, the next
        /// two loads are cancelled and the counter falls to 1 and then 0, after which loads pass. A
        /// value Convert.ToInt32 cannot parse throws, is swallowed, and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ChooseFromList event before action

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;
            activeCFL = cfl_Event.ChooseFromListUID;
            // Only the user query list is redirected. Other lists keep their standard behaviour
            // but still update activeCFL.
            if (cfl_Event.ChooseFromListUID == "CFL_UsrQry")
            {
                try
                {
                    DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                    UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                    // The selector lists rows of the OUQR table, with a narrow first column
                    // captioned # and a wider translated name column.
                    UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = "SELECT * FROM \"OUQR\"";
                    UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryTitle");
                    UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage =
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_PrintLabelDefinition_DataSelectorUsrQryInfoMessage");
                    UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new[] { "#", Translation.GetTranslatedMessage("DORBEFEN_PrintLabelDefinition_DataSelectorColumnNameTitle") };
                    UI.Forms.Custom.DataSelector.DataSelectorForm.GridWidths = new[] { 20, 150 };
                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                }
                finally
                {
                    // This runs in finally, so the standard list never opens for CFL_UsrQry, even
                    // when setting up the selector throws.
                    SetBubbleEvent(false);
                }
            }
        }

        #endregion

        #region DataSelector OnDataSelection after

        public override void OnDataSelectionAfter(string FormUid,
            SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when the selector holder still has a form id, the form is a print label
            // definition form, and the last opened list was CFL_UsrQry.
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) &&
                ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PrintLblDef" && activeCFL == "CFL_UsrQry")
            {
                try
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                        form.Freeze(true);
                        
                        (udo as UIUDOBean).LoadFromForm(form);
                        // SortedList keeps its keys ordered, so Keys[0] is the lowest key. Only
                        // that row is used, and its QName, QCategory and IntrnalKey values fill
                        // the user query fields.
                        udo.U_UserQueryName = data[data.Keys[0]]["QName"].ToString();
                        udo.U_UsrQueryCategory = Convert.ToInt32(data[data.Keys[0]]["QCategory"]);
                        udo.U_UsrQueryIntKey = Convert.ToInt32(data[data.Keys[0]]["IntrnalKey"]);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen when reading
                        // the row or converting a value fails.
                        form.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError",
                        ex);
                }
                finally
                {
                    // Both selector holders are disposed whether the selection succeeded or
                    // failed.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                    CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                }
            }
        }

        #endregion

        #region ComboSelect event after action

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the object type combo rebuilds the parameter table. The table is cleared first,
            // so repeated selections do not stack rows.
            if (itemEvent.ItemUID == "cbxObjType")
            {
                DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                dt.Rows.Clear();

                //Get Type
                Type t = typeof(API.Documents.LicencePlate.ILicencePlate);
                //Get properties
                List<string> propertiesList = new List<string>();
                // No combo value is read here. The list always comes from the public properties of
                // ILicencePlate, and only names starting with U_ become rows.
                PropertyInfo[] props = t.GetProperties();
                foreach (var prop in props)
                {
                    if (prop.Name.StartsWith("U_"))
                    {
                        dt.Rows.Add();
                        // Rows.Count is read after Add, so numbering is 1-based: the first U_
                        // property lands at index 0 with colRowNo 1. Both the name and value
                        // columns start as the property name.
                        dt.SetValue("colRowNo", dt.Rows.Count - 1, dt.Rows.Count);
                        dt.SetValue("colParamName", dt.Rows.Count - 1, prop.Name);
                        dt.SetValue("colParamValue", dt.Rows.Count - 1, prop.Name);
                    }
                }
                SetBubbleEvent(false);
            }
        }

        #endregion

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged skips validations where the value did not change, and only the two
            // listed items trigger the refresh.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                IPrintLabelDefinition udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                try
                {
                    // The round trip LoadFromForm then LoadToForm lets the UDO rewrite the form
                    // from its own state. Freezing hides the redraws, and any failure is shown on
                    // the status bar.
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",
                        ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;
            DataTable dataTable = cfl_Event.SelectedObjects;
            // Nothing happens when no object was selected.
            if (dataTable != null)
            {
                if (cfl_Event.ChooseFromListUID == "CFL_Label")
                {
                    // Only the first selected row counts, and an empty code leaves the form
                    // untouched.
                    var lblCode = (dataTable.GetValue("U_LabelCode", 0) as object).ToString();
                    if (!string.IsNullOrEmpty(lblCode))
                    {
                        Form form = itemEvent.CurrentForm;
                        IPrintLabelDefinition udo =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.U_LblCode = lblCode;
                    
                        (udo as UIUDOBean).LoadToForm(form);
                        // Outside add mode the form is switched to update mode, so the changed
                        // code can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else
                if (cfl_Event.ChooseFromListUID == "CFL_Printer")
                {
                    // The printer list follows the same steps as the label list, writing U_PrtCode
                    // from the first selected row's U_PrinterCode.
                    var prtCode = (dataTable.GetValue("U_PrinterCode", 0) as object).ToString();
                    
                    if (!string.IsNullOrEmpty(prtCode))
                    {
                        Form form = itemEvent.CurrentForm;
                        IPrintLabelDefinition udo =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintLabelDefinition) as IPrintLabelDefinition;
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.U_PrtCode = prtCode;
                    
                        (udo as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// This handler receives item events only from DORBEFEN_PrintLblDef forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
