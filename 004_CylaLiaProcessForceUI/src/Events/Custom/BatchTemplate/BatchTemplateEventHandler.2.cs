/*
 * Drives the batch template form, where a template is built from placeholder tokens such as
 * %ItemCode% and %Date% held in two fields of the @DORBEFEN_OBTM data source: U_Template and
 * U_SuppTemplate. HandleEvent routes events here only for the DORBEFEN_BatchTemplate form type.
 * Item presses switch the visible pane first, and the pane level then decides which of the two
 * template fields a token button appends to. Before the form's "1" button is handled, a
 * confirmation can be asked for classification tokens; after it is handled in add mode, and when
 * menu 1282 fires, the date format and counter defaults are preset. Validation of the formulas and
 * of changed items goes through a BatchTemplate API document loaded from the form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    /// <summary>
    /// Handles item and menu events for the batch template form, keyed by the form type given in
    /// the attribute and checked again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateEventHandler : ApplicationItemEvent
    {
        public BatchTemplateEventHandler()
        {
            // Starts empty, and OnValidateAfter reacts only to item UIDs in this list, so with no
            // entries validation does nothing.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source acts as a countdown: while it is above zero,
                    // each matrix load is cancelled and the counter drops by one, so a value of 2
                    // suppresses the next two loads. A missing or non-numeric value throws into
                    // the empty catch, and the load then goes ahead.
                    var load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Called on every item press before any other handling, so pressing a tab item changes the
        /// pane and pane-dependent actions then act on the new pane. "Dst" shows pane 1 and "Sup"
        /// shows pane 2.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Sup")
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws during the pane change; the finally lifts the
                        // freeze even if setting the pane fails.
                        frm.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                frm.PaneLevel = 1;
                                break;

                            case "Sup":
                                frm.PaneLevel = 2;
                                break;

                            default:
                                break;
                        }
                    }
                    finally { frm.Freeze(false); }
                }
            }
            catch (Exception e)
            {
                // Errors are shown on the status bar instead of propagating, so a failed pane
                // switch does not stop the rest of OnItemPressedAfter.
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        private void AppendString(Form frm, string word)
        {
            // Pane 1 targets U_Template and any other pane targets U_SuppTemplate, always on row
            // 0.
            var dst = frm.PaneLevel == 1;
            var dbDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
            // The existing value is trimmed and the token is added with no separator, so
            // "%ItemCode% " followed by a press of the date button becomes "%ItemCode%%Date%".
            var val = dbDataSource.GetValue(dst ? "U_Template" : "U_SuppTemplate", 0).Trim() + word;
            dbDataSource.SetValue(dst ? "U_Template" : "U_SuppTemplate", 0, val);
            // Changing the data source alone leaves the form in OK mode, so the mode is raised to
            // update to let the change be saved.
            if (frm.Mode == BoFormMode.fm_OK_MODE) frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    if ((itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE))
                    {
                        // The check applies only when the configuration table's U_BatchCreate
                        // value is "Y"; otherwise the press goes ahead unchanged.
                        if ((string)QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate") == "Y")
                        {
                            DataSource dataSources = itemEvent.CurrentForm.DataSources;
                            DBDataSources dbDataSources = dataSources.DBDataSources;
                            DBDataSource item = dbDataSources.Item("@DORBEFEN_OBTM");
                            string template = item.GetValue("U_Template", 0);
                            string suppTemplate = item.GetValue("U_SuppTemplate", 0);
                            if (template.Contains("%Classification%") || suppTemplate.Contains("%Classification%"))
                            {
                                int iRetVal = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");
                                // Answer 2 is the "No" button, which cancels the press; "Yes" lets
                                // it continue.
                                if (iRetVal == 2)
                                    SetBubbleEvent(false);
                            }
                            // Releases the COM wrappers obtained above; this step is skipped if an
                            // earlier call throws.
                            Memory.ReleaseComObject(dataSources, dbDataSources, item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
                switch (itemEvent.ItemUID)
                {
                    case "ValBtn":
                        var frm = itemEvent.CurrentForm;
                        // A fresh BatchTemplate document is filled from the form so its formula
                        // checks run on the values currently shown, saved or not.
                        var tmp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as API.Documents.BatchTemplate.BatchTemplate;

                        tmp.LoadFromForm(frm);
                        ((API.Documents.BatchTemplate.BatchTemplate)tmp).ValidateFormula();
                        // Only a false result from ValidateSuppFormula suppresses the success
                        // message; the ValidateFormula result is not used here.
                        if (!((API.Documents.BatchTemplate.BatchTemplate)tmp).ValidateSuppFormula()) break;
                        // The success text is shown as a short warning-type status message.
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        break;

                    case "MORBtn":
                        AppendString(itemEvent.CurrentForm, "%MORDN%");
                        break;

                    case "PICBtn":
                        AppendString(itemEvent.CurrentForm, "%PORDN%");
                        break;

                    case "ClassBtn":
                        AppendString(itemEvent.CurrentForm, "%Classification%");
                        break;

                    case "CountBtn":
                        AppendString(itemEvent.CurrentForm, "%Counter%");
                        break;

                    case "DateBtn":
                        AppendString(itemEvent.CurrentForm, "%Date%");
                        break;

                    case "ItmBtn":
                        AppendString(itemEvent.CurrentForm, "%ItemCode%");
                        break;

                    case "1":
                        // After the add press, if the form is still in add mode, the date format
                        // and counter are preset to "yyyy-MM-dd" and "0".
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            DBDataSource dBDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                            dBDataSource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                            dBDataSource.SetValue("U_Counter", 0, "0");
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only when the item's value actually changed and its UID is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        var batchTemplate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as API.Documents.BatchTemplate.BatchTemplate;
                        // Loading the form into the document and writing it back puts any values
                        // the document derives while loading onto the form. Errors are shown on
                        // the status bar, and the freeze is always lifted.
                        batchTemplate.LoadFromForm(frm);
                        batchTemplate.LoadToForm(frm);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                switch (menuEvent.MenuUID)
                {
                    // Menu 1282 presets the same date format and counter defaults as the add-mode
                    // press of item "1".
                    case "1282":
                        var dataSources = menuEvent.CurrentForm.DataSources;
                        var dBDataSource = dataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                        dBDataSource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                        dBDataSource.SetValue("U_Counter", 0, "0");
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events whose FormTypeEx is exactly
                // "DORBEFEN_BatchTemplate".
                var isFormTypeOk = (itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate");
                return isFormTypeOk;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
