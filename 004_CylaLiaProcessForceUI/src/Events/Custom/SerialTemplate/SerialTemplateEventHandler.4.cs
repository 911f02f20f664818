/*
 * Handles the UI events of the serial template form. Its three panes hold the distribution,
 * manufacturing and lot number templates, stored in the @DORBEFEN_OSTM data source. Buttons either
 * append a placeholder token to a template or validate one through a serial template document
 * filled from the form. The Dst, Man and Lot items set the pane level, which AppendString also
 * reads. Menu 1282 and a successful add both reset the date formats to yyyy-MM-dd and the counters
 * to 0. The isFormResizedForInitialization flag makes OnFormResizeAfter skip the first resize
 * after construction or load and rescale the form on later ones.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using SerialTemplateDocument = CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    /// <summary>
    /// Serves only forms whose FormTypeEx passes HandleEvent. Item, menu, validate, matrix and
    /// resize events are routed to the overrides below.
    /// </summary>
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal class SerialTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting with the flag true means the first after-action resize is not passed to the
        /// resizer. ItemsToValidate limits OnValidateAfter's reload to changes in CodeEdt.
        /// </summary>
        public SerialTemplateEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate =new List<string>() {"CodeEdt"};
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    SAPbouiCOM.DBDataSource cbDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    // Writes row 0 of the header data source, so the new record shows three date
                    // formats of yyyy-MM-dd and three counters starting at 0.
                    cbDS.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_DistCntr", 0, "0");
                    cbDS.SetValue("U_LotCntr", 0, "0");
                    cbDS.SetValue("U_MnfCntr", 0, "0");
                }
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void AppendString(Form frm, string fieldName, string word)
        {
            SAPbouiCOM.DBDataSource cbDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            if (string.IsNullOrEmpty(fieldName))
            {
                // An empty field name picks the template from the visible pane: 1 gives
                // U_DistTempl, 2 gives U_MnfTempl, 3 gives U_LotTempl. Any other pane level leaves
                // the field name empty.
                switch (frm.PaneLevel)
                {
                    case 1:
                        fieldName = "U_DistTempl";
                        break;
                    case 2:
                        fieldName = "U_MnfTempl";
                        break;
                    case 3:
                        fieldName = "U_LotTempl";
                        break;
                }

            }
            // Trailing and leading blanks are trimmed before the append. For example, "ABC- " with
            // "%Counter%" becomes "ABC-%Counter%".
            string templateValue = cbDS.GetValue(fieldName, 0).Trim();
            templateValue = templateValue + word;
            cbDS.SetValue(fieldName, 0, templateValue);

            // Editing a data source does not by itself switch a loaded record to update mode.
            // Without this step, a form in OK mode would offer no save for the appended token.
            if (frm.Mode == BoFormMode.fm_OK_MODE)

            {
                frm.Mode = BoFormMode.fm_UPDATE_MODE;

            }

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ItemID = itemEvent.ItemUID;

                switch (ItemID)
                {
                    case "ValBtn":
                    case "LotValBt":
                    case "ManValBt":
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        // Creates an empty serial template document and fills it from the form's
                        // current values. The check therefore uses unsaved edits too.
                        ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udocSerialTemplates);
                        (serialTemplate as UIUDOBean).LoadFromForm(frm);

                        // checkResult stays false if no case matches, but each outer case has a
                        // matching inner case.
                        bool checkResult = false;

                        (serialTemplate as SerialTemplateDocument).ValidateCustomProcedure();
                        // ValidateCustomProcedure runs first for all three buttons and its result
                        // is ignored. Any exception it throws goes out of the handler and skips
                        // the status message. Each button then validates only its own template.
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                checkResult = (serialTemplate as SerialTemplateDocument).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                checkResult = (serialTemplate as SerialTemplateDocument).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                checkResult = (serialTemplate as SerialTemplateDocument).ValidateMnfFormula();
                                break;
                        }

                        // Success or error is shown only as a short status bar message. The press
                        // itself is not cancelled.
                        if (checkResult)
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        break;

                    //distribute---------------------------------------
                    case "ClassBtn":
                        AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Classification%");
                        break;

                    case "CountBtn":
                        AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Counter%");
                        break;

                    case "ItmBtn":
                        AppendString(itemEvent.CurrentForm, "U_DistTempl", "%ItemCode%");
                        break;

                    case "DateBtn":
                        AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Date%");
                        break;

                    //lot-------
                    case "LotClassBt":
                        AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Classification%");
                        break;

                    case "LotCntBt":
                        AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Counter%");
                        break;

                    case "LotItmBt":
                        AppendString(itemEvent.CurrentForm, "U_LotTempl", "%ItemCode%");
                        break;

                    case "LotDateBt":
                        AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Date%");
                        break;

                    //manufacture--------
                    case "ManClassBt":
                        AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Classification%");
                        break;

                    case "ManCntBt":
                        AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Counter%");
                        break;

                    case "ManItmBt":
                        AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%ItemCode%");
                        break;

                    case "ManDateBt":
                        AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Date%");
                        break;
                    case "MORBtn":
                        // MORBtn and PICBtn pass an empty field name, so the token goes into
                        // whichever template's pane is showing. For example, pane 2 sends %MORDN%
                        // to U_MnfTempl.
                        AppendString(itemEvent.CurrentForm, "", "%MORDN%");
                        break;
                    case "PICBtn":
                        AppendString(itemEvent.CurrentForm, "", "%PORDN%");
                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the application's active form rather than itemEvent.CurrentForm.
                SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Load is a countdown of matrix loads to block. For example, "2" blocks the
                    // next two loads, leaving "1" and then "0", and the third passes. A missing
                    // data source or a non-numeric value throws, and the empty catch ignores it,
                    // so the load goes on.
                    int i = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }

                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs for every pressed item. SwitchPanel itself ignores all but Dst, Man and
                // Lot.
                this.SwitchPanel(ref itemEvent);

                // After a successful add with item "1", the same defaults are written again, so the
                // next record starts from them; a found record keeps its own.
                if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    SAPbouiCOM.DBDataSource cbDS = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    cbDS.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    cbDS.SetValue("U_DistCntr", 0, "0");
                    cbDS.SetValue("U_LotCntr", 0, "0");
                    cbDS.SetValue("U_MnfCntr", 0, "0");
                }
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only when the value really changed. Validate events from items other than
                // CodeEdt are ignored.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen while a fresh document is loaded from the form and
                        // written back, so the controls repaint once. Any error is shown in the
                        // status bar instead of being thrown.
                        form.Freeze(true);
                        ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udocSerialTemplates) as ISerialTemplate;
                        (serialTemplate as UIUDOBean).LoadFromForm(form);
                        (serialTemplate as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);

                    }
                }
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default size is read from the form's XML definition under the working
                    // directory. A zero height or width, or any exception while reading, falls
                    // back to 330 by 520. The arguments are passed as height, then width.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Set again after load, so the resize event that follows opening the form is
                // skipped rather than scaled.
                isFormResizedForInitialization = true;


                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes that are not the first one are scaled. The flag is
                // cleared on every call, before-action ones included, so the skip applies to a
                // single event.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form);
                }
                isFormResizedForInitialization = false;

                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                // Pane levels 1, 2 and 3 match AppendString's mapping of distribution,
                // manufacturing and lot templates.
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    // Clicks TmpNamEdt before changing the pane. An error there is caught below
                    // without switching.
                    frm.Items.Item("TmpNamEdt").Click(BoCellClickType.ct_Regular);

                    try
                    {
                        frm.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case ("Dst"):
                                {
                                    frm.PaneLevel = 1;

                                    break;
                                }
                            case ("Man"):
                                {
                                    frm.PaneLevel = 2;
                                    break;
                                }
                            case ("Lot"):
                                {
                                    frm.PaneLevel = 3;
                                    break;
                                }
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
                // Errors here are shown as a long status bar message and not rethrown, so
                // OnItemPressedAfter still continues to its add-mode defaults.
                base.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_SerialTemplate reach this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
