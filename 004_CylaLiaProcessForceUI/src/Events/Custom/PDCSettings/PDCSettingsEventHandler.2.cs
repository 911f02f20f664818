/*
 * Handles events of the form type "DORBEFEN_PDCSettings": it resizes the form from a layout XML,
 * enables an edit field from a combo value, and fills settings fields from query, view and
 * resource pickers. Every field write follows one round trip: a blank IPDCSettings document is
 * created through the UDO factory, loaded from the form, one or two properties are changed, and
 * the document is written back to the form. The "IC" and "CFL_MltRsc" pickers are intercepted
 * before the standard choose-from-list opens and are shown in a DataSelectorForm instead. Their
 * results return through OnDataSelectionAfter, keyed by the same picker ID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsEventHandler : ApplicationItemEvent
    {
        #region Constructor
        public PDCSettingsEventHandler()
        {
            // The resize layout is loaded once, when the handler is built, so a missing or
            // unreadable layout file makes construction itself fail.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {

            try
            {
                // The path is built from the process working directory, not the assembly location,
                // so the file is only found when the working directory is the add-on folder.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region AfterEvents 
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form theForm = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden and only runs once the form is
                // visible.
                if (theForm.Visible)
                {
                    formresizer.Resize(ref theForm);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of this type reach the handler's other overrides; each of
                // those overrides then filters by item or picker ID.
                return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
            }
            catch
            {
                throw;
            }
        }



        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the "dftSchCbx" combo is handled. A trimmed value of "R" enables
                // "rscCodeTxB", and any other value, including an empty one, disables it.
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    Form theForm = itemEvent.CurrentForm;
                    Item item = theForm.Items.Item("dftSchCbx");
                    ComboBox comboBox = (ComboBox)item.Specific;
                    if (comboBox.Value.Trim() == "R")
                    {
                         theForm.Items.Item("rscCodeTxB").Enabled = true;
                    }
                    else
                    {
                        theForm.Items.Item("rscCodeTxB").Enabled = false;
                    }
                    
                }
            }
            catch { throw; }

        }
        #region DataSelectionAfter

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections for other master forms and a null Values collection are ignored. An
                // empty Values collection still falls through to the switch and is handled per
                // case.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
                {
                    switch (evargs.Type)
                    {
                        case "IC":
                            // In the "IC" case an empty selection means the user cleared the
                            // picker, so the saved query link is removed rather than left in
                            // place.
                            bool removeSavedValues = false;
                            if (evargs.Values.Count == 0)
                            {
                                removeSavedValues = true;
                            }

                            try
                            {
                                // The settings form is looked up by MasterFormUID, the UID that
                                // OnChooseFromListBefore passed to the selector as FormUid.
                                Form pdcSettingsForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                // The form is moved from OK to Update mode before its fields are
                                // rewritten, so it is marked as changed; other modes are left as
                                // they are.
                                if (pdcSettingsForm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    pdcSettingsForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                IPDCSettings udoDocument =
                                    Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.uPdcSettings) as IPDCSettings;
                                (udoDocument as UIUDOBean).LoadFromForm(pdcSettingsForm);
                                if (removeSavedValues)
                                {
                                    // Clearing stores -1 as the task list ID and an empty query
                                    // name. OnValidateAfter writes the same pair when the "tsklst"
                                    // field is emptied.
                                    udoDocument.U_TaskListID = -1;
                                    udoDocument.QueryName = "";
                                }
                                else
                                {
                                    // Only the first selected row is used. The casts expect
                                    // IntrnalKey to be an int and QName a string, and any other
                                    // type throws an invalid cast that is wrapped below.
                                    udoDocument.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                                    udoDocument.QueryName = (string)evargs.Values.First().Value["QName"];

                                }

                                (udoDocument as UIUDOBean).LoadToForm(pdcSettingsForm);
                            }
                            catch (Exception ex)
                            {
                                // The new exception keeps the original message and carries the
                                // original exception as its inner exception.
                                throw new Exception(ex.Message, ex);
                            }

                            break;
                        case "CFL_MltRsc":
                            // The view is only set when exactly one row comes back. Zero rows or
                            // several rows leave the saved value untouched.
                            if(evargs.Values.Count == 1)
                            {
                                try
                                {
                                    Form pdcSettingsForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    if (pdcSettingsForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        pdcSettingsForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    IPDCSettings udoDocument =
                                        Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.uPdcSettings) as IPDCSettings;
                                    (udoDocument as UIUDOBean).LoadFromForm(pdcSettingsForm);
                                    // The "Code" column of the chosen row becomes the
                                    // multiple-resources view setting.
                                    udoDocument.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];

                                    (udoDocument as UIUDOBean).LoadToForm(pdcSettingsForm);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.Message, ex);
                                }
                            }
                               
                                break;

                    }
                }
            }
            catch { throw; }
        }
        #endregion
        #region ChooseFromListBefore
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                switch (CFL_Event.ChooseFromListUID)
                {
                    case "IC":
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        // The column order is category name, query name and internal key.
                        // OnDataSelectionAfter later reads the QName and IntrnalKey values back
                        // from this selection.
                        DataSelectorForm.DataTable = "select \"CatName\",\"QName\", t0.\"IntrnalKey\" \r\n                                        from ouqr t0\r\n                                        inner\r\n                                        join OQCN t1 on t0.\"QCategory\" = t1.\"CategoryId\"";


                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;

                        // Two captions are given for three columns, and the third column,
                        // IntrnalKey, is hidden by GridVisibles.
                        DataSelectorForm.GridCaptions = new string[]
                        {
                                Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                                Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")
                        };
                        DataSelectorForm.GridVisibles = new bool[]
                        {
                                    true,
                                    true,
                                    false
                        };

                        DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                        // Turning off bubbling stops the standard choose-from-list from opening on
                        // top of the DataSelectorForm.
                        SetBubbleEvent(false);
                        break;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            var sql = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";


                            // The query runs once before the selector is configured, so a failure
                            // on this table ends in the catch below before any selector state is
                            // set.
                            using (var rst = new QueryManager { CommandText = sql }.Execute(string.Empty))
                            {
                            }

                            DataSelectorForm.DataTable = sql;


                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CodeColumnDescription"),
                                                                            Translation.GetTranslatedMessage("NameColumnDescription") };
                            DataSelectorForm.GridVisibles = new bool[] { true, true };

                            DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                        }
                        catch (Exception ex)
                        {
                            // Bubbling is turned off on failure too, so the standard list does not
                            // open. The rethrown message puts a translated text in front of the
                            // original error.
                            SetBubbleEvent(false);
                            throw new Exception($"{Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {ex.Message}", ex);
                        }
                        break;
                }
            }
            catch { throw; }
        }
        #endregion


        #region ValidateAfter 
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A reset only happens when "tsklst" was changed and is now empty. Unlike the
                // picker paths, this path does not change the form mode.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst"
                   && string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value))
                {
                    IPDCSettings udoDocument =
                               Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.uPdcSettings) as IPDCSettings;
                    (udoDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    // These are the same values the "IC" selection writes when the selection is
                    // empty.
                    udoDocument.U_TaskListID = -1;
                    udoDocument.QueryName = "";
                    (udoDocument as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ChooseFromListAfter
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // A cancelled or empty choose-from-list brings no rows back, so nothing is
                // changed.
                if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    switch (CFL_Event.ChooseFromListUID)
                    {
                        case "CFL_ResCode":
                            {
                                // The form is moved from OK to Update mode first, so the form is
                                // marked as changed.
                                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                                IPDCSettings udoDocument =
                               Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.uPdcSettings) as IPDCSettings;

                                (udoDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                                try
                                {
                                    // The resource code is read from column "U_RscCode" of the
                                    // first selected row. If that read throws, the field is set to
                                    // an empty string instead.
                                    udoDocument.U_RscCode = CFL_Event.SelectedObjects.GetValue("U_RscCode",0);
                                }
                                catch
                                {
                                    udoDocument.U_RscCode=String.Empty;
                                }
                                (udoDocument as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                                break;
                            }

                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

    }
}
