/*
 * Handles UI events for the PDC settings form: it sizes the form from an XML layout and enables
 * the resource code box from a combo choice. It also opens data-selector lists for a query and for
 * a multiple-resources view, and writes the chosen values back to the form. Each write follows one
 * sequence: create a PDC settings bean through the factory, copy the form into it, change one or
 * two fields, then copy it back. Before writing, most handlers move the form from OK to Update
 * mode so the change counts as an unsaved edit.
 */
using System;
using System.Linq;

using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;

using SAPbouiCOM;
using CylaLia.Core.Messages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Helpers.Versions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
            : base()
        {
            // The resize info is built once, when the handler is constructed, so OnFormResizeAfter
            // can use formresizer without checking it first.
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current working directory, not the
                // assembly's location, so the layout file is found only if the program starts in
                // the expected folder.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace; the same
                // pattern is used in every handler below.
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Hidden forms skip the layout pass; only a visible form is resized.
                if (form.Visible)
                  formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region HandleEvent
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This is an exact, case-sensitive match, so only the PDC settings form type
                // reaches the other handlers.
                return (itemEvent.FormTypeEx == "DORBEFEN_PDCSettings");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnComboSelectAfter
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    SAPbouiCOM.Form fr = itemEvent.CurrentForm;
                    SAPbouiCOM.Item item = fr.Items.Item("dftSchCbx");
                    var combo = (SAPbouiCOM.ComboBox)item.Specific;
                    SAPbouiCOM.Item item2 = fr.Items.Item("rscCodeTxB");
                    // Only "R" after trimming enables the resource code box; for example, " R "
                    // becomes "R" and enables it, while any other value, including an empty one,
                    // disables it.
                    if (combo.Value.Trim() == "R")
                        item2.Enabled = true;
                    else
                        item2.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnDataSelectionAfter
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections raised for other master forms are ignored, and so are selections
                // whose Values is null; each case handles an empty selection in its own way.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
                {
                        switch (evargs.Type)
                        {
                            case "IC":
                                {
                                    bool dltE = false;
                                    // An empty "IC" selection means the user cleared the choice,
                                    // so the task list and query name are reset below instead of
                                    // read.
                                    if (evargs.Values.Count == 0)
                                        dltE = true;
                                    try
                                    {
                                        // The form is found through MasterFormUID, the form that
                                        // opened the selector, rather than through the FormUID
                                        // parameter.
                                        SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                        // Only OK mode is switched to Update; Add and Find modes
                                        // are left as they are.
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        // The bean is filled from the form first, so LoadToForm
                                        // writes back every current form value plus the changed
                                        // fields, not just those fields.
                                        var oBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPDCSettings) as CylaLia.ProcessForce.API.Documents.PDCSettings.IPDCSettings;
                                        (oBean as UIUDOBean).LoadFromForm(oForm);
                                        if (dltE)
                                        {
                                            // -1 with an empty query name is the cleared state;
                                            // OnValidateAfter writes the same pair.
                                            oBean.U_TaskListID = -1;
                                            oBean.QueryName = "";
                                        }
                                        else
                                        {
                                            // Only the first selected row is used; "IntrnalKey"
                                            // and "QName" are columns of the query that
                                            // OnChooseFromListBefore sets up for "IC".
                                            oBean.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                                            oBean.QueryName = (string)evargs.Values.First().Value["QName"];
                                        }
                                        (oBean as UIUDOBean).LoadToForm(oForm);
                                    }
                                    catch (Exception e)
                                    {
                                        // The exception is wrapped with the same message, and the
                                        // original is kept as the inner exception.
                                        throw new Exception(e.Message, e);
                                    }
                                }
                                break;
                            case "CFL_MltRsc":
                                {
                                    // Unlike "IC", this case acts only on exactly one row; an
                                    // empty selection leaves the multiple-resources view
                                    // unchanged.
                                    if(evargs.Values.Count==1)
                                    {
                                        try
                                        {
                                            SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                            if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            var oBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPDCSettings) as CylaLia.ProcessForce.API.Documents.PDCSettings.IPDCSettings;
                                            (oBean as UIUDOBean).LoadFromForm(oForm);
                                            // "Code" is the first column of the "@CT_GR_OSVW"
                                            // query set up for this list.
                                            oBean.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
                                            (oBean as UIUDOBean).LoadToForm(oForm);

                                        }
                                        catch (Exception e)
                                        {
                                            throw new Exception(e.Message, e);
                                        }
                                    }
                                }

                                break;
                            default:
                                break;
                        }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnChooseFromListBefore
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // Only "IC" and "CFL_MltRsc" are handled; any other list opens normally, because
                // bubbling is left untouched.
                switch (oCFLEvento.ChooseFromListUID)
                {
                    case "IC":
                        DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        // The query joins user queries to their categories; the third column,
                        // IntrnalKey, is hidden by GridVisibles but is still returned in the
                        // selection that OnDataSelectionAfter reads.
                        DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        // Two captions are given for the two visible columns; the hidden key
                        // column has none.
                        DataSelectorForm.GridCaptions = new string[]{
                        Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                        Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")
                    };
                        DataSelectorForm.GridVisibles = new bool[] { true, true, false };
                        // The custom selector is opened in place of the standard list, and
                        // SetBubbleEvent(false) stops the standard list from opening as well.
                        DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);
                        base.SetBubbleEvent(false);
                        break;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            string sqlCmd = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                            // The query is run once here so that a failure shows up before the
                            // selector opens; the empty using block only disposes the recordset,
                            // and its rows are not read.
                            using (CTRecordset ctr = new QueryManager() { CommandText = sqlCmd }.Execute(string.Empty))
                            {
                            }
                            DataSelectorForm.DataTable = sqlCmd;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[]{
                        Translations.Translation.GetTranslatedMessage("CodeColumnDescription"),
                        Translations.Translation.GetTranslatedMessage("NameColumnDescription")
                    };
                            // Both columns of this query are visible; its result has no hidden key
                            // column.
                            DataSelectorForm.GridVisibles = new bool[] { true,true};
                            DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);
                            base.SetBubbleEvent(false);
                        }
                        catch (Exception e)
                        {
                            // Bubbling is stopped on failure too, so neither the standard list nor
                            // the selector appears, and the error carries the translated message
                            // together with the original one.
                            base.SetBubbleEvent(false);
                            throw new Exception(string.Format("{0}, {1}", Translations.Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled"),e.Message),e);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnValidateAfter
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs only when "tsklst" was changed and is now empty; it clears the task
                // list the same way an empty "IC" selection does, but without switching the form
                // mode.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst" && string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value))
                {
                    var oBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPDCSettings) as CylaLia.ProcessForce.API.Documents.PDCSettings.IPDCSettings;
                    (oBean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    oBean.U_TaskListID = -1;
                    oBean.QueryName = "";
                    (oBean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnChooseFromListAfter
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                // Only "CFL_ResCode" with at least one selected row is handled; later rows are
                // ignored, and row 0 is used.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0 && oCFLEvento.ChooseFromListUID == "CFL_ResCode")
                {
                    // The switch to Update mode happens before the bean is loaded, matching the
                    // data-selection handlers.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    var oBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPDCSettings) as CylaLia.ProcessForce.API.Documents.PDCSettings.IPDCSettings;
                    (oBean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        oBean.U_RscCode = (string)oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                    }
                    catch
                    {
                        // If reading or casting the selected value throws, the resource code is
                        // set to empty instead, and the form is still updated below.
                        oBean.U_RscCode = string.Empty;
                    }
                        

                    (oBean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
