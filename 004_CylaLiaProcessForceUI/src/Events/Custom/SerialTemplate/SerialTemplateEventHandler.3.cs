/*
 * Handles the SAP Business One UI events of the serial template form, whose values live in row 0
 * of the @DORBEFEN_OSTM data source: a distribution, a manufacturing and a lot template, each with
 * its own date format and counter. Button presses either append a placeholder token to one of
 * those templates or load the form into a serial template document and run one of its formula
 * validations, with the result shown on the status bar. The Dst, Man and Lot items switch the form
 * pane, and that pane level also decides which template the pane-independent placeholder buttons
 * write to. New and freshly added records get default date formats and zero counters, and a
 * changed code field sends the form through the document object and back. Resizing uses a helper
 * sized from the form's XML definition, and a flag set at load skips the first resize event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    /// <summary>
    /// The attribute and HandleEvent both name the same form type, so this handler receives events
    /// only for that form.
    /// </summary>
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize flag starts as true, so a resize event that arrives before OnFormLoadAfter
        /// has built the resizer is skipped rather than handled.
        /// </summary>
        public SerialTemplateEventHandler()
        {
            this.isFormResizedForInitialization = true;
			// Only the code field is listed, so in OnValidateAfter only edits to CodeEdt reload
			// the document.
			this.ItemsToValidate = new List<String>() { "CodeEdt" };
        }
        /// <summary>
        /// Writes the defaults for a new record into row 0 when menu 1282 fires: "yyyy-MM-dd" as
        /// the date format of all three templates and "0" as each counter, all as strings.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                dataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_DistCntr", 0, "0");
                dataSource.SetValue("U_LotCntr", 0, "0");
                dataSource.SetValue("U_MnfCntr", 0, "0");
            }
        }
        /// <summary>
        /// Appends a placeholder token to the end of a template field in row 0 of the form's data
        /// source; OnItemPressedBefore calls it with a fixed field for the per-template buttons and
        /// with an empty field for the shared ones.
        /// </summary>
        private void AppendString(SAPbouiCOM.Form frm, String fieldName, String word)
        {
            SAPbouiCOM.DBDataSource dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            // An empty field name means the placeholder goes into the template of the visible
            // pane. Pane 1 maps to the distribution template, 2 to the manufacturing template and
            // 3 to the lot template. Any other pane level leaves fieldName empty.
            if(String.IsNullOrEmpty(fieldName))
            {
                switch(frm.PaneLevel)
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
            // Trimming first keeps stored padding out of the result, e.g. "LOT-  " plus
            // "%Counter%" becomes "LOT-%Counter%".
            String currentValue = dbds.GetValue(fieldName, 0).Trim();
            String currentValueAppended = currentValue + word;
            dbds.SetValue(fieldName, 0, currentValueAppended);
            // A data source change made in code is marked as an edit here by moving the form from
            // OK to Update mode; forms in Add or Find mode keep their mode.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }
        /// <summary>
        /// Runs before the pressed item's own handling and sends each known button to either a
        /// validation block or AppendString; other item IDs do nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                // Builds a fresh serial template document, fills it from the form's current
                // values, runs the custom procedure check and then the formula check for this
                // button.
                case "ValBtn":
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        ISerialTemplate serialTemp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate);
                        (serialTemp as UIUDOBean).LoadFromForm(frm);
                        Boolean valueToBeDisplayed = false;
                        (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateCustomProcedure();
                        // The inner switch tests the same item ID as the outer case, so from this
                        // block it always takes the "ValBtn" branch and checks the distribution
                        // formula; the Lot and Man blocks reach their own branches the same way.
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                                break;
                        }
                        // A true result shows the translated success text as a short success
                        // message, and false shows the translated error text; nothing else stops
                        // the press.
                        if (valueToBeDisplayed)
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        else
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    break;
                // These four buttons always write to the distribution template, whatever pane is
                // shown; the Lot and Man groups below do the same for their own template fields.
                case "CountBtn":
                    this.AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Counter%");
                    break;
                case "ItmBtn":
                    this.AppendString(itemEvent.CurrentForm, "U_DistTempl", "%ItemCode%");
                    break;
                case "DateBtn":
                    this.AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Date%");
                    break;
                case "ClassBtn":
                    this.AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Classification%");
                    break;
                // Same steps as the "ValBtn" block, but the inner switch reaches
                // ValidateLotFormula.
                case "LotValBt":
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        ISerialTemplate serialTemp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate);
                        (serialTemp as UIUDOBean).LoadFromForm(frm);
                        Boolean valueToBeDisplayed = false;
                        (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateCustomProcedure();
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                                break;
                        }
                        if (valueToBeDisplayed)
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        else
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    break;
                case "LotCntBt":
                    this.AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Counter%");
                    break;
                case "LotItmBt":
                    this.AppendString(itemEvent.CurrentForm, "U_LotTempl", "%ItemCode%");
                    break;
                case "LotDateBt":
                    this.AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Date%");
                    break;
                case "LotClassBt":
                    this.AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Classification%");
                    break;
                // Same steps again, here ending in ValidateMnfFormula.
                case "ManValBt":
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        ISerialTemplate serialTemp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate);
                        (serialTemp as UIUDOBean).LoadFromForm(frm);
                        Boolean valueToBeDisplayed = false;
                        (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateCustomProcedure();
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                valueToBeDisplayed = (serialTemp as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                                break;
                        }
                        if (valueToBeDisplayed)
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        else
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    break;
                case "ManCntBt":
                    this.AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Counter%");
                    break;
                case "ManItmBt":
                    this.AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%ItemCode%");
                    break;
                case "ManDateBt":
                    this.AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Date%");
                    break;
                case "ManClassBt":
                    this.AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Classification%");
                    break;
                // MORBtn and PICBtn pass an empty field name, so AppendString picks the template
                // by pane level: on pane 2 "%MORDN%" goes into U_MnfTempl.
                case "MORBtn":
                    this.AppendString(itemEvent.CurrentForm, "", "%MORDN%");
                    break;
                case "PICBtn":
                    this.AppendString(itemEvent.CurrentForm, "", "%PORDN%");
                    break;
            }
        }

        /// <summary>
        /// Cancels matrix loads while the form's "Load" user data source holds a positive count,
        /// using up one unit each time.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form comes from the application's active form, not from the event, so this
            // relies on the serial template form being the active one.
            SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try {
                int iLoad = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                // Example: with "Load" at "2" the next two matrix loads are cancelled as the value
                // drops to "1" and then "0", and the third load goes ahead.
                if (iLoad > 0) {
                    base.SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (iLoad - 1).ToString();
                }
            } catch {}
        }

        /// <summary>
        /// Switches panes for the Dst, Man and Lot items and then, after a successful add, resets
        /// the defaults for the next record.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs for every pressed item; SwitchPanel itself ignores any item other than the
            // three pane items.
            SwitchPanel(ref itemEvent);
            // Item "1" is the standard OK/Add button. After a successful add the same defaults as
            // for a new record are written back into the data source; a found record keeps its own.
            if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
            {
                SAPbouiCOM.DBDataSource dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                dataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_DistCntr", 0, "0");
                dataSource.SetValue("U_LotCntr", 0, "0");
                dataSource.SetValue("U_MnfCntr", 0, "0");
            }
        }
        /// <summary>
        /// Runs only when the item really changed and is listed in ItemsToValidate, so a validate
        /// event that leaves the value as it was does nothing.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while values are read and written back, and the
                    // finally block unfreezes it even when loading throws.
                    oForm.Freeze(true);
                    // Reading the form into the document and loading it back writes the document's
                    // version of every field into the form; any exception from either step is
                    // shown as a short error message instead of propagating.
                    ISerialTemplate oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                    (oDoc as UIUDOBean).LoadFromForm(oForm);
                    (oDoc as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Builds the resizer from the default height and width stored for this form UID in the
        /// form's XML file under the current working directory.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int defaultHeight;
            int defaultWidth;
            try
            {
                defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
                defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
                // A zero height or width counts as missing, and the fixed size of 330 high and 520
                // wide is used instead, the same as when reading the file throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }
            // Setting the flag again here makes the next resize event, the one that follows
            // loading, a no-op.
            this.isFormResizedForInitialization = true;
        }
        /// <summary>
        /// Resizes the form's items through the resizer on each after-action resize event, except
        /// the first one after construction or load.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form f = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(f);
                }

                // The flag is cleared on every call, so only one event is ever skipped per load.
                this.isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Sets the pane level for the three pane items, Dst to 1, Man to 2 and Lot to 3, the same
        /// numbers AppendString maps to the distribution, manufacturing and lot templates.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    // Focus moves onto TmpNamEdt before the pane level changes; if that item is
                    // missing, the exception goes to the outer handler and the pane stays as it
                    // was.
                    oForm.Items.Item("TmpNamEdt").Click();
                    try
                    {
                        // The freeze covers only the pane change, and the finally block unfreezes
                        // the form even if setting the pane level fails.
                        oForm.Freeze(true);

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
                            default:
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
                // Any failure, including a failed click, shows as a long error message on the
                // status bar rather than propagating out of OnItemPressedAfter.
                base.application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Compares the extended form type exactly, so events from every other form type are
        /// declined.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";
        }
    }
}
