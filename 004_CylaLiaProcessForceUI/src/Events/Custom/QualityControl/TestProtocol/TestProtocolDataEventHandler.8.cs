/*
 * Handles data events of test protocol forms (type DORBEFEN_TestPrcl). Before an add, update or
 * delete, each handler builds a fresh test protocol object from the form through UdoFactoryClass
 * and lets it validate; a failure cancels the event with a translated message through
 * SetBubbleEvent. After a successful add, and before an approved delete, the handlers reset
 * control states and clear ten lookup user data sources; after a load they refresh modes and combo
 * boxes. Updates span two calls that share the tempForm and tempUdo fields: OnFormDataUpdateBefore
 * fills them and leaves the form frozen, and OnFormDataUpdateAfter writes the object back and
 * unfreezes.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using NLog;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.Core.Translations;
using ITestProtocol = CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol.ITestProtocol;
using TestProtocolForm = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol.TestProtocolForm;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Registered for forms of type DORBEFEN_TestPrcl through EnableEvent, and HandleEvent filters
        /// on the same type.
        /// </summary>
        public TestProtocolDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form's current values into a new test protocol object, then lets
        /// LoadToFormBeforeAdd decide. A false result cancels the add and shows the object's
        /// ErrorDescription in the add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formForAdd = null;
            formForAdd = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the object reads and writes form values; the
                // finally block unfreezes on every path, including after an exception.
                formForAdd.Freeze(true);

                // A new object is created on each call, so nothing carries over from an earlier
                // add.
                ITestProtocol udo = (ITestProtocol) UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (udo as UIUDOBean).LoadFromForm(formForAdd, true);
                if (!((udo as UIUDOBean).LoadToFormBeforeAdd(formForAdd)))
                {
                    // Passing false to SetBubbleEvent stops the add.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception er)
            {
                // An exception also cancels the add, shows its message in the same add-error text,
                // and is passed to ExceptionHandler.RegisterError.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", er.Message));
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                formForAdd.Freeze(false);
                Memory.ReleaseComObject(formForAdd);
            }
        }

        /// <summary>
        /// Runs once the add has been attempted. Only when it succeeded does it re-run
        /// TestProtocolForm.SetControlsEnabled and clear the ten lookup user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            DataSource dataSource = null;
            UserDataSources userDataSourcesForm = null;
            UserDataSource qualityGroupForm = null;
            UserDataSource qualityGroupNameForm = null;
            UserDataSource qualityOperationForm = null;
            UserDataSource qualityItemNameForm = null;
            UserDataSource qualityItemUnitForm = null;
            UserDataSource qualityResourceNameForm = null;
            UserDataSource qualityWarehouseForm = null;
            UserDataSource testTypeForm = null;
            UserDataSource testTypeNameForm = null;
            UserDataSource qualityUseForm = null;

            // These lookups run outside the try block. A missing data source ID therefore raises
            // out of the handler before the form is frozen, and the finally cleanup does not run.
            form = businessObjectInfo.CurrentForm;
            dataSource = form.DataSources;
            userDataSourcesForm = dataSource.UserDataSources;
            qualityGroupForm = userDataSourcesForm.Item("TPlGrTCDs");
            qualityGroupNameForm = userDataSourcesForm.Item("TPlGrNmDs");
            qualityOperationForm = userDataSourcesForm.Item("TplOTCDs");
            qualityItemNameForm = userDataSourcesForm.Item("TPlItNmDs");
            qualityItemUnitForm = userDataSourcesForm.Item("TPlItUmDs");
            qualityResourceNameForm = userDataSourcesForm.Item("TPlRvNmDs");
            qualityWarehouseForm = userDataSourcesForm.Item("TPlWhNmDs");
            testTypeForm = userDataSourcesForm.Item("TPlTTTCDs");
            testTypeNameForm = userDataSourcesForm.Item("TPlTTNmDs");
            qualityUseForm = userDataSourcesForm.Item("TPlUseDs");
            try
            {
                form.Freeze(true);
                // The early return still passes through the finally block, so the form is unfrozen
                // and every reference released after a failed add too.
                if (!businessObjectInfo.ActionSuccess)
                {
                    return;
                }
                TestProtocolForm.SetControlsEnabled(form);

                // Each value is cleared through ValueEx, one data source per line.
                qualityGroupForm.ValueEx = "";
                qualityGroupNameForm.ValueEx = "";
                qualityOperationForm.ValueEx = "";	
                qualityItemNameForm.ValueEx = "";
                qualityItemUnitForm.ValueEx = "";
                qualityResourceNameForm.ValueEx = "";
                qualityWarehouseForm.ValueEx = "";
                testTypeForm.ValueEx = "";
                testTypeNameForm.ValueEx = "";
                qualityUseForm.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                // References are released in reverse order of acquisition: each data source first,
                // then the collection it came from, then the form.
                Memory.ReleaseComObject(qualityUseForm);
                Memory.ReleaseComObject(testTypeNameForm);
                Memory.ReleaseComObject(testTypeForm);
                Memory.ReleaseComObject(qualityWarehouseForm);
                Memory.ReleaseComObject(qualityResourceNameForm);
                Memory.ReleaseComObject(qualityItemUnitForm);
                Memory.ReleaseComObject(qualityItemNameForm);
                Memory.ReleaseComObject(qualityOperationForm);
                Memory.ReleaseComObject(qualityGroupNameForm);
                Memory.ReleaseComObject(qualityGroupForm);
                Memory.ReleaseComObject(userDataSourcesForm);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Stores the form and a freshly loaded object in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. When LoadToFormBeforeUpdate returns true, the form stays frozen
        /// and the after handler unfreezes it. The form is only unfrozen here on a false result or
        /// an exception.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (ITestProtocol) UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The update is being cancelled at this point, so the freeze taken above is
                    // undone here instead.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update with its message and is registered. The form is
                // then unfrozen.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm from OnFormDataUpdateBefore. LoadToForm runs whether or
        /// not the update succeeded, then the freeze taken in the before handler is released.
        /// Errors from that step go to the status bar and do not stop the rest of the method.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form formForUpdate = null;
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

            // This is a second reference to the current form and it is frozen separately. Like
            // the other handlers it is passed to Memory.ReleaseComObject at the end.
            formForUpdate = businessObjectInfo.CurrentForm;
            // There is no catch here. An exception from setting Mode or enabling controls
            // propagates to the caller once the finally block has unfrozen and released the form.
            try
            {
                formForUpdate.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    // After a successful update the form is put back into OK mode.
                    formForUpdate.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Item throws when no "Load" user data source exists yet. The catch then
                        // adds it as a short number of length 5 and sets the value again, so the
                        // first successful update on a form creates it.
                        formForUpdate.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        formForUpdate.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        formForUpdate.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }

                // Runs whether or not the update succeeded, so control states follow the form's
                // mode either way.
                TestProtocolForm.SetControlsEnabled(formForUpdate);
            }
            finally
            {
                formForUpdate.Freeze(false);
                Memory.ReleaseComObject(formForUpdate);
            }
            
        }

        /// <summary>
        /// Builds the object from the form and checks CanDelete. A false result cancels the delete
        /// with a translated message. Otherwise the delete goes ahead: the handler resets control
        /// states and clears the same ten lookup user data sources as OnFormDataAddAfter. This
        /// happens in the before event, so the values are cleared even if the delete itself later
        /// fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formForDelete = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSourcesForm = null;
            SAPbouiCOM.UserDataSource qualityGroupForm = null;
            SAPbouiCOM.UserDataSource qualityGroupNameForm = null;
            SAPbouiCOM.UserDataSource qualityOperationForm = null;
            SAPbouiCOM.UserDataSource qualityItemNameForm = null;
            SAPbouiCOM.UserDataSource qualityItemUnitForm = null;
            SAPbouiCOM.UserDataSource qualityResourceNameForm = null;
            SAPbouiCOM.UserDataSource qualityWarehouseForm = null;
            SAPbouiCOM.UserDataSource testTypeForm = null;
            SAPbouiCOM.UserDataSource testTypeNameForm = null;
            SAPbouiCOM.UserDataSource qualityUseForm = null;

            formForDelete = businessObjectInfo.CurrentForm;
            try
            {
                formForDelete.Freeze(true);
             
                ITestProtocol udo = (ITestProtocol) UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (udo as UIUDOBean).LoadFromForm(formForDelete, true);

                if (!udo.CanDelete())
                {
                    // This message takes no argument, unlike the add, update and delete error
                    // messages.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Unlike in OnFormDataAddAfter, these lookups sit inside the outer try block.
                    // A missing data source ID lands in the outer catch and cancels the delete
                    // with the delete-error message.
                    dataSource = formForDelete.DataSources;
                    userDataSourcesForm = dataSource.UserDataSources;
                    qualityGroupForm = userDataSourcesForm.Item("TPlGrTCDs");
                    qualityGroupNameForm = userDataSourcesForm.Item("TPlGrNmDs");
                    qualityOperationForm = userDataSourcesForm.Item("TplOTCDs");
                    qualityItemNameForm = userDataSourcesForm.Item("TPlItNmDs");
                    qualityItemUnitForm = userDataSourcesForm.Item("TPlItUmDs");
                    qualityResourceNameForm = userDataSourcesForm.Item("TPlRvNmDs");
                    qualityWarehouseForm = userDataSourcesForm.Item("TPlWhNmDs");
                    testTypeForm = userDataSourcesForm.Item("TPlTTTCDs");
                    testTypeNameForm = userDataSourcesForm.Item("TPlTTNmDs");
                    qualityUseForm = userDataSourcesForm.Item("TPlUseDs");

                    try
                    {
                        TestProtocolForm.SetControlsEnabled(formForDelete);

                        qualityGroupForm.ValueEx = "";
                        qualityGroupNameForm.ValueEx = "";
                        qualityOperationForm.ValueEx = "";
                        qualityItemNameForm.ValueEx = "";
                        qualityItemUnitForm.ValueEx = "";
                        qualityResourceNameForm.ValueEx = "";
                        qualityWarehouseForm.ValueEx = "";
                        testTypeForm.ValueEx = "";
                        testTypeNameForm.ValueEx = "";
                        qualityUseForm.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The inner finally releases only the data source objects. The form is
                        // unfrozen and released by the outer finally block.
                        Memory.ReleaseComObject(qualityUseForm);
                        Memory.ReleaseComObject(testTypeNameForm);
                        Memory.ReleaseComObject(testTypeForm);
                        Memory.ReleaseComObject(qualityWarehouseForm);
                        Memory.ReleaseComObject(qualityResourceNameForm);
                        Memory.ReleaseComObject(qualityItemUnitForm);
                        Memory.ReleaseComObject(qualityItemNameForm);
                        Memory.ReleaseComObject(qualityOperationForm);
                        Memory.ReleaseComObject(qualityGroupNameForm);
                        Memory.ReleaseComObject(qualityGroupForm);
                        Memory.ReleaseComObject(userDataSourcesForm);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception er)
            {
                // Any other exception, including one from CanDelete or the factory, cancels the
                // delete and is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", er.Message));
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                formForDelete.Freeze(false);
                Memory.ReleaseComObject(formForDelete);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the object from the form and calls LoadToFormAfterLoad.
        /// It then sets the mode, fills two combo boxes from the loaded item and revision codes,
        /// and sets control states. Errors are only shown on the status bar and registered; nothing
        /// is cancelled here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ITestProtocol udo = (ITestProtocol) UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode stays in view mode; every other mode becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // U_ItemCode and U_RevCode come from the values LoadFromForm read. They feed the
                // operation combo "trsOprCmb", and the item code alone feeds the refers-to combo
                // "frqRefTCmb".
                QualityControlTools.SetOperationComboBox(form, "trsOprCmb", udo.U_ItemCode, udo.U_RevCode);
                QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", udo.U_ItemCode, false);

                TestProtocolForm.SetControlsEnabled(form);
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                // Unfreezing and releasing happen here even when loading failed part way.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// String == is an ordinal, case-sensitive comparison, so only an exact FormTypeEx match is
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }
}
