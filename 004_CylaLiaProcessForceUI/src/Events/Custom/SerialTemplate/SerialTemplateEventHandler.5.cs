/*
 * Handles user interface events for the serial template form in SAP Business One. Buttons append
 * placeholder tokens to three template fields, and validate buttons check each formula by loading
 * the form into a SerialTemplate document. The header row receives default date formats and zero
 * counters for new records. Three buttons switch the form between panes. The load handler builds a
 * shared rectangleResizer from the form's XML size, and the resize handler uses it while the
 * isFormResizedForInitialization flag lets the first resize through unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.ProcessForce.API.Documents.SerialTemplate;

    /// <summary>
    /// The attribute value is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateEventHandler : ApplicationItemEvent
    {
        public SerialTemplateEventHandler()
        {
            // Starting true means the first resize event after construction is skipped;
            // OnFormResizeAfter clears the flag on every call.
            isFormResizedForInitialization = true;
            // Only a changed value in CodeEdt makes OnValidateAfter rebuild the form from a
            // template document.
            ItemsToValidate = new List<string>
            {
                "CodeEdt"
            };
        }
        /// <summary>
        /// When menu 1282 fires, row 0 of the header data source gets the yyyy-MM-dd format in all
        /// three date format fields and "0" in all three counters. OnItemPressedAfter writes the
        /// same six values after a successful add.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                dbDataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dbDataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dbDataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dbDataSource.SetValue("U_DistCntr", 0, "0");
                dbDataSource.SetValue("U_LotCntr", 0, "0");
                dbDataSource.SetValue("U_MnfCntr", 0, "0");
            }
        }

        /// <summary>
        /// Reads row 0 of fieldName, trims it and appends word, so "ABC " plus "%Counter%" becomes
        /// "ABC%Counter%". A form in OK mode is switched to update mode so the edit can be saved;
        /// other modes are left unchanged.
        /// </summary>
        private void AppendString(Form frm, String fieldName, String word)
        {
            var ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            String value = ds.GetValue(fieldName, 0).Trim() + word;
            ds.SetValue(fieldName, 0, value);
            if (frm.Mode == BoFormMode.fm_OK_MODE)
            {
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }    
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Every branch except the three validate buttons only appends a token and reports
                // nothing.
                String itemUID = itemEvent.ItemUID;
                switch (itemUID)
                {
                    case "ValBtn":
                    case "LotValBt":
                    case "ManValBt":
                        Form frm = itemEvent.CurrentForm;   
                        // The document is created with an empty key and filled from the form.
                        // Validation therefore checks the unsaved values on screen, not a stored
                        // record.
                        ISerialTemplate template = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate);
                        ((UIUDOBean)(template as SerialTemplate)).LoadFromForm(frm);
                        bool isValid = false;
                        // The inner switch picks the distribution, lot or Mnf formula check from
                        // the same button UID that the outer switch matched.
                        switch (itemEvent.ItemUID)
                        {
                            case "ValBtn":
                                isValid = (template as SerialTemplate).ValidateDistFormula();
                                break;
                            case "LotValBt":
                                isValid = (template as SerialTemplate).ValidateLotFormula();
                                break;
                            case "ManValBt":
                                isValid = (template as SerialTemplate).ValidateMnfFormula();
                                break;
                        }
                        // The result is shown only in the status bar, and the press event is not
                        // cancelled in either case.
                        if (isValid)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        }
                        else
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        break;
                    // ClassBtn, CountBtn, ItmBtn and DateBtn append to U_DistTempl, the Lot
                    // buttons to U_LotTempl and the Man buttons to U_MnfTempl. The four tokens are
                    // the same for each field.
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
                    /* Lot */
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
                    /* Man */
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
            catch (Exception ex)
            {
                // Exceptions go back to the caller unchanged.
                throw;
            }
        }
        /// <summary>
        /// While the active form's Load user data source holds a positive number, each matrix load
        /// is cancelled and the number is lowered by one. For example, a value of 2 blocks the next
        /// two loads and lets later ones through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form is taken from the application's active form, not looked up by FormUID.
                Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // If Load is missing or its value is not a whole number, the inner empty catch
                    // swallows the error and the matrix load goes ahead.
                    int load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
                // SwitchPanel runs on every pressed item and ignores all items except Dst, Man and
                // Lot.
                SwitchPanel(ref itemEvent);
                // Item "1" is the add/update button; when an add succeeds and the form is left in
                // add mode, the same defaults are written back to the data source for the next new
                // template.
                if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    DBDataSource dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                    dbDataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                    dbDataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                    dbDataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                    dbDataSource.SetValue("U_DistCntr", 0, "0");
                    dbDataSource.SetValue("U_LotCntr", 0, "0");
                    dbDataSource.SetValue("U_MnfCntr", 0, "0");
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
                // ItemChanged limits the reload to real edits, so leaving CodeEdt without changing
                // it does nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form frm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while the document reads the
                        // values and writes them back. The finally block always unfreezes it, even
                        // after an error.
                        frm.Freeze(true);
                        ISerialTemplate template = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                        ((UIUDOBean)(template as SerialTemplate)).LoadFromForm(frm);
                        ((UIUDOBean)(template as SerialTemplate)).LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {
                        // Load errors are shown to the user, not thrown, so validation of the
                        // field is not cancelled.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent  )
        {
            try
            {
                try
                {
                    // The default size is read from the form XML under the current working
                    // directory, so it depends on where the process was started.
                    var height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    var width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
                    // If either dimension comes back as 0, or reading the file throws, the
                    // fallback is 330 high by 520 wide. Height is passed before width.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again makes the next resize event, the one that follows this
                // load, skip resizing.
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
                // Resizing happens only after the action and only when the flag is clear.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form frm = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(frm);
                }
                // The flag is cleared on every call, whether or not a resize happened, so only one
                // event is skipped per load or construction.
                this.isFormResizedForInitialization = false;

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
                if (itemEvent.ItemUID=="Dst"||itemEvent.ItemUID == "Man" || itemEvent.ItemUID =="Lot")
                {
                    Form frm = itemEvent.CurrentForm;
                    // Focus moves to TmpNamEdt before the pane changes.
                    frm.Items.Item("TmpNamEdt").Click(BoCellClickType.ct_Regular);
                    try
                    {
                        frm.Freeze(true);
                        // Dst maps to pane 1, Man to pane 2 and Lot to pane 3.
                        switch (itemEvent.ItemUID )
                        {
                            case"Dst":
                                frm.PaneLevel=1;
                                break;
                            case "Man":
                                   frm.PaneLevel=2;
                                break;
                            case "Lot":
                                frm.PaneLevel=3;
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
                // Errors here appear in the status bar for a long time and are not rethrown, so a
                // failed pane switch does not interrupt OnItemPressedAfter.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_SerialTemplate are handled by this class.
            return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";
        }

    }
}
