/*
 * Handles SAP Business One UI events for the batch template form, whose template strings are
 * stored in the @DORBEFEN_OBTM data source. Placeholder buttons append tokens to the main or
 * supplementary template, depending on which pane is shown. Pressing the confirm button can
 * trigger a Yes/No prompt when a template uses the classification token. After an add, or on menu
 * 1282, the date format and counter fields are set to defaults. The validate button and field
 * validation build a BatchTemplate document from the form to check or refresh its values.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    class BatchTemplateEventHandler : ApplicationItemEvent 
    {
        public BatchTemplateEventHandler() : base()
        {
            // Only item UIDs in this list trigger the form refresh in OnValidateAfter.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            int loadNumber;
            try
            {
                // While the Load counter is positive, each matrix load is cancelled and the
                // counter drops by one. For example, "2" cancels the next two loads, going 2→1→0.
                // A missing data source or non-numeric value is swallowed, and the load proceeds.
                loadNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if(loadNumber > 0)
                {
                    SetBubbleEvent(false);
                    SAPbouiCOM.UserDataSource l = form.DataSources.UserDataSources.Item("Load");
                    l.Value = (loadNumber - 1).ToString();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Only "Dst" (pane 1) and "Sup" (pane 2) change the pane; any other item UID is ignored,
        /// so callers may pass every pressed item.
        /// </summary>
        void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Sup")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while switching, and the finally block unfreezes it
                        // even when setting PaneLevel throws.
                        oForm.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst": oForm.PaneLevel = 1; break;
                            case "Sup": oForm.PaneLevel = 2; break;
                        }

                    }
                    finally { oForm.Freeze(false); }
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }
        void AppendString(SAPbouiCOM.Form frm, string word)
        {
            // Pane 1 edits U_Template; any other pane level edits U_SuppTemplate.
            int pane = frm.PaneLevel;
            SAPbouiCOM.DBDataSource doc = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
            // The current value is trimmed before appending, so "ABC " plus "%Date%" becomes
            // "ABC%Date%".
            var currentValue = doc.GetValue(pane == 1 ? "U_Template" : "U_SuppTemplate", 0).Trim();

            doc.SetValue(pane == 1 ? "U_Template" : "U_SuppTemplate", 0, currentValue + word);

            // Changing the data source directly does not change the mode, so OK mode is switched
            // to update mode to let the edit be saved.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" is checked only in add or update mode, before the press is processed, so
            // the save can still be cancelled.
            if (itemEvent.ItemUID == "1" && (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE
                    || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE))
            {
                // The classification prompt appears only when the configuration field
                // U_BatchCreate is "Y".
                if (CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate") == "Y")
                {
                    SAPbouiCOM.DataSource dataSources = itemEvent.CurrentForm.DataSources;
                    SAPbouiCOM.DBDataSources dbDataSources = dataSources.DBDataSources;
                    SAPbouiCOM.DBDataSource doc = dbDataSources.Item("@DORBEFEN_OBTM");

                    string template = doc.GetValue("U_Template", 0);
                    string suppTemplate = doc.GetValue("U_SuppTemplate", 0);

                    if (template.Contains("%Classification%") || suppTemplate.Contains("%Classification%"))
                    {
                        // Button 2 is "No"; choosing it cancels the press, so nothing is saved.
                        if (Core.Connection.ConnectionHolder.Application.MessageBox(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"), 1,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 2)
                            SetBubbleEvent(false);
                    }
                    // The COM wrappers are released only after both template values have been
                    // read.
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources, dbDataSources, doc);
                }
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs for every pressed item; SwitchPanel acts only on its two panel buttons.
            SwitchPanel(ref itemEvent);
            switch (itemEvent.ItemUID)
            {
                case "ValBtn":
                    var frm = itemEvent.CurrentForm;
                    // A fresh BatchTemplate document is filled from the form so the formulas are
                    // checked against the form's current values.
                    var template = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BatchTemplate) as API.Documents.BatchTemplate.BatchTemplate;
                    template.LoadFromForm(frm);
                    // Both formulas are checked, and the success message is shown only when both
                    // are valid.
                    bool mainValid = template.ValidateFormula();
                    if (template.ValidateSuppFormula() && mainValid)
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    break;
                case "MORBtn":
                    AppendString(itemEvent.CurrentForm,"%MORDN%");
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
                // After item "1" is processed, a form still in add mode gets the defaults
                // yyyy-MM-dd and counter 0.
                case "1":
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        SAPbouiCOM.DBDataSource doc = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                        doc.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                        doc.SetValue("U_Counter", 0, "0");
                    }
                    break;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The refresh runs only when the item's value changed and its UID is listed in
            // ItemsToValidate.
            if (itemEvent.ItemChanged)
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        var batch = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BatchTemplate) as API.Documents.BatchTemplate.BatchTemplate;
                        // Loading from the form and writing back to it refreshes the form's fields
                        // through the document object, with the form frozen to avoid redraws.
                        batch.LoadFromForm(frm);
                        batch.LoadToForm(frm);
                    }
                    catch(Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For menu UID 1282, the same date format and counter defaults are written as after an
            // add.
            if(menuEvent.MenuUID== "1282")
            {
                var form = menuEvent.CurrentForm;
                SAPbouiCOM.DBDataSource doc = form.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                doc.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                doc.SetValue("U_Counter", 0, "0");
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are handled only when the form type matches the one named in EnableEvent.
            return itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate";
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
