/*
 * Handles SAP Business One UI events for the "DORBEFEN_SerialTemplate" form, whose header values
 * live on row 0 of the "@DORBEFEN_OSTM" DB data source. Token buttons append placeholders such as
 * %Counter% to one of three template fields (distribution, manufacturer, lot). Validation buttons
 * load a SerialTemplate document from the form and check the matching formula. The Dst, Man and
 * Lot items switch pane levels 1 to 3, and the pane level also decides which template field the
 * MORBtn and PICBtn tokens go to. On form load a resizer is built from the form XML's default
 * size, and the isFormResizedForInitialization flag makes the first resize event after
 * construction or load do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using SerialTemplateDocument = CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    [LogException]
    class SerialTemplateEventHandler : ApplicationItemEvent
    {
        public SerialTemplateEventHandler()
        {
            // Starting with the flag set makes OnFormResizeAfter skip the first resize event.
            // ItemsToValidate holds only "CodeEdt", so OnValidateAfter reacts to that item alone.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>(new string[] { "CodeEdt" });
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Only menu "1282" is acted on. The three date-format fields get "yyyy-MM-dd" and
                // the three counters get "0", the same defaults OnItemPressedAfter writes after a
                // successful add.
                if (menuEvent.MenuUID == "1282")
                {
                    var oForm = menuEvent.CurrentForm;
                    var ds = oForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    ds.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    ds.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    ds.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    ds.SetValue("U_DistCntr", 0, "0");
                    ds.SetValue("U_LotCntr", 0, "0");
                    ds.SetValue("U_MnfCntr", 0, "0");
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace; this catch
                // does nothing else.
                throw;
            }
        }

        /// <summary>
        /// Reads row 0 of the target field, trims it, appends the token and writes the result back.
        /// For example, "LOT- " plus "%Counter%" becomes "LOT-%Counter%", because Trim drops the
        /// trailing space. A null or empty fieldName is taken from the pane level: 1 is
        /// U_DistTempl, 2 is U_MnfTempl and 3 is U_LotTempl.
        /// </summary>
        private void AppendString(Form frm, string fieldName, string word)
        {
            var ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            if (string.IsNullOrEmpty(fieldName))
            {
                switch (frm.PaneLevel)
                {
                    case 1: fieldName = "U_DistTempl"; break;
                    case 2: fieldName = "U_MnfTempl"; break;
                    case 3: fieldName = "U_LotTempl"; break;
                }
            }
            var v = (ds.GetValue(fieldName, 0).Trim()) + word;
            ds.SetValue(fieldName, 0, v);
            // The value is written straight to the data source, so a form in OK mode is moved to
            // update mode here. Forms already in add or update mode keep their mode.
            if (frm.Mode == BoFormMode.fm_OK_MODE) frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    // The three validation buttons share one path. They create an empty
                    // SerialTemplate document, fill it from the form and call
                    // ValidateCustomProcedure, whose return value is not used. Then the validator
                    // chosen by the pressed button decides the result.
                    case "ValBtn":
                    case "LotValBt":
                    case "ManValBt":
                        {
                            var oForm = itemEvent.CurrentForm;
                            ISerialTemplate t = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate);
                            (t as UIUDOBean).LoadFromForm(oForm);
                            bool result = false;
                            (t as SerialTemplateDocument).ValidateCustomProcedure();
                            switch (itemEvent.ItemUID)
                            {
                                case "ValBtn":
                                    result = (t as SerialTemplateDocument).ValidateDistFormula();
                                    break;
                                case "LotValBt":
                                    result = (t as SerialTemplateDocument).ValidateLotFormula();
                                    break;
                                case "ManValBt":
                                    result = (t as SerialTemplateDocument).ValidateMnfFormula();
                                    break;
                            }
                            // The translated success or error text is shown briefly on the status
                            // bar. The press itself is not cancelled either way.
                            if (result)
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                            }
                            else
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                            break;
                        }
                    // Each token button below writes to a fixed template field no matter which
                    // pane is showing: Dist buttons to U_DistTempl, Lot buttons to U_LotTempl, Man
                    // buttons to U_MnfTempl.
                    case "ClassBtn":
                        {
                            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Classification%");
                            break;
                        }
                    case "CountBtn":
                        {
                            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Counter%");
                            break;
                        }
                    case "ItmBtn":
                        {
                            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%ItemCode%");
                            break;
                        }
                    case "DateBtn":
                        {
                            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Date%");
                            break;
                        }
                    case "LotClassBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Classification%");
                            break;
                        }
                    case "LotCntBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Counter%");
                            break;
                        }
                    case "LotItmBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%ItemCode%");
                            break;
                        }
                    case "LotDateBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Date%");
                            break;
                        }
                    case "ManClassBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Classification%");
                            break;
                        }
                    case "ManCntBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Counter%");
                            break;
                        }
                    case "ManItmBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%ItemCode%");
                            break;
                        }
                    case "ManDateBt":
                        {
                            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Date%");
                            break;
                        }
                    case "MORBtn":
                        {
                            // MORBtn and PICBtn pass null, so their token goes to the field of the
                            // current pane, as AppendString maps it.
                            AppendString(itemEvent.CurrentForm, null, "%MORDN%");
                            break;
                        }
                    case "PICBtn":
                        {
                            AppendString(itemEvent.CurrentForm, null, "%PORDN%");
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source serves as a countdown of matrix loads to suppress. With a
        /// value of 2, the next two loads are not bubbled, and the counter drops to 1 and then 0.
        /// After that, loads run normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form is taken from the application's active form rather than from the event.
                var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    int loadCounter = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0) //skip refreshing matrix because the document is opening and Matrix is not yet loaded.
                    {
                        // The existing comment explains why the bubble is stopped. The decrement
                        // that follows means only as many loads are blocked as the counter holds.
                        base.SetBubbleEvent(false); // if this action is bubbled (normal sys function) - > 
                                                    //additional matrix load is done and its causing an exception. 
                        oForm.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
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
                // SwitchPanel runs on every item press but only acts on Dst, Man and Lot. It
                // catches its own errors, so the add-mode reset below still runs after it.
                SwitchPanel(ref itemEvent);
                // Item "1" is the form's main button. After a successful add in add mode, the date
                // formats and counters are put back to their defaults, so a new template does not
                // inherit values shown in another mode.
                if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE) //add mode -set default values before saving - it will fail if there's values from other mode
                {
                    var oForm = itemEvent.CurrentForm;
                    var ds = oForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    ds.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    ds.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    ds.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    ds.SetValue("U_DistCntr", 0, "0");
                    ds.SetValue("U_LotCntr", 0, "0");
                    ds.SetValue("U_MnfCntr", 0, "0");
                }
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
                // Only a changed value in an item listed in ItemsToValidate triggers the reload.
                // With the current list, that is the "CodeEdt" field.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        // The form is read into a fresh SerialTemplate document and immediately
                        // written back. The freeze lets the form redraw once at the end instead of
                        // once per field.
                        ISerialTemplate t = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                        (t as UIUDOBean).LoadFromForm(oForm);
                        (t as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the load are shown on the status bar and not rethrown. The
                        // finally block below still unfreezes the form.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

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
                int defaultHeight;
                int defaultWidth;
                try
                {
                    // Both dimensions are read from the form XML below the process's current
                    // directory. If either comes back as 0, or the read throws, the fallback size
                    // is 330 by 520.
                    defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SerialTemplate\\DORBEFEN_SerialTemplateForm.xml", FormUID);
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
                // Setting the flag again makes the resize event that follows form load skip the
                // resizer.
                isFormResizedForInitialization = true;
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
                // Resizing happens only on after-action events when the flag is clear. The flag is
                // cleared on every call, so only the first resize after construction or load is
                // skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm);
                }
                isFormResizedForInitialization = false;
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
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
                {
                    var oForm = itemEvent.CurrentForm;
                    // Focus is moved to TmpNamEdt before the pane level changes, and the change is
                    // made inside a freeze.
                    oForm.Items.Item("TmpNamEdt").Click(BoCellClickType.ct_Regular);
                    try
                    {
                        oForm.Freeze(true);
                        switch (itemEvent.ItemUID)
                        {
                            case "Dst":
                                // The item-to-pane mapping (Dst 1, Man 2, Lot 3) matches the
                                // pane-to-field mapping in AppendString. Changing one without the
                                // other would send MORBtn and PICBtn tokens to the wrong template.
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
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here go to the status bar through the application field instead of being
                // rethrown. This keeps OnItemPressedAfter running.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are handled only for forms whose FormTypeEx is exactly
            // "DORBEFEN_SerialTemplate".
            return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";
        }
    }
}
