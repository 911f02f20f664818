/*
 * Handles the add, update, delete and load data events of the test protocol form. Each of these
 * handlers except OnFormDataUpdateAfter builds a new test protocol document from the form's
 * current values through UdoFactoryClass. The before-add and before-update handlers cancel the
 * event with a translated message when that document's check returns false or anything throws; the
 * before-delete handler does the same when CanDelete returns false. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields and
 * leaves the form frozen on success, and OnFormDataUpdateAfter reuses both and unfreezes. After an
 * add, and before an allowed delete, ten user data sources are emptied and the controls' enabled
 * state is reset.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.DI.UDT;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Data;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the add is committed, so calling SetBubbleEvent(false, ...) here stops the
        /// add and shows the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocol testProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (testProtocol as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result from LoadToFormBeforeAdd cancels the add and puts the document's
                // own ErrorDescription into the translated add-error message.
                if ((testProtocol as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", testProtocol.ErrorDescription));
                    // The return still passes through the finally block, so the form is unfrozen
                    // and released on this path too.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and it is both shown to the user and
                // registered with ExceptionHandler.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));                
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Freeze(false) sits in finally so the form is unfrozen on every path, including a
                // throw from the document calls.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// ActionSuccess is not checked here, so the controls are reset and the sources emptied
        /// whatever the add's outcome.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // These COM references are taken before the try block, and each is released in the
            // finally block below.
            SAPbouiCOM.DataSource formDataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = formDataSource.UserDataSources;

            SAPbouiCOM.UserDataSource iddUdTPlGrTCDs = userDataSources.Item("TPlGrTCDs");
            SAPbouiCOM.UserDataSource iddUdTPlGrNmDs = userDataSources.Item("TPlGrNmDs");
            SAPbouiCOM.UserDataSource iddUdTPlOTCDs = userDataSources.Item("TplOTCDs");
            SAPbouiCOM.UserDataSource iddUdTPlItNmDs = userDataSources.Item("TPlItNmDs");
            SAPbouiCOM.UserDataSource iddUdTPlItUmDs = userDataSources.Item("TPlItUmDs");
            SAPbouiCOM.UserDataSource iddUdTPlRvNmDs = userDataSources.Item("TPlRvNmDs");
            SAPbouiCOM.UserDataSource iddUdTPlWhNmDs = userDataSources.Item("TPlWhNmDs");
            SAPbouiCOM.UserDataSource iddUdTPlTTTCDs = userDataSources.Item("TPlTTTCDs");
            SAPbouiCOM.UserDataSource iddUdTPlTTNmDs = userDataSources.Item("TPlTTNmDs");
            SAPbouiCOM.UserDataSource iddUdTPlUseDs = userDataSources.Item("TPlUseDs");
            try
            {
                form.Freeze(true);
                // SetControlsEnabled is called before the sources are emptied, so it sees the form
                // with their old values.
                TestProtocolForm.SetControlsEnabled(form);
                // Assigning an empty ValueEx to each of the ten sources clears them; a failure
                // part way through is swallowed by the empty catch, leaving the remaining sources
                // unchanged.
                iddUdTPlGrTCDs.ValueEx = "";
                iddUdTPlGrNmDs.ValueEx = "";
                iddUdTPlOTCDs.ValueEx = "";
                iddUdTPlItNmDs.ValueEx = "";
                iddUdTPlItUmDs.ValueEx = "";
                iddUdTPlRvNmDs.ValueEx = "";
                iddUdTPlWhNmDs.ValueEx = "";
                iddUdTPlTTTCDs.ValueEx = "";
                iddUdTPlTTNmDs.ValueEx = "";
                iddUdTPlUseDs.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                // Releases run in reverse order of acquisition: the ten sources, then their
                // collection, then the DataSources object, with the form last.
                Memory.ReleaseComObject(iddUdTPlUseDs);
                Memory.ReleaseComObject(iddUdTPlTTNmDs);
                Memory.ReleaseComObject(iddUdTPlTTTCDs);
                Memory.ReleaseComObject(iddUdTPlWhNmDs);
                Memory.ReleaseComObject(iddUdTPlRvNmDs);
                Memory.ReleaseComObject(iddUdTPlItUmDs);
                Memory.ReleaseComObject(iddUdTPlItNmDs);
                Memory.ReleaseComObject(iddUdTPlOTCDs);
                Memory.ReleaseComObject(iddUdTPlGrNmDs);
                Memory.ReleaseComObject(iddUdTPlGrTCDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(formDataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the add handler, the form and document go into the tempForm and tempUdo fields so
        /// OnFormDataUpdateAfter can use them, and on success the form is left frozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                // The document is built from the form before the update is committed, so it holds
                // the values the user is saving.
                tempUdo = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update with the
                // document's ErrorDescription in the translated message.
                if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // This path unfreezes here because there is no finally block, and the
                    // cancelled update would otherwise leave the form frozen.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update as well, and the form is unfrozen in the lines
                // that follow.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));                
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having run first to set tempForm and tempUdo;
        /// LoadToForm writes the stored document back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze that OnFormDataUpdateBefore started on success.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Failures here are only shown on the status bar and registered, since the update
                // has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // CurrentForm is read again here, and this reference is released in the finally block.
            var form = businessObjectInfo.CurrentForm;

            // This try has no catch, so an exception leaves the method after the finally block
            // unfreezes and releases the form.
            try
            {
                form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the "Load" source
                // to "8".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when "Load" is not yet on the form; the catch then adds it
                        // as a short number of size 5 and sets the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }
                // Controls are re-evaluated whether or not the update succeeded.
                TestProtocolForm.SetControlsEnabled(form);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Builds the document from the form and asks CanDelete; a false result cancels the delete
        /// with a message that takes no argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var testProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (testProtocol as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (testProtocol.CanDelete() == false)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Reached only when deletion is allowed; the same ten sources as in
                    // OnFormDataAddAfter are emptied, under the freeze set by the outer block.
                    SAPbouiCOM.DataSource formDataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = formDataSource.UserDataSources;

                    SAPbouiCOM.UserDataSource iddUdTPlGrTCDs = userDataSources.Item("TPlGrTCDs");
                    SAPbouiCOM.UserDataSource iddUdTPlGrNmDs = userDataSources.Item("TPlGrNmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlOTCDs = userDataSources.Item("TplOTCDs");
                    SAPbouiCOM.UserDataSource iddUdTPlItNmDs = userDataSources.Item("TPlItNmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlItUmDs = userDataSources.Item("TPlItUmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlRvNmDs = userDataSources.Item("TPlRvNmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlWhNmDs = userDataSources.Item("TPlWhNmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlTTTCDs = userDataSources.Item("TPlTTTCDs");
                    SAPbouiCOM.UserDataSource iddUdTPlTTNmDs = userDataSources.Item("TPlTTNmDs");
                    SAPbouiCOM.UserDataSource iddUdTPlUseDs = userDataSources.Item("TPlUseDs");
                    try
                    {
                        TestProtocolForm.SetControlsEnabled(form);
                        iddUdTPlGrTCDs.ValueEx = "";
                        iddUdTPlGrNmDs.ValueEx = "";
                        iddUdTPlOTCDs.ValueEx = "";
                        iddUdTPlItNmDs.ValueEx = "";
                        iddUdTPlItUmDs.ValueEx = "";
                        iddUdTPlRvNmDs.ValueEx = "";
                        iddUdTPlWhNmDs.ValueEx = "";
                        iddUdTPlTTTCDs.ValueEx = "";
                        iddUdTPlTTNmDs.ValueEx = "";
                        iddUdTPlUseDs.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The form itself is not released here; the outer finally block releases
                        // it after unfreezing.
                        Memory.ReleaseComObject(iddUdTPlUseDs);
                        Memory.ReleaseComObject(iddUdTPlTTNmDs);
                        Memory.ReleaseComObject(iddUdTPlTTTCDs);
                        Memory.ReleaseComObject(iddUdTPlWhNmDs);
                        Memory.ReleaseComObject(iddUdTPlRvNmDs);
                        Memory.ReleaseComObject(iddUdTPlItUmDs);
                        Memory.ReleaseComObject(iddUdTPlItNmDs);
                        Memory.ReleaseComObject(iddUdTPlOTCDs);
                        Memory.ReleaseComObject(iddUdTPlGrNmDs);
                        Memory.ReleaseComObject(iddUdTPlGrTCDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(formDataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from CanDelete, cancels the delete.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Builds the document from the freshly loaded form, then LoadToFormAfterLoad writes its
        /// prepared values back onto the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var testProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (testProtocol as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (testProtocol as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept as it is; any other mode is set to OK.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // The operation combo is filled from the item code and revision code, and the
                // refers-to combo from the item code alone, passing false.
                QualityControlTools.SetOperationComboBox(form, "trsOprCmb", testProtocol.U_ItemCode, testProtocol.U_RevCode);
                QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", testProtocol.U_ItemCode, false);
                TestProtocolForm.SetControlsEnabled(form);
                // Runs after SetControlsEnabled, so it works on the enabled state that call has
                // just set.
                FormTools.SetControlsOnQCTestProtocolForm(form, testProtocol);
            }
            catch (Exception ex)
            {
                // Load errors are only reported and registered; nothing cancels the event here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Restricts this handler to forms whose type is "DORBEFEN_TestPrcl", the same id given in
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handleEvent = false;
            // The == comparison is an exact, case-sensitive match, so any other form type returns
            // false.
            handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
            return handleEvent;
        }
    }
}
