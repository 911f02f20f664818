/*
 * Handles data events for forms of type DORBEFEN_TestPrp by copying the form into a new
 * ITestProperty bean from UdoFactoryClass. That bean then checks or reloads the form. Before-add,
 * before-update and before-delete handlers cancel the event through SetBubbleEvent(false) with a
 * translated message when the bean rejects the data or an exception occurs. The update handlers
 * share the form and bean between the before and after events. After-add and an allowed delete
 * blank four user data sources. Each handler freezes the form while working and unfreezes it
 * afterwards; all but the update pair release the COM objects they obtained.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        /// <summary>
        /// The bean reads the form with LoadFromForm, and LoadToFormBeforeAdd then decides whether
        /// the add may go on. A false result cancels the add, and the message carries the bean's
        /// ErrorDescription. The finally block unfreezes and releases the form whether the add goes
        /// on, is cancelled or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The same object is used as ITestProperty for ErrorDescription and as UIUDOBean
                // for the form transfer, so the factory result must implement both.
                ITestProperty tempUdo = (dynamic)(UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrp));

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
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
                tempForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Runs after the add and blanks the TsGrCodDs, TsGrNamDs, TsGrRmkDs and TsPrUseDs user
        /// data sources. This handler has no catch, so an exception still unfreezes and releases
        /// everything but then propagates.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            var dataSource = tempForm.DataSources;
            var uds = dataSource.UserDataSources;
            var tsgrcod = uds.Item("TsGrCodDs");
            var tsgrnam = uds.Item("TsGrNamDs");
            var tsgrrmk = uds.Item("TsGrRmkDs");
            var tsprUse = uds.Item("TsPrUseDs");
            try
            {
                tempForm.Freeze(true);
                tsgrcod.ValueEx = "";
                tsgrnam.ValueEx = "";
                tsgrrmk.ValueEx = "";
                tsprUse.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);

                // Releases follow the reverse of retrieval order: the four items first, then the
                // collection, the DataSources object and finally the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsprUse);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrrmk);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrnam);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrcod);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and bean go into class fields rather than locals because
                // OnFormDataUpdateAfter reuses them; the form stays frozen until that handler
                // unfreezes it, unless the update is cancelled here, and it is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
               
                // A new bean is created on every update, replacing whatever the field held from an
                // earlier one.
                tempUdo = (dynamic)(UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrp));
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The null check covers an exception raised before the field is first assigned.
                // After earlier updates the field may still hold an older form.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Depends on the tempForm and tempUdo fields set by OnFormDataUpdateBefore, and writes the
        /// bean back with LoadToForm before unfreezing. Failures are shown on the status bar and do
        /// not call SetBubbleEvent. The form field is not released here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            
        }

       
        /// <summary>
        /// CanDelete on the loaded bean decides whether the delete may proceed. When it may, the
        /// same four user data sources as after an add are blanked before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = (dynamic)(UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrp));
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning here still runs the outer finally, so the form is unfrozen and
                    // released on the refusal path too.
                    return;
                }
                else
                {
                    var dataSource = tempForm.DataSources;
                    var uds = dataSource.UserDataSources;
                    var tsgrcod = uds.Item("TsGrCodDs");
                    var tsgrnam = uds.Item("TsGrNamDs");
                    var tsgrrmk = uds.Item("TsGrRmkDs");
                    var tsprUse = uds.Item("TsPrUseDs");

                    // The inner finally releases the data source objects even if setting a value
                    // throws. The outer catch then cancels the delete.
                    try
                    {
                        tsgrcod.ValueEx = "";
                        tsgrnam.ValueEx = "";
                        tsgrrmk.ValueEx = "";
                        tsprUse.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsprUse);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrrmk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrnam);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsgrcod);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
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

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// After a record loads, the bean is filled from the form and LoadToFormAfterLoad adjusts
        /// the form. A form in view mode keeps that mode; any other mode, for example update mode,
        /// is set to OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = (dynamic)(UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrp));
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                // Load errors are only reported and registered, because this after-event handler
                // has nothing to cancel.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }




        /// <summary>
        /// The comparison with == is exact and case-sensitive, so a form type that differs only in
        /// case is not handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_TestPrp reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }


    }
}
