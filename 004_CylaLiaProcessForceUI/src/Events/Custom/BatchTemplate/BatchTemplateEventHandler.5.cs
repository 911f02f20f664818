/*
 * Handles SAP Business One UI events for the DORBEFEN_BatchTemplate form, where the user edits two
 * template formulas stored in U_Template and U_SuppTemplate on row 0 of the @DORBEFEN_OBTM data
 * source. The Dst and Sup buttons set the pane level, and the token buttons later read it to
 * decide which formula gets the appended placeholder. Before item 1 is processed in add or update
 * mode, a configuration flag can trigger a confirmation prompt when either formula uses
 * %Classification%. Other handlers validate the formulas through a BatchTemplate document, refresh
 * the form from one, and seed the date format and counter defaults for new records.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    /// <summary>
    /// HandleEvent below checks the same form type string against each item event.
    /// </summary>
    [EnableEvent("DORBEFEN_BatchTemplate")]
    class BatchTemplateEventHandler : ApplicationItemEvent
    {
        public BatchTemplateEventHandler() : base()
        {
            // The list starts empty here, and OnValidateAfter acts only on item IDs that have been
            // added to it.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// The user data source "Load" works as a countdown. While it is positive, each matrix load
        /// is cancelled and the value drops by one, so "2" suppresses the next two loads and "0"
        /// lets them through. A missing source or a non-numeric value throws, and the empty catch
        /// lets the load go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var frm = itemEvent.CurrentForm;
                try
                {
                    int load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }

            finally
            {
            }  // try

       }  // OnMatrixLoadBefore()


        /// <summary>
        /// This runs for every pressed item, but only Dst (pane 1) and Sup (pane 2) change
        /// anything. Freezing during the change is undone in finally even if setting the pane
        /// throws, and errors are shown on the status bar.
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

                }   // if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Sup")
                                               
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }  // try

        } // SwitchPanel()


        private void AppendString(SAPbouiCOM.Form frm, string word)
        {
            // Only pane 1 targets the main formula, so any other pane level, including 2 set by
            // Sup, writes to U_SuppTemplate.
            bool IsMaintemplate = (frm.PaneLevel == 1);

            var dbdatasource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");

            // Trim removes padding before the token is appended, so "AB " plus "%Date%" is stored
            // as "AB%Date%".
            string currentformula = dbdatasource
                    .GetValue(IsMaintemplate ? "U_Template" : "U_SuppTemplate", 0)
                    .Trim();

            string newformula = currentformula + word;
            dbdatasource.SetValue(IsMaintemplate ? "U_Template" : "U_SuppTemplate", 0, newformula);

            // A record in OK mode is switched to update mode so the appended text is treated as an
            // edit. Add and update modes are left as they are.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }   // AppendString()


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE ||
                        itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        // Reads U_BatchCreate from the configuration table, and only the exact
                        // value "Y" turns on the classification check.
                        string function = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate");
                        if (function == "Y")
                        {
                            var frmDataSources = itemEvent.CurrentForm.DataSources;
                            var frmdbDataSources = frmDataSources.DBDataSources;
                            var dbDatasource = frmdbDataSources.Item("@DORBEFEN_OBTM");

                            string dstformula = dbDatasource.GetValue("U_Template", 0);
                            string suppformula = dbDatasource.GetValue("U_SuppTemplate", 0);

                            // A %Classification% token in either formula brings up a Yes/No box.
                            // Answer 2 (No) cancels the press through SetBubbleEvent(false), while
                            // Yes lets it continue.
                            if (dstformula.Contains("%Classification%") || suppformula.Contains("%Classification%"))
                            {
                                if (ConnectionHolder.Application.MessageBox(
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"),
                                    1,
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"),
                                    "") == 2)
                                {
                                    SetBubbleEvent(false);
                                }
                            }

                            // Releases the COM wrappers taken in this branch. This happens only
                            // when the flag is "Y", and it is reached whichever answer the user
                            // gives.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { frmDataSources, frmdbDataSources, dbDatasource });

                        }   // if (function == "Y")

                    }  // itemEvent.CurrentForm.Mode == fm_ADD_MODE or fm_UPDATE_MODE

                }  // if (itemEvent.ItemUID == "1")

            }
            finally
            {
            }

        }   // OnItemPressedBefore()



        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pane switching is tried before the switch, so Dst and Sup need no case of their
                // own.
                SwitchPanel(ref itemEvent);

                switch (itemEvent.ItemUID)
                {
                    case "ValBtn":
                        var frm = itemEvent.CurrentForm;

                        // ValBtn builds a BatchTemplate document from the current form content
                        // before running both formula checks.
                        IBatchTemplate btemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfBatchTemplate);
                        (btemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);

                        (btemplate as CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate).ValidateFormula();
                        // Only the supplementary formula's result decides whether the success
                        // message appears.
                        if ((btemplate as CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate).ValidateSuppFormula())
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

                        }
                        return;
                    // Each token button appends one fixed placeholder to the formula of the pane
                    // that is currently shown.
                    case "MORBtn":
                        AppendString(itemEvent.CurrentForm, "%MORDN%");
                        return;
                    case "PICBtn":
                        AppendString(itemEvent.CurrentForm, "%PORDN%");
                        return;
                    case "ClassBtn":
                        AppendString(itemEvent.CurrentForm, "%Classification%");
                        return;
                    case "CountBtn":
                        AppendString(itemEvent.CurrentForm, "%Counter%");
                        return;
                    case "DateBtn":
                        AppendString(itemEvent.CurrentForm, "%Date%");
                        return;
                    case "ItmBtn":
                        AppendString(itemEvent.CurrentForm, "%ItemCode%");
                        return;
                    case "1":
                        // After item 1 is pressed while the form is still in add mode, the
                        // defaults yyyy-MM-dd and counter 0 are written into row 0 of the data
                        // source.
                        if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            var dbsource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                            dbsource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                            dbsource.SetValue("U_Counter", 0, "0");
                        }
                        return;
                    default:
                        break;
                }
            }
            finally
            {   
            }  // try finally

        }   // OnItemPressedAfter()


        /// <summary>
        /// An edited item on the list triggers a round trip: the document loads from the form and
        /// writes back into it, under freeze. Errors go to the status bar, and the form is unfrozen
        /// in finally.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate bt = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfBatchTemplate) as CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;
                        bt.LoadFromForm(frm);
                        bt.LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }   // if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))

            }
            finally
            {
            }  // try finally

        }   // OnValidateAfter()


        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Menu 1282 writes the same two defaults as the add-mode path in
                // OnItemPressedAfter, so both routes leave a record with date format yyyy-MM-dd
                // and counter 0.
                if (menuEvent.MenuUID == "1282")
                {
                    var dbsource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                    dbsource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                    dbsource.SetValue("U_Counter", 0, "0");
                }

            }
            finally
            {
            }  // try finally

        }   // OnFormStatusChanged()


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_BatchTemplate reach this handler.
            return (itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate");
        }   // HandleEvent()

        /// <summary>
        /// No work is done here for any event.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            finally
            {
            }   // try finally

        }   // OnEveryEvent()


    }   // BatchTemplateEventHandler
}
