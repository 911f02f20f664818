/*
 * Handles the events of the batch template form (form type DORBEFEN_BatchTemplate). A context-menu
 * handler stores the current form before menu 1281 or 1282 runs and moves focus to CodeEdt after
 * it. The item handler switches between two panes, appends tokens from the token buttons to the
 * stored template of the visible pane, and asks for confirmation on save when a template uses the
 * classification token. It also validates both formulas on request and resets the date format and
 * counter defaults for new records. Template text lives in the first row of the PF_OBTM DB data
 * source, which all of these steps read and write.
 */
using CylaLia.Core.Application.ConstParameters.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{

    [EnableEvent("DORBEFEN_BatchTemplate")]
    class BatchTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Captures the form while the menu event is still pending, so that the after-handler can
        /// use the same form reference from the inherited mForm field.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        /// <summary>
        /// Uses the form stored by OnMenuClickBefore, so it relies on the before-event having run
        /// for the same menu click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }



    [EnableEvent("DORBEFEN_BatchTemplate")]
    class BatchTemplateEventHandler : ApplicationItemEvent
    {
        public BatchTemplateEventHandler()
        {
            // The ItemsToValidate list starts empty, so OnValidateAfter acts only on item IDs that
            // are added to it later.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        /// <summary>
        /// Uses the numeric "Load" user data source as a countdown of matrix loads to suppress. For
        /// example, with Load at "2" the next two loads are cancelled and the value goes 2 → 1 → 0,
        /// after which loads proceed. If the value is missing or not numeric, the exception is
        /// swallowed and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int uiLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (uiLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (uiLoad - 1).ToString();
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs for every pressed item but only reacts to the Dst and Sup tabs, which select pane 1
        /// and pane 2. AppendString relies on this pane number to choose which template field to
        /// edit.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Sup")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing keeps the pane change from being redrawn in steps. The finally
                        // block unfreezes the form even if setting PaneLevel throws.
                        form.Freeze(true);


                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                form.PaneLevel = 1;
                                break;
                            case "Sup":
                                form.PaneLevel = 2;
                                break;
                            default:
                                break;
                        }

                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }


        }

        /// <summary>
        /// Pane 1 edits U_Template and any other pane edits U_SuppTemplate, always in row 0. The
        /// stored value is trimmed before the token is appended, so a stored "AB  " plus token T
        /// becomes "ABT".
        /// </summary>
        private void AppendString(SAPbouiCOM.Form frm, string word)
        {
            bool isDst = frm.PaneLevel == 1;
            var dbDs = frm.DataSources.DBDataSources.Item("@" + UDO_TABLES.PF_OBTM);
            var template = dbDs.GetValue(isDst ? "U_Template" : "U_SuppTemplate", 0).Trim() + word;
            dbDs.SetValue(isDst ? "U_Template" : "U_SuppTemplate", 0, template);
            // Editing the data source directly does not mark the form as changed, so OK mode is
            // moved to update mode to let the user save the new text.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }

        }
        /// <summary>
        /// Runs before the save button (item 1) is processed, and only in add or update mode. The
        /// classification check applies only when the U_BatchCreate setting is exactly "Y".
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE ||
                    itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    var remainValue = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate");
                    if (remainValue == "Y")
                    {
                        var frm = itemEvent.CurrentForm;
                        var ds = frm.DataSources;
                        var dbDs = ds.DBDataSources;
                        var dbDsBatch = dbDs.Item("@" + UDO_TABLES.PF_OBTM);
                        string template = dbDsBatch.GetValue("U_Template", 0);
                        string suppTemplate = dbDsBatch.GetValue("U_SuppTemplate", 0);

                        // Either template containing the classification token triggers a Yes/No
                        // message box. Answer 2 is the second button, "No", which cancels the
                        // save. "Yes" lets it continue.
                        if (template.Contains(BatchTemplateMembers.Classification) || suppTemplate.Contains(BatchTemplateMembers.Classification))
                        {
                            var result = CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "");
                            if (result == 2)
                            {
                                SetBubbleEvent(false);
                            }
                        }

                        // The data source COM objects taken above are released whether or not the
                        // message box was shown.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]{
                                    ds,
                                    dbDs,
                                    dbDsBatch});
                    }

                }
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the switch, so a tab press is handled here and then falls to the default
            // case.
            SwitchPanel(ref itemEvent);
            switch (itemEvent.ItemUID)
            {
                case "MORBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.ManufacturingOrderReferenceDocNum);
                    break;
                case "PICBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.ProductionInstructionCardReferenceDocNum);
                    break;
                case "ClassBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.Classification);
                    break;
                case "CountBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.Counter);
                    break;
                case "DateBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.Date);
                    break;
                case "ItmBtn":
                    AppendString(itemEvent.CurrentForm, BatchTemplateMembers.ItemCode);
                    break;
                // Runs after item 1 is processed while the form is still in add mode, refilling
                // the defaults so the next record starts with date format yyyy-MM-dd and counter
                // 0.
                case "1":
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        var dDS = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@" + UDO_TABLES.PF_OBTM);
                        dDS.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                        dDS.SetValue("U_Counter", 0, "0");
                    }

                    break;
                case "ValBtn":
                    var form = itemEvent.CurrentForm;
                    // Builds a temporary BatchTemplate document that is not linked to a stored
                    // record, only to run the formula checks on the form's current values.
                    var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;
                    tmp.LoadFromForm(form);
                    // The main formula is checked first; the success message appears only when both
                    // formula checks return true.
                    bool mainValid = tmp.ValidateFormula();
                    // ValidateSuppFormula is the left operand, so it always runs, even when the
                    // main formula has already failed.
                    if (tmp.ValidateSuppFormula() && mainValid)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Round-trips the form through a temporary BatchTemplate: it loads the values from the
        /// form and writes them back. Freezing hides the intermediate redraws, and any error is
        /// shown on the status bar instead of being thrown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;
                    tmp.LoadFromForm(form);
                    tmp.LoadToForm(form);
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

        /// <summary>
        /// When the form status changes through menu 1282, it sets the same date format and counter
        /// defaults as a finished add. Other menus leave the form unchanged.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1282":
                    var dDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@" + UDO_TABLES.PF_OBTM);
                    dDS.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                    dDS.SetValue("U_Counter", 0, "0");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Limits this handler to item events from the batch template form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
