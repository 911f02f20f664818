/*
 * Handles item and menu events of the DORBEFEN_SerialTemplate form, which holds three templates:
 * U_DistTempl, U_LotTempl and U_MnfTempl. Each template has its own date format and counter in row
 * 0 of the @DORBEFEN_OSTM data source. Token buttons append placeholders to a template, validation
 * buttons check one template's formula through a serial-template UDO, and the Dst, Man and Lot
 * items switch between panes 1 to 3. New records get default date formats and zero counters. The
 * Load counter, set by the data handler after an update, lets OnMatrixLoadBefore block matrix
 * loads. A RectangleResizer built at form load resizes the form but skips the first resize after
 * loading.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using System;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using System.Collections.Generic;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.SerialTemplate;

    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Created in OnFormLoadAfter and used in OnFormResizeAfter, so it stays null until the
        /// form has loaded.
        /// </summary>
        RectangleResizer rectangleResizer;

        public SerialTemplateEventHandler()
        {
            // Starting with the flag true makes the first resize event skip resizing.
            // ItemsToValidate limits OnValidateAfter to CodeEdt.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { "CodeEdt" };
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // On menu 1282, defaults for a new record are written to row 0: each date format
            // becomes yyyy-MM-dd and each counter becomes 0.
            if (menuEvent.MenuUID == "1282")
            {
                var dbds = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");

                dbds.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dbds.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dbds.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dbds.SetValue("U_DistCntr", 0, "0");
                dbds.SetValue("U_LotCntr", 0, "0");
                dbds.SetValue("U_MnfCntr", 0, "0");
            }
        }
        /// <summary>
        /// Appends a placeholder token to a template field in row 0 after trimming the current
        /// value. For example, "LOT- " plus "%Counter%" gives "LOT-%Counter%". A form in OK mode is
        /// switched to update mode so the record shows as changed; other modes are left as they
        /// are.
        /// </summary>
        private void AppendString(Form frm, string fieldName, string word)
        {
            var dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            string tempVal = dbds.GetValue(fieldName, 0).Trim() + word;
            dbds.SetValue(fieldName, 0, tempVal);

            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "ValBtn":
                case "LotValBt":
                case "ManValBt":

                    Form frm = itemEvent.CurrentForm;
                    // A fresh UDO is filled from the current form, so the check runs on the values
                    // now on screen.
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl);
                    (udo as UIUDOBean).LoadFromForm(frm);

                    bool result = false;
                    switch (itemEvent.ItemUID)
                    {
                        case "ValBtn":
                            // The casts to the concrete SerialTemplate class give access to the
                            // formula checks. The result can stay false only if no inner case
                            // matches, but the outer cases admit just these three ids.
                            result = (udo as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                            break;
                        case "LotValBt":
                            result = (udo as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                            break;
                        case "ManValBt":
                            result = (udo as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                            break;
                    }
                    // The outcome is shown only as a short translated status bar message. The
                    // event is not cancelled in either case.
                    if (result)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }

                    break;
                // Each token button appends one placeholder, and the button id's prefix picks the
                // field: no prefix writes to U_DistTempl, Lot to U_LotTempl and Man to U_MnfTempl.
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
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // A missing Load source or a non-numeric value throws and is ignored, so the load goes
            // on.
            try
            {
                // Load is the counter that the data handler sets to 1 after an update. While it is
                // above 0, each matrix load is cancelled and the counter is lowered by one; for
                // example, 1 blocks one load and leaves 0.
                int paused = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (paused > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (paused - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Pane switching runs for every pressed item, and SwitchPanel ignores any item other
            // than Dst, Man and Lot.
            SwitchPanel(ref itemEvent);
            // When item 1 succeeds while the form is still in add mode, the same defaults as for
            // menu 1282 are written again, so the next new record starts with them.
            if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                var dbds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                dbds.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dbds.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dbds.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dbds.SetValue("U_DistCntr", 0, "0");
                dbds.SetValue("U_LotCntr", 0, "0");
                dbds.SetValue("U_MnfCntr", 0, "0");
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items listed in ItemsToValidate, here CodeEdt, trigger a round trip
            // through the UDO: the form is read, then written back. Errors go to the status bar
            // instead of cancelling the event.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form tmpForm = itemEvent.CurrentForm;
                try
                {
                    tmpForm.Freeze(true);

                    ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl) as ISerialTemplate;

                    (udo as UIUDOBean).LoadFromForm(tmpForm);
                    (udo as UIUDOBean).LoadToForm(tmpForm);
                }
                catch (Exception exception)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exception.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size comes from the form's XML file under the current directory. A
                // zero height or width, or any exception while reading, falls back to 330 by 520.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);

                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Marks the next resize as the initialization resize, so OnFormResizeAfter skips it.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only after the action and only when the flag is not set, and the flag is
            // cleared on every call. For example, load sets the flag to true, the first resize is
            // skipped, and later resizes go through the resizer.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form tmpForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(tmpForm);
            }

            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
                {
                    var frm = itemEvent.CurrentForm;
                    frm.Items.Item("TmpNamEdt").Click();

                    try
                    {
                        frm.Freeze(true);
                        // The pane level, with the form frozen meanwhile, decides which set of
                        // items shows: Dst selects 1, Man 2 and Lot 3.
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                frm.PaneLevel = 1;
                                break;
                            case "Man":
                                frm.PaneLevel = 2;
                                break;
                            case "Lot":
                                frm.PaneLevel = 3;
                                break;
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while switching panes is shown on the status bar as a long message
                // rather than thrown.
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";
        }
    }
}
