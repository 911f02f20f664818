/*
 * Handles UI events for the DORBEFEN_PDCSettings form: it resizes the form from an XML layout,
 * enables the resource code box from the combo value, and fills fields from pickers. The IC and
 * CFL_MltRsc pickers are served by the shared DataSelectorForm, which OnChooseFromListBefore sets
 * up; their results arrive in OnDataSelectionAfter, whose case labels use the same strings.
 * CFL_ResCode results are read directly in OnChooseFromListAfter. Field updates go through an
 * IPDCSettings document from UdoFactoryClass: it is loaded from the form, changed, then loaded
 * back. Several paths first switch an OK-mode form to update mode.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Config;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.PDCSettings;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
        {
            // The resize layout is loaded once per handler instance, so a missing or unreadable
            // layout file makes construction fail.
            InitializeFormResizeInfo();
        }

        #region InitializeFormResizeInfo
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, not from the
                // assembly's location.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }
        #endregion

        #region OnFormResizeAfter
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Resizing only runs when the form is visible.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }
        #endregion


        #region HandleEvent
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to events whose form type is DORBEFEN_PDCSettings; events
                // from other forms get false.
                return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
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
                // Only the dftSchCbx combo drives this logic; selections in other combos are
                // ignored.
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    var form = itemEvent.CurrentForm;
                    var dftSchCbx = form.Items.Item("dftSchCbx");
                    // The value is trimmed before it is compared, so "R " also enables rscCodeTxB;
                    // every other value, including empty, disables it.
                    if (((SAPbouiCOM.ComboBox)dftSchCbx.Specific).Value.Trim() == "R")
                    {
                        form.Items.Item("rscCodeTxB").Enabled = true;
                    }
                    else
                    {
                        form.Items.Item("rscCodeTxB").Enabled = false;
                    }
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
                // Ignores selections made from other forms, and null Values; an empty Values
                // collection still reaches the IC case.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
                {
                    switch (evargs.Type)
                    {
                        #region IC
                        case "IC":
                            {
                                bool flgerr = false;
                                // An empty IC selection clears the task list instead of leaving
                                // the old value.
                                if (evargs.Values.Count == 0)
                                    flgerr = true;
                                try
                                {
                                    var mform = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    // Switching an OK-mode form to update mode marks the form as
                                    // changed after the picked values are written.
                                    if (mform.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                        mform.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    // The document is a carrier for the form's data: LoadFromForm
                                    // reads the current field values, one or two properties are
                                    // changed, and LoadToForm writes all of them back.
                                    var docTemplate = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pPDCSettings) as IPDCSettings;
                                    (docTemplate as UIUDOBean).LoadFromForm(mform);
                                    if (flgerr)
                                    {
                                        // -1 together with an empty QueryName is the cleared
                                        // state; OnValidateAfter uses the same pair.
                                        docTemplate.U_TaskListID = -1;
                                        docTemplate.QueryName = "";
                                    }
                                    else
                                    {
                                        // Only the first selected row is used; the key is read
                                        // from the hidden IntrnalKey column and cast to Int32, so
                                        // the cast fails if that column has another type.
                                        docTemplate.U_TaskListID = (Int32)evargs.Values.First().Value["IntrnalKey"];
                                        docTemplate.QueryName = (string)evargs.Values.First().Value["QName"];
                                    }
                                    (docTemplate as UIUDOBean).LoadToForm(mform);
                                }
                                catch (Exception ex)
                                {
                                    // Wraps the failure in a new exception that keeps the message
                                    // and holds the original as the inner exception.
                                    throw new Exception(ex.Message, ex);
                                }
                            }
                            break;
                        #endregion
                        #region CFL_MltRsc
                        case "CFL_MltRsc":
                            {
                                // Acts only on exactly one selected row; an empty or larger
                                // selection leaves the form unchanged.
                                if (evargs.Values.Count == 1)
                                {
                                    try
                                    {
                                        var mform = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                        if (mform.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                            mform.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        var docTemplate = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pPDCSettings) as IPDCSettings;
                                        (docTemplate as UIUDOBean).LoadFromForm(mform);
                                        // Stores the Code column of the chosen row; the Name
                                        // column is not used.
                                        docTemplate.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
                                        (docTemplate as UIUDOBean).LoadToForm(mform);
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new Exception(ex.Message, ex);
                                    }
                                }
                            }
                            break;
                            #endregion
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
                var cflevent = itemEvent.CFL_Event;
                switch (cflevent.ChooseFromListUID)
                {
                    case "IC":
                        // DataSelectorForm is configured through static properties, so every
                        // property must be set before OpenForm, or values left over from the last
                        // picker would be used.
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        // Lists saved queries joined with their category; the column order matches
                        // GridCaptions and GridVisibles below.
                        DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"), Translation.GetTranslatedMessage("DORBEFEN_QRY_Name") };
                        // Three flags for three columns: category and query name are shown, and
                        // IntrnalKey is hidden but still returned for OnDataSelectionAfter to
                        // read.
                        DataSelectorForm.GridVisibles = new bool[] { true, true, false };
                        DataSelectorForm.OpenForm(cflevent.ChooseFromListUID, itemEvent, true);
                        // Cancels the platform's default handling of this choose-from-list event,
                        // so only the data selector window opens.
                        SetBubbleEvent(false);
                        break;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            var dtValuesS = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                            // Running the query before the selector opens makes a failing query
                            // throw here, where the catch below reports it with a translated
                            // message.
                            using (var qr = new CylaLia.Core.DI.Database.QueryManager { CommandText = dtValuesS }.Execute())
                            {
                            }
                            DataSelectorForm.DataTable = dtValuesS;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CodeColumnDescription"), Translation.GetTranslatedMessage("NameColumnDescription") };
                            // Both columns are visible, so the Code value the selection handler
                            // reads is on screen.
                            DataSelectorForm.GridVisibles = new bool[] { true, true };
                            DataSelectorForm.OpenForm(cflevent.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                        }
                        catch (Exception ex)
                        {
                            // The default handling is cancelled on failure as well, so no
                            // choose-from-list window opens before the error is raised.
                            SetBubbleEvent(false);
                            // The message joins the translated DORBEFEN_MO360PluginNotInstalled
                            // text with the original error text, separated by a comma.
                            throw new Exception(string.Format("{0}, {1}", Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled"), ex.Message), ex);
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
                // Reacts only when the tsklst field was actually edited, not on every validation.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst")
                {
                    // Clearing the field also clears the stored task list ID and query name; a
                    // non-empty value is left as typed.
                    if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value))
                    {
                        // Unlike the picker paths, this one does not change the form mode before
                        // writing back.
                        var docTemplate = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pPDCSettings) as IPDCSettings;
                        (docTemplate as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        docTemplate.U_TaskListID = -1;
                        docTemplate.QueryName = "";
                        (docTemplate as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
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
                var cflevent = itemEvent.CFL_Event;
                // Needs at least one selected row and the CFL_ResCode list; other choose-from-list
                // events end here without changes.
                if (cflevent.SelectedObjects != null && cflevent.SelectedObjects.Rows.Count > 0 && cflevent.ChooseFromListUID == "CFL_ResCode")
                {
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    var docTemplate = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pPDCSettings) as IPDCSettings;
                    (docTemplate as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        // Reads U_RscCode from the first selected row only.
                        docTemplate.U_RscCode = (string)cflevent.SelectedObjects.GetValue("U_RscCode", 0);
                    }
                    catch
                    {
                        // If the column cannot be read or cast, the resource code is set to an
                        // empty string instead of raising an error.
                        docTemplate.U_RscCode = string.Empty;
                    }
                    (docTemplate as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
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
