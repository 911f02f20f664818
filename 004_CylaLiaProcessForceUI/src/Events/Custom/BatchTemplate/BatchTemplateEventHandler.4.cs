/*
 * Handles item and menu events for the batch template form, where the user builds two template
 * strings: U_Template on pane 1 and U_SuppTemplate on pane 2. The "Dst" and "Sup" buttons switch
 * panes, and the placeholder buttons append tokens to whichever template the visible pane shows.
 * Before a save through button "1", if config U_BatchCreate is "Y" and either template uses
 * %Classification%, a Yes/No box lets the user cancel. Adding a record resets date format and
 * counter defaults. Validated items round-trip the form through the API batch template bean to
 * refresh derived values.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateEventHandler : ApplicationItemEvent
    {
        public BatchTemplateEventHandler() : base()
        {
            // OnValidateAfter acts only on item UIDs in this list, which starts empty.
            ItemsToValidate = new List<string>();
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            int loadCounter;
            try
            {
                // "Load" holds a countdown of matrix loads to block: at 2, the first load is
                // cancelled and the value becomes 1, the next is cancelled and it becomes 0, and
                // later loads go ahead. The empty catch lets the load proceed if the source is
                // missing or not numeric.
                loadCounter = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    this.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }
            }
            catch { }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                // Every pressed item reaches here, but only the two pane buttons change anything.
                if (itemEvent.ItemUID == "Dst"
               || itemEvent.ItemUID == "Sup")
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing hides the redraw during the pane change, and the finally block
                        // unfreezes even if setting PaneLevel throws.
                        frm.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                frm.PaneLevel = 1;
                                break;

                            case "Sup":
                                frm.PaneLevel = 2;
                                break;
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar instead of propagating out of the event.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        private void AppendString(SAPbouiCOM.Form frm, string word)
        {
            // Pane 1 edits U_Template, and any other pane edits U_SuppTemplate.
            bool check = frm.PaneLevel == 1;
            SAPbouiCOM.DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
            // The stored value is trimmed before appending, so "LOT- " plus "%Date%" gives
            // "LOT-%Date%".
            string tmp = ds.GetValue(check ? "U_Template" : "U_SuppTemplate", 0).Trim() + word;
            ds.SetValue(check ? "U_Template" : "U_SuppTemplate", 0, tmp);
            // Moving to update mode makes button "1" save the change. Add mode is left as it is.
            if (frm.Mode == BoFormMode.fm_OK_MODE)
            {
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE
                    || itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // The classification warning applies only when the config row's U_BatchCreate
                    // is "Y".
                    string batchCreateConfig = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate");
                    if (batchCreateConfig == "Y")
                    {
                        DataSources srcs = itemEvent.CurrentForm.DataSources;
                        DBDataSources dbSrcs = srcs.DBDataSources;
                        DBDataSource dbDataSource = dbSrcs.Item("@DORBEFEN_OBTM");
                        string uTemplate = dbDataSource.GetValue("U_Template", 0);
                        string uSuppTemplate = dbDataSource.GetValue("U_SuppTemplate", 0);
                        if (uTemplate.Contains("%Classification%") || uSuppTemplate.Contains("%Classification%"))
                        {
                            // Button 1 (Yes) is the default, and a return of 2 (No) cancels the
                            // save by stopping the event bubble.
                            if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"), 1,
                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("No")) == 2)
                            {
                                SetBubbleEvent(false);
                            }
                        }
                        // The data source COM objects are released explicitly once both template
                        // values are read.
                        Memory.ReleaseComObject(new object[] { srcs, dbSrcs, dbDataSource });
                    }
                }
            }
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
            string uid = itemEvent.ItemUID;
            switch (uid)
            {
                case "ValBtn":
                    var form = itemEvent.CurrentForm;
                    // The bean is filled from the form's current values. The success message
                    // depends only on the ValidateSuppFormula result.
                    IBatchTemplate bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate);
                    (bean as API.Core.UIUDOBean).LoadFromForm(form);
                    (bean as API.Documents.BatchTemplate.BatchTemplate).ValidateFormula();
                    if ((bean as API.Documents.BatchTemplate.BatchTemplate).ValidateSuppFormula())
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces")
                                , BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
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
                    // In add mode, pressing "1" writes the default date format and a zero counter
                    // to the form's record.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        DBDataSource ds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                        ds.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                        ds.SetValue("U_Counter", 0, "0");
                    }
                    break;
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Loading the bean from the form and writing it straight back refreshes the
                    // form with whatever the bean derives. The finally block unfreezes the form
                    // even when loading fails.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate) as API.Documents.BatchTemplate.BatchTemplate;
                    ((API.Core.UIUDOBean)document).LoadFromForm(form);
                    ((API.Core.UIUDOBean)document).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // Menu 1282 is the Add menu in SAP Business One, and a new record gets the same
            // defaults as after an add.
            if (menuEvent.MenuUID == "1282")
            {
                DBDataSource dsrcForm = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                dsrcForm.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                dsrcForm.SetValue("U_Counter", 0, "0");
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type are passed to this handler's callbacks.
            return itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate";
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
