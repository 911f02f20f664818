/*
 * Handles the item events of forms whose type is "DORBEFEN_TestPrp", a test property master data
 * form with a group code field and a words matrix. Most handlers follow the same round trip: build
 * an empty ITestProperty from the factory, fill it from the form with LoadFromForm, change or read
 * its fields, then push it back with LoadToForm. Link presses on the group code or a word code
 * look up the latest matching Code and open that master data form instead of the default link
 * behaviour. Choose-from-list selections copy the picked group or word into the document. Every
 * COM object taken from an event is released in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// Event handler bound to the "DORBEFEN_TestPrp" form type; HandleEvent below repeats the same
    /// type check at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Sets up which items trigger a form refresh on validation and loads the resize layout
        /// once per handler instance.
        /// </summary>
        public TestPropertyEventHandler()
        {
            validatingControls = new List<string>(1);
            // A change to any of these three item UIDs makes OnValidateAfter reload the whole form
            // from the document.
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tprGrCLnk")
            {

                SAPbouiCOM.Form FormObject = null;
                try
                {
                    FormObject = itemEvent.CurrentForm;
                    ITestProperty head = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                    (head as UIUDOBean).LoadFromForm(FormObject);
                    // Bubbling is cancelled before the lookup, so the default link action is
                    // suppressed even when the query fails or finds nothing.
                    this.SetBubbleEvent(false);
                    // The group code is mapped to the latest matching Code in @DORBEFEN_OTPG. An
                    // empty result opens no form.
                    var group = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(CylaLia.ProcessForce.API.Definitions.CompileSqlFileLocation("getLatestCodeFrom.sql", null), "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", head.U_TestPrpGrpCode);
                    if (!string.IsNullOrEmpty(group))
                    {
                        ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_50", group, ObjectTypes.TestPropertyGroup, false);
                    }
                }
                catch (System.Exception excpt)
                {
                    ExceptionHandler.RegisterError(excpt.Message, true, excpt);
                }
                finally
                {
                    Memory.ReleaseComObject(FormObject);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                SAPbouiCOM.Form FormObject = null;
                try
                {
                    FormObject = itemEvent.CurrentForm;
                    ITestProperty head = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                    (head as UIUDOBean).LoadFromForm(FormObject);
                    // Matrix rows in the event are 1-based while document lines are 0-based, so a
                    // click on row 3 selects line index 2.
                    head.Words.SetCurrentLine(itemEvent.Row - 1);
                    // Cancels the standard matrix link action so that only the form opened below
                    // appears.
                    this.SetBubbleEvent(false);
                    // The word code of the clicked line is mapped to the latest matching Code in
                    // @DORBEFEN_OWRD.
                    var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(CylaLia.ProcessForce.API.Definitions.CompileSqlFileLocation("getLatestCodeFrom.sql", null), "@DORBEFEN_OWRD", "Code", "U_WordCode", head.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Word, false);
                    }
                }
                catch (System.Exception excpt)
                {
                    ExceptionHandler.RegisterError(excpt.Message, true, excpt);
                }
                finally
                {
                    Memory.ReleaseComObject(FormObject);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form FormObject = null;
            try
            {


                FormObject = itemEvent.CurrentForm;
                try
                {
                    // "Load" acts as a counter of matrix loads to skip; with a value of "2" the
                    // next two loads are cancelled, leaving "1" and then "0", and the third load
                    // runs.
                    int loads = Convert.ToInt32(FormObject.DataSources.UserDataSources.Item("Load").Value);
                    if (loads > 0)
                    {
                        SetBubbleEvent(false);
                        // The counter is written back as a string because user data sources hold
                        // their value as text.
                        FormObject.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
                    }
                }
                catch { }
            }
            finally
            {
                Memory.ReleaseComObject(FormObject);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form FormObject = null;
            // This form is read before the change check and is released on either path.
            FormObject = itemEvent.CurrentForm;

            // Only changed items in the validating list trigger a refresh; any other validation
            // just releases the form.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty head = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                try
                {
                    // The form is frozen so that the reload and rewrite are drawn once; the
                    // finally block always unfreezes it before the release.
                    FormObject.Freeze(true);
                    (head as UIUDOBean).LoadFromForm(FormObject);
                    (head as UIUDOBean).LoadToForm(FormObject);
                }
                catch (System.Exception excpt)
                {
                    // The refresh error is shown on the status bar for the user and also
                    // registered with the exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { excpt.Message });
                    ExceptionHandler.RegisterError(excpt.Message, true, excpt);
                }
                finally
                {
                    FormObject.Freeze(false);
                    Memory.ReleaseComObject(FormObject);
                }
            }
            else
            {
                Memory.ReleaseComObject(FormObject);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var FormObject = itemEvent.CurrentForm;


            var CFLEvent = itemEvent.CFL_Event;
            var dt = CFLEvent.SelectedObjects;
            try
            {


                // A choose-from-list closed without a selection can give a null table, in which
                // case nothing is changed.
                if (dt != null)
                {
                    var rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            // Only the first selected row (index 0) is used, even if several rows
                            // were picked.
                            if (CFLEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty head = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                                ((UIUDOBean)head).LoadFromForm(FormObject);
                                // The group's code, table Code, name and remarks are all copied so
                                // that the display fields match the chosen group.
                                head.U_TestPrpGrpCode = dt.GetValue("U_TestPrpGrpCode", 0);
                                head.DS_TestPropertyGroupTableCode = dt.GetValue("Code", 0);
                                head.DS_TestPropertyGroupName = dt.GetValue("U_TestPrpGrpName", 0);
                                head.DS_TestPropertyGroupRemarks = dt.GetValue("U_TestPrpGrpRemarks", 0);
                                ((UIUDOBean)head).LoadToForm(FormObject);
                                // Any mode other than add is switched to update so that the form
                                // shows the copied values as unsaved changes.
                                if (FormObject.Mode != BoFormMode.fm_ADD_MODE)
                                    FormObject.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (CFLEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty head = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                                ((UIUDOBean)head).LoadFromForm(FormObject);
                                // The CFL row is 1-based, so row N writes the word into document
                                // line N - 1.
                                head.Words.SetCurrentLine(itemEvent.Row - 1);
                                head.Words.U_WordCode = dt.GetValue("U_WordCode", 0);
                                head.Words.DS_WordName = dt.GetValue("U_WordName", 0);
                                head.Words.DS_WordRemarks = dt.GetValue("U_WordRemarks", 0);
                                ((UIUDOBean)head).LoadToForm(FormObject);
                                if (FormObject.Mode != BoFormMode.fm_ADD_MODE)
                                    FormObject.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released in its own finally, before the
                        // selected-objects table that owns it is released.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (System.Exception excpt)
            {
                ExceptionHandler.RegisterError(excpt.Message, true, excpt);
            }
            finally
            {
                // The table, the CFL event and the form are released whether or not a selection
                // was applied or an error was registered.
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(CFLEvent);
                Memory.ReleaseComObject(FormObject);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed to BusinessPartnerRelationsForm as the parent-form
            // notification.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_TestPrp" are taken by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> exceptionList = new List<IItemResizeInfo>(1);
            // The layout path is built from the process's current directory, so it depends on
            // where the add-on was started; the exception list passed in is empty.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", exceptionList);
        }
    }
}
