/*
 * Reacts to data events of forms whose type is "DORBEFEN_TestPrcl". Before add, update and delete,
 * it builds a test protocol document from the form and cancels the event when that document
 * rejects the change or anything throws. After add, load and update, it resets the form's mode,
 * controls and helper data sources. Each handler freezes the form while it works, unfreezes it in
 * a finally or catch, and releases the COM objects it fetched. Update is split across two calls
 * that share the class-level tempForm and tempUdo: the before handler fills them and, on success,
 * leaves the form frozen, and the after handler reloads the form from tempUdo and unfreezes it, so
 * they must run in that order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a fresh test protocol document from the form's current data and asks it to vet
        /// the add. A false result or any exception cancels the add with the same translated
        /// message key, filled with either the document's ErrorDescription or the exception
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocol tempUdo = UdoFactoryClass.CreateDocument(type: ObjectTypes.TestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on every path, including a cancelled add, so the form is never left frozen
                // by this handler.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after an add whether or not it succeeded. It re-enables controls and blanks ten
        /// user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            DataSources tempDataSource = tempForm.DataSources;
            UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
            // All ten lookups run before the try block, so a missing source name throws out of the
            // handler before the form is frozen and before anything is released.
            UserDataSource tplImTCDs = tempUserDataSources.Item("TPlGrTCDs"),
                                    tplImNmDs = tempUserDataSources.Item("TPlGrNmDs"),
                                    tplOTCDs = tempUserDataSources.Item("TplOTCDs"),
                                    tplItNmDs = tempUserDataSources.Item("TPlItNmDs"),
                                    tplItUmDs = tempUserDataSources.Item("TPlItUmDs"),
                                    tplRvNmDs = tempUserDataSources.Item("TPlRvNmDs"),
                                    tplWhNmDs = tempUserDataSources.Item("TPlWhNmDs"),
                                    tplTTTCDs = tempUserDataSources.Item("TPlTTTCDs"),
                                    tplTTNmDs = tempUserDataSources.Item("TPlTTNmDs"),
                                    tplUseDs = tempUserDataSources.Item("TPlUseDs");

            try
            {
                tempForm.Freeze(true);
                TestProtocolForm.SetControlsEnabled(tempForm);
                tplImTCDs.ValueEx = "";
                tplImNmDs.ValueEx = "";
                tplOTCDs.ValueEx = "";
                tplItNmDs.ValueEx = "";
                tplItUmDs.ValueEx = "";
                tplRvNmDs.ValueEx = "";
                tplWhNmDs.ValueEx = "";
                tplTTTCDs.ValueEx = "";
                tplTTNmDs.ValueEx = "";
                tplUseDs.ValueEx = "";

            }
            catch { }
            finally
            {
                // Releases the child data sources first, then their collections, then the form, in
                // the reverse of the order they were fetched.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tplUseDs);
                Memory.ReleaseComObject(tplTTNmDs);
                Memory.ReleaseComObject(tplTTTCDs);
                Memory.ReleaseComObject(tplWhNmDs);
                Memory.ReleaseComObject(tplRvNmDs);
                Memory.ReleaseComObject(tplItUmDs);
                Memory.ReleaseComObject(tplItNmDs);
                Memory.ReleaseComObject(tplOTCDs);
                Memory.ReleaseComObject(tplImNmDs);
                Memory.ReleaseComObject(tplImTCDs);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSource);
                Memory.ReleaseComObject(tempForm);

            }
        }

        /// <summary>
        /// Keeps the form and the new document in the shared fields for OnFormDataUpdateAfter. On
        /// success the form deliberately stays frozen. On rejection or exception it is unfrozen
        /// here and the update is cancelled. The form is not released here, because the after
        /// handler still uses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(type: ObjectTypes.TestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeUpdate returning false means the document refused the update,
                // and its ErrorDescription becomes the message text.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                            tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// First pushes the document kept by OnFormDataUpdateBefore back into the form kept with it
        /// and unfreezes that form. Errors there go to the status bar, because the update can no
        /// longer be cancelled. The second part then works on its own reference to the current
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Separate reference that the finally releases, while tempForm is left unreleased.
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // Only a successful update switches to OK mode and writes "8" into the "Load"
                // source; controls are re-enabled either way.
                if (businessObjectInfo.ActionSuccess)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Item throws when the form has no "Load" source, so the catch creates it
                        // as a short number of length 5 and then writes the value.
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }
                TestProtocolForm.SetControlsEnabled(currentForm);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Refuses the delete when the document built from the form reports CanDelete false.
        /// Otherwise it re-enables controls and blanks the same ten user data sources that
        /// OnFormDataAddAfter clears.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocol tempUdo = UdoFactoryClass.CreateDocument(type: ObjectTypes.TestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Leaves before any data source is fetched; the outer finally still unfreezes
                    // and releases the form.
                    return;
                }
                // Unlike in OnFormDataAddAfter, these lookups sit inside the outer try, so a
                // missing source name cancels the delete with the DeleteError message.
                DataSources tempDataSource = tempForm.DataSources;
                UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
                UserDataSource tplImTCDs = tempUserDataSources.Item("TPlGrTCDs"),
                                        tplImNmDs = tempUserDataSources.Item("TPlGrNmDs"),
                                        tplOTCDs = tempUserDataSources.Item("TplOTCDs"),
                                        tplItNmDs = tempUserDataSources.Item("TPlItNmDs"),
                                        tplItUmDs = tempUserDataSources.Item("TPlItUmDs"),
                                        tplRvNmDs = tempUserDataSources.Item("TPlRvNmDs"),
                                        tplWhNmDs = tempUserDataSources.Item("TPlWhNmDs"),
                                        tplTTTCDs = tempUserDataSources.Item("TPlTTTCDs"),
                                        tplTTNmDs = tempUserDataSources.Item("TPlTTNmDs"),
                                        tplUseDs = tempUserDataSources.Item("TPlUseDs");

                try
                {
                    TestProtocolForm.SetControlsEnabled(tempForm);
                    tplImTCDs.ValueEx = "";
                    tplImNmDs.ValueEx = "";
                    tplOTCDs.ValueEx = "";
                    tplItNmDs.ValueEx = "";
                    tplItUmDs.ValueEx = "";
                    tplRvNmDs.ValueEx = "";
                    tplWhNmDs.ValueEx = "";
                    tplTTTCDs.ValueEx = "";
                    tplTTNmDs.ValueEx = "";
                    tplUseDs.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // The inner finally releases only the data source objects; the form itself is
                    // released by the outer finally.
                    Memory.ReleaseComObject(tplUseDs);
                    Memory.ReleaseComObject(tplTTNmDs);
                    Memory.ReleaseComObject(tplTTTCDs);
                    Memory.ReleaseComObject(tplWhNmDs);
                    Memory.ReleaseComObject(tplRvNmDs);
                    Memory.ReleaseComObject(tplItUmDs);
                    Memory.ReleaseComObject(tplItNmDs);
                    Memory.ReleaseComObject(tplOTCDs);
                    Memory.ReleaseComObject(tplImNmDs);
                    Memory.ReleaseComObject(tplImTCDs);
                    Memory.ReleaseComObject(tempUserDataSources);
                    Memory.ReleaseComObject(tempDataSource);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets it write its derived values
        /// back. It then fills the operation combo "trsOprCmb" from the item and revision codes and
        /// the "frqRefTCmb" combo from the item code, and sets control states. Errors only reach
        /// the status bar, since the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocol tempUdo = UdoFactoryClass.CreateDocument(type: ObjectTypes.TestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // View mode is kept as it is; any other mode, such as the update mode a load can
                // leave behind, is reset to OK.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) tempForm.Mode = BoFormMode.fm_OK_MODE;
                API.Documents.QualityControl.QualityControlTools.SetOperationComboBox(tempForm, "trsOprCmb", tempUdo.U_ItemCode, tempUdo.U_RevCode);
                API.Documents.QualityControl.QualityControlTools.SetRefersToComboBox(tempForm, "frqRefTCmb", tempUdo.U_ItemCode, false);
                TestProtocolForm.SetControlsEnabled(tempForm);
                // Runs after SetControlsEnabled, so the document-specific control settings are
                // applied last.
                FormTools.SetControlsOnQCTestProtocolForm(tempForm, tempUdo);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String equality is ordinal and case-sensitive, and it uses the same form type as the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }

}
