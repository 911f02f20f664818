/*
 * Checks Test Protocol form data and writes it back to the form around the add, update, delete and
 * load events of forms of type DORBEFEN_TestPrcl, the only type HandleEvent accepts. Each handler
 * freezes the form and builds a new Test Protocol UDO from the form contents. The UDO then either
 * pushes values back to the form, or the handler vetoes the action by calling
 * SetBubbleEvent(false, message) with a translated error. Update works differently: the before
 * handler stores the form and UDO in class fields and leaves the form frozen on success, so the
 * after handler must run next to push the UDO back, thaw the form and release it. After an add,
 * and before an allowed delete, ten helper user data sources are cleared.
 */
#region using

using System;
using System.Linq;

using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database.Interface;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        #region Event Handlers

        /// <summary>
        /// Runs before the add is committed. A false result from LoadToFormBeforeAdd, or any
        /// exception, cancels the add with a translated AddError message, and exceptions are also
        /// registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the UDO reads and writes the form. The finally
                // block always thaws and releases the form, even when the add is vetoed.
                tempForm.Freeze(true);
                // Creates a Test Protocol UDO with an empty first argument, then fills it from the
                // current form contents.
                ITestProtocol tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oTestProtocol_UDO);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // The UDO's ErrorDescription is inserted into the translated message shown to
                    // the user.
                    string msg = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, msg);
                }
            }
            catch (Exception er)
            {
                string msg = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", er.Message);
                SetBubbleEvent(false, msg);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After an add, re-applies control enablement and blanks ten helper user data sources so
        /// the form keeps none of their previous values.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            #region references
            // The data source references are taken before the try so that the finally block can
            // release each one.
            DataSource tempDataSource = tempForm.DataSources;
            UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
            UserDataSource tplGrTCDs = tempUserDataSources.Item("TPlGrTCDs");
            UserDataSource tplGrNmDs = tempUserDataSources.Item("TPlGrNmDs");
            UserDataSource tplOTCDs = tempUserDataSources.Item("TplOTCDs");
            UserDataSource tplItNmDs = tempUserDataSources.Item("TPlItNmDs");
            UserDataSource tplItUmDs = tempUserDataSources.Item("TPlItUmDs");
            UserDataSource tplRvNmDs = tempUserDataSources.Item("TPlRvNmDs");
            UserDataSource tplWhNmDs = tempUserDataSources.Item("TPlWhNmDs");
            UserDataSource tplTTTCDs = tempUserDataSources.Item("TPlTTTCDs");
            UserDataSource tplTTNmDs = tempUserDataSources.Item("TPlTTNmDs");
            UserDataSource tplUseDs = tempUserDataSources.Item("TPlUseDs");
            #endregion
            try
            {
                tempForm.Freeze(true);
                TestProtocolForm.SetControlsEnabled(tempForm);
                // Each source gets an empty ValueEx. Any error while clearing is swallowed by the
                // empty catch, and the finally block still thaws the form.
                tplGrTCDs.ValueEx = "";
                tplGrNmDs.ValueEx = "";
                tplOTCDs.ValueEx = "";
                tplItNmDs.ValueEx = "";
                tplItUmDs.ValueEx = "";
                tplRvNmDs.ValueEx = "";
                tplWhNmDs.ValueEx = "";
                tplTTTCDs.ValueEx = "";
                tplTTNmDs.ValueEx = "";
                tplUseDs.ValueEx = "";
            }
            catch{}
            finally
            {
                tempForm.Freeze(false);
                // References are released in reverse order of acquisition: each user data source
                // before the collection and data source it came from, and the form last.
                Memory.ReleaseComObject(tplUseDs);
                Memory.ReleaseComObject(tplTTNmDs);
                Memory.ReleaseComObject(tplTTTCDs);
                Memory.ReleaseComObject(tplWhNmDs);
                Memory.ReleaseComObject(tplRvNmDs);
                Memory.ReleaseComObject(tplItUmDs);
                Memory.ReleaseComObject(tplItNmDs);
                Memory.ReleaseComObject(tplOTCDs);
                Memory.ReleaseComObject(tplGrNmDs);
                Memory.ReleaseComObject(tplGrTCDs);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Stores the form and UDO in class fields, not locals, because OnFormDataUpdateAfter reads
        /// both. On success the form stays frozen until OnFormDataUpdateAfter thaws it, so it is
        /// thawed here only when the update is vetoed or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oTestProtocol_UDO);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update and reports the UDO's error description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    string msg = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, msg);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception er)
            {
                string msg = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                SetBubbleEvent(false, msg);
                ExceptionHandler.RegisterError(er.Message, true, er);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for this update. The
        /// UDO's values are written back to the form and the freeze from the before handler is
        /// released. A failure here is shown on the status bar, not through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception er)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            // Takes a second reference to the current form for the mode and flag changes; the
            // finally block releases both it and the stored tempForm.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only when the update succeeded does the form go back to OK mode and get its Load
                // flag set to 8.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no data source named Load exists, so the catch adds one
                        // as a short number of size 5 and then sets the value.
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }
                // Control enablement is re-applied whether or not the update succeeded.
                TestProtocolForm.SetControlsEnabled(form);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Vetoes the delete when the UDO built from the form returns false from CanDelete. The
        /// early return still passes through the outer finally, which thaws and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region References
            Form tempForm = businessObjectInfo.CurrentForm;
            #endregion
            try
            {
                tempForm.Freeze(true);
                ITestProtocol tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oTestProtocol_UDO);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    string msg = Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted");
                    SetBubbleEvent(false, msg);
                    return;
                }
                #region Reset values read from form data sources
                #region references
                // Only when deletion is allowed are the same ten helper user data sources cleared
                // as after an add, with their references released in the inner finally.
                DataSource tempDataSource = tempForm.DataSources;
                UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
                UserDataSource tplGrTCDs = tempUserDataSources.Item("TPlGrTCDs");
                UserDataSource tplGrNmDs = tempUserDataSources.Item("TPlGrNmDs");
                UserDataSource tplOTCDs = tempUserDataSources.Item("TplOTCDs");
                UserDataSource tplItNmDs = tempUserDataSources.Item("TPlItNmDs");
                UserDataSource tplItUmDs = tempUserDataSources.Item("TPlItUmDs");
                UserDataSource tplRvNmDs = tempUserDataSources.Item("TPlRvNmDs");
                UserDataSource tplWhNmDs = tempUserDataSources.Item("TPlWhNmDs");
                UserDataSource tplTTTCDs = tempUserDataSources.Item("TPlTTTCDs");
                UserDataSource tplTTNmDs = tempUserDataSources.Item("TPlTTNmDs");
                UserDataSource tplUseDs = tempUserDataSources.Item("TPlUseDs");
                #endregion
                try
                {
                    TestProtocolForm.SetControlsEnabled(tempForm);
                    tplGrTCDs.ValueEx = "";
                    tplGrNmDs.ValueEx = "";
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
                    Memory.ReleaseComObject(tplUseDs);
                    Memory.ReleaseComObject(tplTTNmDs);
                    Memory.ReleaseComObject(tplTTTCDs);
                    Memory.ReleaseComObject(tplWhNmDs);
                    Memory.ReleaseComObject(tplRvNmDs);
                    Memory.ReleaseComObject(tplItUmDs);
                    Memory.ReleaseComObject(tplItNmDs);
                    Memory.ReleaseComObject(tplOTCDs);
                    Memory.ReleaseComObject(tplGrNmDs);
                    Memory.ReleaseComObject(tplGrTCDs);
                    Memory.ReleaseComObject(tempUserDataSources);
                    Memory.ReleaseComObject(tempDataSource);
                }
                #endregion
            }
            catch (Exception er)
            {
                // An exception from any step outside the inner try cancels the delete with a
                // translated DeleteError message and is registered.
                string msg = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", er.Message);
                SetBubbleEvent(false, msg);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record is loaded, the UDO is rebuilt from the form and LoadToFormAfterLoad
        /// writes its values back. A form in view mode keeps that mode, and any other mode becomes
        /// OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocol tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oTestProtocol_UDO);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                // The operation combo box is filled from the loaded item and revision codes, and
                // the refers-to combo box from the item code alone. Control enablement and the
                // QC-specific control settings are applied after that.
                QualityControlTools.SetOperationComboBox(tempForm, "trsOprCmb", tempUdo.U_ItemCode, tempUdo.U_RevCode);
                QualityControlTools.SetRefersToComboBox(tempForm, "frqRefTCmb", tempUdo.U_ItemCode, false);
                TestProtocolForm.SetControlsEnabled(tempForm);
                FormTools.SetControlsOnQCTestProtocolForm(tempForm, tempUdo);
            }
            catch (Exception er)
            {
                // Load errors are only shown on the status bar and registered; the event is not
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx equals the type named in the EnableEvent
        /// attribute, and declines events from every other form.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl");
        }
    }
}
