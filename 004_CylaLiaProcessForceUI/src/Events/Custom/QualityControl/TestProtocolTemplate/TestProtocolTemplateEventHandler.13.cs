/*
 * Handles SAP Business One UI item events for the test protocol template form. Link presses open
 * the related group, property or word master data, choose-from-list picks copy the chosen records
 * into the header or the property matrix, and combo and validate events refresh what the form
 * shows. Most handlers make the same round trip: create a template object, fill it from the form
 * with LoadFromForm, change it, then write it back with LoadToForm. The link, load, combo,
 * validate and choose-from-list handlers release the form COM object when they finish. A "Load"
 * user data source works as a counter that suppresses matrix loads, and resizing goes through a
 * restore helper and a layout read from the form's XML file.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using FormMode = SAPbouiCOM.BoFormMode;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares with FormTypeEx, so both
    /// must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {
            // Changing any control in this list makes OnValidateAfter re-read and rewrite the
            // whole form.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            InitializeFormResizeInfo();
            // Must exist before the first resize event, because OnFormResizeAfter reads its
            // DisableEventAfterResize flag.
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link is handled here; other items keep their default behaviour.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                Form mForm = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                    (Object as UIUDOBean).LoadFromForm(mForm);
                    // The default link action is cancelled before the lookup. If no master record
                    // matches, no form opens at all.
                    base.SetBubbleEvent(false);
                    // Looks up the row Code in @DORBEFEN_OTCG whose U_GrpCode equals the
                    // template's group code, so the group configuration form opens on that key.
                    var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OTCG", "Code", "U_GrpCode", Object.U_GrpCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.TestProtocolGroupConfig);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only links in the property matrix are handled. For columns other than the two below,
            // the bubble event is left alone and the default action runs.
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                Form mForm = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                    (Object as UIUDOBean).LoadFromForm(mForm);
                    Object.Properties.SetCurrentLine(itemEvent.Row - 1);

                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        base.SetBubbleEvent(false);
                        // Turns the line's property code into the Code key of @DORBEFEN_OTPR that
                        // the property form opens on.
                        var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", Object.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.TestProtocolProperty);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        base.SetBubbleEvent(false);
                        // Same lookup for the reference column, using U_WordCode in @DORBEFEN_OWRD
                        // to open the static word form.
                        var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", Object.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.StaticWord);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);

                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form mForm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds a pending-skip count. Starting from "2", the next two matrix loads
                // are cancelled, first down to "1" and then to "0", and the third load goes
                // through.
                int loadCount = Convert.ToInt32(mForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadCount > 0)
                {
                    // A cancelled load is counted as one skip, so the count drops only when a load
                    // was actually suppressed.
                    SetBubbleEvent(false);
                    mForm.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // A missing or non-numeric "Load" value throws inside the try. The empty catch
                // ignores it, so the load proceeds, and the form is still released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                Form mForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the matrix from repainting between the value reset and the
                    // editability change. The finally block always unfreezes it.
                    mForm.Freeze(true);
                    ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                    (Object as UIUDOBean).LoadFromForm(mForm);
                    Object.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Changing the selection in this column clears the row's upper range value
                    // before its editability is recalculated, so no old value stays in a column
                    // that may become read-only.
                    Object.Properties.U_RangeValueTo = 0;
                    // Takes the 1-based matrix row, unlike SetCurrentLine above, which takes the
                    // 0-based line.
                    FormTools.Set_ValueTo_ColumnAsEditable(mForm, Object, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
                    (Object as UIUDOBean).LoadToForm(mForm);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);

                }
                finally
                {
                    mForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form mForm = itemEvent.CurrentForm;

            // Unchanged items and items not in validatingControls skip the refresh; the form is
            // released in the else branch instead.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                try
                {
                    // Reading the form into the template and writing it straight back updates the
                    // values the template derives from other fields.
                    mForm.Freeze(true);
                    (Object as UIUDOBean).LoadFromForm(mForm);
                    (Object as UIUDOBean).LoadToForm(mForm);
                }
                catch (Exception ex)
                {
                    // The refresh error is shown in the status bar and also registered.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
                }
                finally
                {
                    mForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
                }
            }
            else
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form mForm = itemEvent.CurrentForm;
            var CFL_event = itemEvent.CFL_Event;
            var chosenItem = CFL_event.SelectedObjects;
            try
            {

                if (chosenItem != null)
                {
                    var rows = chosenItem.Rows;
                    try
                    {
                        // A dialog closed without a selection gives zero rows, and nothing is
                        // changed.
                        if (rows.Count > 0)
                        {
                            if (CFL_event.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                                (Object as UIUDOBean).LoadFromForm(mForm);
                                // Only the first selected row is used for the header group code
                                // and name.
                                Object.U_GrpCode = (string)chosenItem.GetValue("U_GrpCode", 0);
                                Object.DS_TestProtocolGroupName = (string)chosenItem.GetValue("U_GrpName", 0);
                                (Object as UIUDOBean).LoadToForm(mForm);
                                // Any mode other than add is switched to update, so the form
                                // counts as edited. Add mode stays as it is because the record is
                                // still new.
                                if (mForm.Mode != FormMode.fm_ADD_MODE)
                                {
                                    mForm.Mode = FormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (CFL_event.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                var prpRows = chosenItem.Rows;
                                // Each selected property is written in its own pass. The template
                                // is reloaded from the form every time, so it sees what the
                                // previous pass wrote.
                                for (int i = 0; i < chosenItem.Rows.Count; i++)
                                {
                                    ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                                    (Object as UIUDOBean).LoadFromForm(mForm);
                                    Object.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // The first pick overwrites the clicked row. Each later pick
                                    // goes to the last line in the line count read back from the
                                    // form during that pass.
                                    if (i > 0)
                                        Object.Properties.SetCurrentLine(Object.Properties.Count - 1);
                                    else
                                        Object.Properties.SetCurrentLine(itemEvent.Row - 1);

                                    Object.Properties.U_PrpCode = (string)chosenItem.GetValue("U_TestPrpCode", i);
                                    Object.Properties.DS_PropertyTableCode = (string)chosenItem.GetValue("Code", i);
                                    Object.Properties.DS_PropertyName = (string)chosenItem.GetValue("U_TestPrpName", i);
                                    var date = (DateTime)chosenItem.GetValue("CreateDate", i);
                                    // An unset date comes back as DateTime.MinValue or as the
                                    // placeholder date compared here. Both show as blank; any
                                    // other date is formatted yyyy-MM-dd.
                                    if (date == DateTime.MinValue || date.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        Object.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        Object.Properties.DS_CreateDate = date.ToString("yyyy-MM-dd");
                                    }
                                    // UpdateDate is checked for null before unboxing. CreateDate
                                    // is cast directly, so a null there would throw and be
                                    // registered by the outer catch.
                                    object updDate = chosenItem.GetValue("UpdateDate", i);
                                    if (updDate == null)
                                    {
                                        Object.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        DateTime calculatedUpdateDate = (DateTime)updDate;
                                        if (calculatedUpdateDate == DateTime.MinValue || calculatedUpdateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            Object.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            Object.Properties.DS_UpdateDate = calculatedUpdateDate.ToString("yyyy-MM-dd");
                                        }
                                    }
                                    
                                    (Object as UIUDOBean).LoadToForm(mForm);
                                    if (mForm.Mode != FormMode.fm_ADD_MODE)
                                    {
                                        mForm.Mode = FormMode.fm_UPDATE_MODE;
                                    }

                                }
                                // This releases the Rows object taken again into prpRows; the rows
                                // taken earlier are released in the inner finally.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)prpRows);
                            }
                            else if (CFL_event.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                ITestProtocolTemplate Object = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolTemplate);
                                (Object as UIUDOBean).LoadFromForm(mForm);
                                Object.Properties.SetCurrentLine(itemEvent.Row - 1);


                                // As with the group code, only the first selected word is used,
                                // and it goes on the clicked row.
                                Object.Properties.U_RefCode = (string)chosenItem.GetValue("U_WordCode", 0);
                                Object.Properties.DS_ReferenceTableCode = (string)chosenItem.GetValue("Code", 0);
                                Object.Properties.DS_ReferenceName = (string)chosenItem.GetValue("U_WordName", 0);
                                (Object as UIUDOBean).LoadToForm(mForm);
                                // The row's font colour is set after the new values are on the
                                // form, using the 1-based row.
                                FormTools.SetFontColorInMatrix(mForm, Object, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
                                if (mForm.Mode != FormMode.fm_ADD_MODE)
                                {
                                    mForm.Mode = FormMode.fm_UPDATE_MODE;
                                }

                            }
                        }
                    }
                    finally
                    {
                        // The inner finally releases the rows even if writing to the form throws.
                        // The exception then reaches the outer catch.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)rows);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
            finally
            {
                // The selection, the event and the form are all released, whichever branch ran or
                // failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)chosenItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)CFL_event);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject((object)mForm);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's DisableEventAfterResize flag is set, the resize event is ignored
            // entirely.
            if (!formRestoreAdjHelper.DisableEventAfterResize)
            {
                var formToResize = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(formToResize, ref itemEvent);
                // The layout is applied only to a visible form, after the restore helper has
                // handled the event.
                if (formToResize.Visible)
                {
                    formresizer.Resize(ref formToResize);
                }
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on so a business partner relations form linked to this one can
            // react to its parent becoming active.
            Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_TestTempl");
        }

        public void InitializeFormResizeInfo()
        {
            // The resize layout is read from the form's XML definition under the current working
            // directory.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
    }
}
