/*
 * Handles SAP Business One form data events for the test protocol form type, checking and
 * adjusting the document around add, update, delete and load. Each before-event builds a test
 * protocol UDO from the current form through UdoFactoryClass and LoadFromForm, runs a check on it,
 * and calls SetBubbleEvent(false, ...) with a translated message when the check fails or throws.
 * The after-events reset the form mode, combo boxes, enabled controls or ten user data sources.
 * Update is split across two calls that share the tempForm and tempUdo fields.
 * OnFormDataUpdateBefore fills them and leaves the form frozen on success, and
 * OnFormDataUpdateAfter writes the UDO back, unfreezes the form and releases it.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Events.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Core.Factory;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <exclude />
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        /// <exclude />
        public TestProtocolDataEventHandler()
        {
        }

        /// <exclude />
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the UDO is read from it and checked. The finally
                // block unfreezes and releases it whether the check passes, fails or throws.
                form.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoTestProtocol);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returning false stops the add, with the UDO's
                // ErrorDescription placed in the translated add-error message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((CylaLia.ProcessForce.API.Core.IUDOBean)udo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also stops the add, and is registered with ExceptionHandler as well
                // as shown in the message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

       /// <exclude />
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            DataSource dataSource = null;
            UserDataSources dataSources = null;
            UserDataSource itemGroupCode = null;
            UserDataSource itemGroupName = null;
            UserDataSource opItCode = null;
            UserDataSource itemName = null;
            UserDataSource itemUm = null;
            UserDataSource revName = null;
            UserDataSource whName = null;
            UserDataSource ttTypeCode = null;
            UserDataSource ttTypeName = null;
            UserDataSource useDs = null;
            // The ten user data sources are fetched up front so that the finally block can release
            // every one of them.
            form = businessObjectInfo.CurrentForm;
            dataSource = form.DataSources;
            dataSources = dataSource.UserDataSources;
            itemGroupCode = dataSources.Item("TPlGrTCDs");
            itemGroupName = dataSources.Item("TPlGrNmDs");
            opItCode = dataSources.Item("TplOTCDs");
            itemName = dataSources.Item("TPlItNmDs");
            itemUm = dataSources.Item("TPlItUmDs");
            revName = dataSources.Item("TPlRvNmDs");
            whName = dataSources.Item("TPlWhNmDs");
            ttTypeCode = dataSources.Item("TPlTTTCDs");
            ttTypeName = dataSources.Item("TPlTTNmDs");
            useDs = dataSources.Item("TPlUseDs");
            try
            {
                form.Freeze(true);
                // After the add, controls are re-enabled and each of the ten user data sources is
                // cleared to an empty string. Errors while doing so are swallowed by the empty
                // catch.
                TestProtocolForm.SetControlsEnabled(form);

                itemGroupCode.ValueEx = "";
                itemGroupName.ValueEx = "";
                opItCode.ValueEx = "";
                itemName.ValueEx = "";
                itemUm.ValueEx = "";
                revName.ValueEx = "";
                whName.ValueEx = "";
                ttTypeCode.ValueEx = "";
                ttTypeName.ValueEx = "";
                useDs.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                // References are released in the reverse of the order they were obtained: each
                // user data source first, then the collection, the DataSources object and finally
                // the form.
                form.Freeze(false);
                Memory.ReleaseComObject(useDs);
                Memory.ReleaseComObject(ttTypeName);
                Memory.ReleaseComObject(ttTypeCode);
                Memory.ReleaseComObject(whName);
                Memory.ReleaseComObject(revName);
                Memory.ReleaseComObject(itemUm);
                Memory.ReleaseComObject(itemName);
                Memory.ReleaseComObject(opItCode);
                Memory.ReleaseComObject(itemGroupName);
                Memory.ReleaseComObject(itemGroupCode);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

       /// <exclude />
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO are kept in the shared tempForm and tempUdo fields rather than
                // locals, because OnFormDataUpdateAfter writes this same UDO back to this same
                // form and releases it.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form is left frozen here and OnFormDataUpdateAfter unfreezes it.
                // Only the failing paths below unfreeze it at once.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoTestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate returning false stops the update, with the UDO's
                // ErrorDescription placed in the translated update-error message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the update as well, is registered, and ends the freeze set
                // above.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }

        /// <exclude />
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // tempUdo, read from the form before the update, is written back with LoadToForm.
                // The freeze left by OnFormDataUpdateBefore ends here on both the normal and the
                // error path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // In this after-event, errors are only shown on the status bar and registered;
                // SetBubbleEvent is not used.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // The form is taken again from businessObjectInfo and, like the stored form, is
            // released once this handler is done with it.
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only when the update succeeded is the form put into OK mode and the "Load" user
                // data source set to "8".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // Item throws when the form has no "Load" data source yet. The catch then adds
                    // it as a short number of size 5 and sets the value again.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }
                // Controls are re-enabled whether or not the update succeeded. This try has no
                // catch, so an exception here leaves the handler after the finally block has run.
                TestProtocolForm.SetControlsEnabled(form);
            }
            finally
            {
                form.Freeze(false);
                // Two references are released: the one just taken from businessObjectInfo and the
                // one that OnFormDataUpdateBefore stored in tempForm.
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <exclude />
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoTestProtocol);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete reports false, the delete is stopped with a translated message.
                // The return still passes through the outer finally, which unfreezes and releases
                // the form.
                if (!(udo as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // Before the delete goes ahead, the same ten user data sources as after an add are
                // cleared. Here they are fetched inside the outer try, so a failed lookup stops
                // the delete through the outer catch.
                DataSource dataSource = null;
                UserDataSources dataSources = null;
                UserDataSource itemGroupCode = null;
                UserDataSource itemGroupName = null;
                UserDataSource opItCode = null;
                UserDataSource itemName = null;
                UserDataSource itemUm = null;
                UserDataSource revName = null;
                UserDataSource whName = null;
                UserDataSource ttTypeCode = null;
                UserDataSource ttTypeName = null;
                UserDataSource useDs = null;

                dataSource = form.DataSources;
                dataSources = dataSource.UserDataSources;
                itemGroupCode = dataSources.Item("TPlGrTCDs");
                itemGroupName = dataSources.Item("TPlGrNmDs");
                opItCode = dataSources.Item("TplOTCDs");
                itemName = dataSources.Item("TPlItNmDs");
                itemUm = dataSources.Item("TPlItUmDs");
                revName = dataSources.Item("TPlRvNmDs");
                whName = dataSources.Item("TPlWhNmDs");
                ttTypeCode = dataSources.Item("TPlTTTCDs");
                ttTypeName = dataSources.Item("TPlTTNmDs");
                useDs = dataSources.Item("TPlUseDs");
                try
                {
                    
                    // No Freeze call is made because the outer block has already frozen the form.
                    // Errors while clearing are swallowed, so they do not stop the delete.
                    TestProtocolForm.SetControlsEnabled(form);

                    itemGroupCode.ValueEx = "";
                    itemGroupName.ValueEx = "";
                    opItCode.ValueEx = "";
                    itemName.ValueEx = "";
                    itemUm.ValueEx = "";
                    revName.ValueEx = "";
                    whName.ValueEx = "";
                    ttTypeCode.ValueEx = "";
                    ttTypeName.ValueEx = "";
                    useDs.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    // Only the data sources are released here; the form is released by the outer
                    // finally.
                    Memory.ReleaseComObject(useDs);
                    Memory.ReleaseComObject(ttTypeName);
                    Memory.ReleaseComObject(ttTypeCode);
                    Memory.ReleaseComObject(whName);
                    Memory.ReleaseComObject(revName);
                    Memory.ReleaseComObject(itemUm);
                    Memory.ReleaseComObject(itemName);
                    Memory.ReleaseComObject(opItCode);
                    Memory.ReleaseComObject(itemGroupName);
                    Memory.ReleaseComObject(itemGroupCode);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(dataSource);
                }

            }
            catch (Exception ex)
            {
                // Any exception in the CanDelete check or the lookups stops the delete and is
                // registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <exclude />
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoTestProtocol);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A loaded record is switched to OK mode unless the form is in view mode, which is
                // kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // The UDO read from the form above supplies the item and revision codes used to
                // fill "trsOprCmb", and the item code alone is used for "frqRefTCmb".
                QualityControlTools.SetOperationComboBox(form, "trsOprCmb", udo.U_ItemCode, udo.U_RevCode);
                QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", udo.U_ItemCode, false);
                // Control state is set after the mode and combo boxes: first in general through
                // TestProtocolForm, then from the loaded UDO through FormTools.
                TestProtocolForm.SetControlsEnabled(form);
                FormTools.SetControlsOnQCTestProtocolForm(form, udo);
            }
            catch (Exception ex)
            {
                // A load failure is only shown on the status bar and registered; this after-event
                // makes no SetBubbleEvent call.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <exclude />
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_TestPrcl" are handled, matching the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }
}
