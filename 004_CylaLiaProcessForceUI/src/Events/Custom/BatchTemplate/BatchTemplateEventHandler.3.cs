/*
 * Drives a custom batch template form: it switches its panes, builds the two template strings from
 * placeholder buttons, and checks or refreshes them through the BatchTemplate document object.
 * Pressing a button first runs SwitchPanel, then the button's own action. Appended placeholders go
 * to whichever template belongs to the visible pane. Defaults for date format and counter are set
 * in two places: after item 1 is pressed in add mode, and on menu event 1282. A numeric counter in
 * the "Load" user data source lets a set number of matrix loads be cancelled.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using BatchTemplateDocument = CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateEventHandler : ApplicationItemEvent
    {
        public BatchTemplateEventHandler()
        {
            // Starts empty here; OnValidateAfter only reloads the form for item UIDs found in this
            // list.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown: with value 2, the first two matrix
        /// loads set the bubble flag to false and store 1, then 0, and the third load goes through.
        /// A value that fails to parse is swallowed by the inner catch, and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {

                int loadTimes = 0;
                try
                {
                    loadTimes = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadTimes > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadTimes - 1).ToString();
                    }
                }
                catch
                {}
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Called for every pressed item, so it ignores everything except Dst (pane 1) and Sup
        /// (pane 2). The form is frozen while the pane changes, and the finally block unfreezes it
        /// even if the change throws. Errors go to the status bar instead of propagating.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID =="Sup")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                form.PaneLevel = 1;
                                break;
                            case "Sup":
                                form.PaneLevel = 2;
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (System.Exception e)
            {
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long,BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Pane level 1 edits U_Template; any other pane edits U_SuppTemplate, always on row 0 of
        /// the header data source. The stored value is trimmed before the placeholder is appended.
        /// For example, "LOT-  " plus "%Date%" becomes "LOT-%Date%".
        /// </summary>
        private void AppendString(Form frm ,string word)
        {
            bool isDistRuleValue = frm.PaneLevel == 1;
            DBDataSource dbDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
            string templateValue = dbDataSource.GetValue(isDistRuleValue ? "U_Template": "U_SuppTemplate", 0).Trim()  +  word;

            dbDataSource.SetValue(isDistRuleValue ? "U_Template" : "U_SuppTemplate", 0 ,templateValue);

            // Moving the form from OK mode to update mode marks it as changed, since writing to
            // the data source alone does not change the mode here.
            if (frm.Mode == BoFormMode.fm_OK_MODE)
            {
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

        }

        /// <summary>
        /// Only acts on item 1 in add or update mode, and only when U_BatchCreate in the config
        /// table reads "Y". If either template contains %Classification%, the user is asked to
        /// confirm.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    if(itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG" ,"U_BatchCreate") == "Y")
                        {
                            DataSources dss = itemEvent.CurrentForm.DataSources;
                            DBDataSources dbDataSources = dss.DBDataSources;
                            DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OBTM");
                            string template = dbDataSource.GetValue("U_Template", 0);
                            string suppTemplate = dbDataSource.GetValue("U_SuppTemplate", 0);


                            if (template.Contains("%Classification%") || suppTemplate.Contains("%Classification%"))
                            {
                                // The message box returns the 1-based index of the pressed button,
                                // so 2 is the "No" answer, which stops the press from bubbling.
                                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"),1 ,Translation.GetTranslatedMessage("Yes"),Translation.GetTranslatedMessage("No")) == 2)
                                {
                                    base.SetBubbleEvent(false);
                                }
                            }
                            // Releases the COM wrappers taken for this check; the other paths
                            // never acquire them.
                            Memory.ReleaseComObject(dss ,dbDataSources, dbDataSource);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs before the switch so the pane buttons work no matter which case matches
                // below.
                SwitchPanel(ref itemEvent);
                switch (itemEvent.ItemUID)
                {
                    case "ValBtn":
                        Form frm = itemEvent.CurrentForm;
                        // The document is filled from the current form. The return value of
                        // ValidateFormula is not checked, so only ValidateSuppFormula decides
                        // whether the success message appears.
                        IBatchTemplate batchTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate);
                        (batchTemplate as UIUDOBean).LoadFromForm(frm);
                        (batchTemplate as BatchTemplateDocument).ValidateFormula();
                         
                        if ((batchTemplate as BatchTemplateDocument).ValidateSuppFormula())
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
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
                    // If the form is still in add mode after item 1 is pressed, the date format
                    // and counter are reset for the next new record. These are the same values
                    // OnFormStatusChanged sets.
                    case "1":
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            DBDataSource dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                            dbDataSource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                            dbDataSource.SetValue("U_Counter", 0, "0");
                        }
                        break;

                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reacts only to changed items listed in ItemsToValidate. It reads the form into a
        /// BatchTemplate document and writes it straight back, so the form shows the document's
        /// view of the data. Errors are shown on the status bar, and the freeze is always lifted.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as BatchTemplateDocument;
                        document.LoadFromForm(frm);
                        document.LoadToForm(frm);
                    }
                    catch (System.Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// For menu UID 1282 it seeds the same defaults as the add-mode branch of
        /// OnItemPressedAfter, "yyyy-MM-dd" and counter "0". Keep the two in step when changing
        /// either.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                    dbDataSource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                    dbDataSource.SetValue("U_Counter", 0, "0");
                }
            }
            catch(System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits the handler to forms whose FormTypeEx matches the same name passed to the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Intentionally takes no action for any event.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
