/*
 * Runs the inspection reading document logic around the add, update, delete and load events of its
 * form. Each Before handler for add, update and delete stores the current form and a new document
 * in TemporaryForm and TemporaryUdo, freezes the form and loads the form's values into the
 * document. The matching After handler reuses those shared fields, passes ActionSuccess to the
 * document, then unfreezes and releases the stored form. A Before call must therefore run before
 * its After call on the same instance. Load uses local variables instead, and HandleEvent limits
 * handling to forms of the inspection reading type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.Models.Utility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent(PF_UDO_Objects.DORBEFEN_InspRead)]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field so that OnFormDataAddAfter can unfreeze and release the
            // same object.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument(PF_UDO_Objects.DORBEFEN_InspRead, ObjectTypes.InspectionReading);
            try
            {
                // When this block succeeds the form stays frozen; the freeze is lifted in the
                // finally block of OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception e)
            {
                // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                // ...) cancels the add with the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors are registered and shown rather than rethrown, so the finally block always
            // unfreezes and releases the form.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, displayError: true, e);
            }
            finally
            {
                // This ends the freeze that OnFormDataAddBefore started.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This follows the add pattern: the form and document are stored for
            // OnFormDataUpdateAfter, which unfreezes and releases the form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument(PF_UDO_Objects.DORBEFEN_InspRead, ObjectTypes.InspectionReading);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the reload, user data source "Load" is set to "3". If it cannot be
                // fetched, the catch block creates it as a short number of length 5 and sets the
                // same value.
                var df = TemporaryForm.DataSources;
                var udss = df.UserDataSources;
                try
                {
                    var udso = udss.Item("Load");
                    try
                    {
                        udso.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(udso);
                    }
                }
                catch
                {
                    // This is reached when Item or the ValueEx assignment throws for any reason,
                    // because the catch is bare.
                    SAPbouiCOM.UserDataSource uds = udss.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        uds.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                    }
                }
                finally
                {
                    // These release the collection wrappers whichever branch ran.
                    Memory.ReleaseComObject(udss);
                    Memory.ReleaseComObject(df);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, displayError: true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument(PF_UDO_Objects.DORBEFEN_InspRead, ObjectTypes.InspectionReading);
            // The cancelled flag decides who releases the form. Only a cancelled delete releases
            // it here; otherwise it is left for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with the document's
                // ErrorDescription as the message.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                    cancelled = true;
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
                cancelled = true;
            }
            finally
            {
                // Unlike add and update, the freeze is lifted at once, even when the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, displayError: true, e);
            }
            finally
            {
                // The form released here is the one stored by OnFormDataDeleteBefore when the
                // delete was not cancelled.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Load uses locals rather than the shared fields because no later handler reads them.
            IInspectionReading udo = UdoFactoryClass.CreateDocument(PF_UDO_Objects.DORBEFEN_InspRead, ObjectTypes.InspectionReading);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // document is written back to the form.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, displayError: true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only events whose FormTypeEx equals the inspection reading object code are handled
            // by this class.
            return businessObjectInfo.FormTypeEx == PF_UDO_Objects.DORBEFEN_InspRead;
        }
    }
}
