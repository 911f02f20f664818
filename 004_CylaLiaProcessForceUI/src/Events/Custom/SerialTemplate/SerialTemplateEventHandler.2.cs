/*
 * Drives the serial, batch and manufacturer number template form in the SAP Business One UI.
 * Defaults for date formats and counters go into row 0 of the @DORBEFEN_OSTM data source, both on
 * menu 1282 and after a successful add. Token buttons append placeholders to one of three template
 * fields through AppendString; MORBtn and PICBtn rely on the pane level that SwitchPanel sets.
 * Validation buttons and edits of CodeEdt build a serial template document from the form contents.
 * The isFormResizedForInitialization flag, set in the constructor and in OnFormLoadAfter and
 * cleared by OnFormResizeAfter, makes the first resize after each load skip the RectangleResizer.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Messages;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    /// <summary>
    /// Handles the serial, batch and manufacturer number template form; HandleEvent limits it to
    /// forms whose FormTypeEx is DORBEFEN_SerialTemplate.
    /// </summary>
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateEventHandler : ApplicationItemEvent
    {
        public SerialTemplateEventHandler()
        {
            // Starts as true so the first resize event this handler sees does not rescale the
            // form.
            isFormResizedForInitialization = true;
            // OnValidateAfter reloads the document only for items in this list, so only CodeEdt
            // triggers the form round trip.
            ItemsToValidate = new List<string>() { "CodeEdt" };
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // All six fields are written to row 0 of the header data source. The three date
                // formats become the text yyyy-MM-dd and the three counters the text 0.
                if (menuEvent.MenuUID == "1282")
                {
                    var doctemplNo = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    doctemplNo.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_DistCntr", 0, "0");
                    doctemplNo.SetValue("U_LotCntr", 0, "0");
                    doctemplNo.SetValue("U_MnfCntr", 0, "0");
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// Reads row 0 of the named field, trims it, appends the token and writes it back. An empty
        /// field name is resolved from the pane currently shown.
        /// </summary>
        void AppendString(SAPbouiCOM.Form frm, string fieldName, string word)
        {
            SAPbouiCOM.DBDataSource dbSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            // Pane 1 is the distribution template, pane 2 the manufacturer template and pane 3 the
            // lot template. With any other pane the field name stays empty.
            if (string.IsNullOrEmpty(fieldName))
                switch (frm.PaneLevel)
                {
                    case 1: fieldName = "U_DistTempl"; break;
                    case 2: fieldName = "U_MnfTempl"; break;
                    case 3: fieldName = "U_LotTempl"; break;
                }
            // Trim drops surrounding whitespace, so a stored " A-" followed by "%Counter%" becomes
            // "A-%Counter%".
            var oldValue = dbSource.GetValue(fieldName, 0).Trim();

            var value = oldValue + word;
            dbSource.SetValue(fieldName, 0, value);
            // Only OK mode is switched to update mode so the appended text can be saved; add mode
            // is left as it is.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }
        /// <summary>
        /// The three switches are independent, but each ItemUID appears in at most one of them, so
        /// one press does at most one thing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //Validate
                #region Validate
                switch (itemEvent.ItemUID)
                {
                    case "ValBtn":
                    case "LotValBt":
                    case "ManValBt":
                        var frm = itemEvent.CurrentForm;
                        // The document is created with an empty key and filled from the current
                        // form contents, so unsaved edits are validated too.
                        ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udo_SerialTemplate);
                        var udoBean = serialTemplate as API.Core.UIUDOBean;
                        udoBean.LoadFromForm(frm);
                        bool result = false;
                        (serialTemplate as API.Documents.SerialTemplate.SerialTemplate).ValidateCustomProcedure();
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                result = (serialTemplate as API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                result = (serialTemplate as API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                result = (serialTemplate as API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                                break;
                        }
                        // Only the result of the formula check picked by the pressed button
                        // decides between the success and error messages.
                        if (result) ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        else ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        break;
                }
                #endregion
                #region Distribution Control Center
                switch (itemEvent.ItemUID)
                {
                    // Distribution buttons always target U_DistTempl, whatever pane is shown.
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
                }
                #endregion
                #region Lot Control Center
                switch (itemEvent.ItemUID)
                {
                    // Lot buttons always write to U_LotTempl, independent of the pane level.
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
                }
                #endregion
                #region Manufacture Control Center
                switch (itemEvent.ItemUID)
                {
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
                    // MORBtn and PICBtn pass an empty field name, so AppendString picks the
                    // template of the current pane. For example, on pane 3 "%MORDN%" goes into
                    // U_LotTempl.
                    case "MORBtn":
                        AppendString(itemEvent.CurrentForm, "", "%MORDN%");
                        break;
                    case "PICBtn":
                        AppendString(itemEvent.CurrentForm, "", "%PORDN%");
                        break;
                }
                #endregion
            }
            catch { throw; }
        }
        /// <summary>
        /// Counts down the "Load" user data source on the active form. While it is positive, each
        /// matrix load is cancelled and the count drops by one. For example, "2" suppresses two
        /// loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    Int32 load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }
            catch { throw; }

        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs on every item press; SwitchPanel itself ignores items other than Dst, Man
                // and Lot.
                SwitchPanel(ref itemEvent);
                // After a successful add with item 1, the defaults are written again so the next new
                // record starts from the same formats and zero counters as the add-mode menu sets.
                if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    var doctemplNo = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    doctemplNo.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    doctemplNo.SetValue("U_DistCntr", 0, "0");
                    doctemplNo.SetValue("U_LotCntr", 0, "0");
                    doctemplNo.SetValue("U_MnfCntr", 0, "0");
                }
            }
            catch { throw; }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value actually changed and the item is in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oForm = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen for the load-and-reload round trip, and the finally
                        // block unfreezes it even if that fails.
                        oForm.Freeze(true);

                        var frm = oForm;
                        var serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udo_SerialTemplate) as ISerialTemplate;
                        var udoBean = serialTemplate as API.Core.UIUDOBean;
                        // Loading from the form and then back into it rewrites the form with
                        // whatever the document produced from its own contents.
                        udoBean.LoadFromForm(frm);
                        udoBean.LoadToForm(frm);
                    }
                    catch (Exception e)
                    {
                        // Errors here are shown on the status bar instead of being rethrown, so
                        // the validate event still completes.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch { throw; }
        }
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions are read for this FormUID from the form XML under the
                    // current working directory.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    // A zero height or width, or any exception while reading, falls back to a
                    // height of 330 and a width of 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (System.Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again here so the resize that follows loading the form is skipped once.
                isFormResizedForInitialization = true;
            }
            catch { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only after the action and only when the flag is false. Because the flag
                // is cleared on every call, exactly one resize is skipped after each load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var frm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(frm);
                }
                isFormResizedForInitialization = false;
            }
            catch { throw; }
        }
        /// <summary>
        /// Maps the Dst, Man and Lot buttons to pane levels 1, 2 and 3, which also decide where
        /// AppendString writes when it gets no field name.
        /// </summary>
        void SwitchPanel(ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
            {
                try
                {
                    var oForm = itemEvent.CurrentForm;
                    // Moves focus to TmpNamEdt before the pane changes. If that item is missing,
                    // the exception goes to the status bar and the pane is not changed.
                    oForm.Items.Item("TmpNamEdt").Click();
                    try
                    {
                        oForm.Freeze(true);
                        // Dst shows pane 1, Man pane 2 and Lot pane 3. AppendString maps pane 2 to
                        // the manufacturer template and pane 3 to the lot template.
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                oForm.PaneLevel = 1;
                                break;
                            case "Man":
                                oForm.PaneLevel = 2;
                                break;
                            case "Lot":
                                oForm.PaneLevel = 3;
                                break;
                        }
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen if setting
                        // PaneLevel throws.
                        oForm.Freeze(false);
                    }
                }
                catch (System.Exception e)
                {
                    // Failures are reported with the long message time and not rethrown, so
                    // OnItemPressedAfter still writes the add-mode defaults.
                    application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx matches exactly are handled; all other forms are passed
            // over by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";

        }
    }
}
