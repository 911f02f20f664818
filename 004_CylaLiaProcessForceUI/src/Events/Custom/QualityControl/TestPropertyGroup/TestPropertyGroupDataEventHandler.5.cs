/*
 * Handles add, update, delete and load data events for the test property group UDO form. Each
 * handler gets a document from UdoFactoryClass, fills it from the form with LoadFromForm, then
 * runs a check or writes values back to the form. A failed check or an exception in a before-event
 * cancels the action through SetBubbleEvent(false, translated message). Update is split over two
 * calls: OnFormDataUpdateBefore stores the form and document in the fields tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so it depends on a before-call on the same handler
 * instance.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent(Document.TestPropertyGroup.Udo)]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when the document's LoadToFormBeforeAdd returns false, showing the
        /// document's ErrorDescription in the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form businessObjectInfoCurrentForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraw while the form is read and written; the finally block
                    // unfreezes it even when an error occurs.
                    businessObjectInfoCurrentForm.Freeze(true);
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfoCurrentForm, true);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(businessObjectInfoCurrentForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.ProcessForceForm_AddError
                            , tempUdo.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    // An exception also cancels the add, so a half-checked document is never
                    // saved, and the error is registered with ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.ProcessForceForm_AddError, ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    businessObjectInfoCurrentForm.Freeze(false);
                    // The form is released only after Freeze(false), because unfreezing needs the
                    // COM object.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessObjectInfoCurrentForm);
                }
            }
            catch (System.Exception)
            {
                // Exceptions from outside the inner block, such as reading CurrentForm, propagate
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// No work is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add, this handler neither freezes nor releases the form. It keeps both the form
        /// and the document in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form businessObjectInfoCurrentForm = businessObjectInfo.CurrentForm;
                // The form reference has to outlive this call, so it is stored rather than
                // released.
                tempForm = businessObjectInfoCurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfoCurrentForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(businessObjectInfoCurrentForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.ProcessForceForm_UpdateError
                        , tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.ProcessForceForm_UpdateError, ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Uses tempUdo and tempForm from the last OnFormDataUpdateBefore. If that call failed
        /// before setting them, the resulting exception is caught here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                // An after-event cannot cancel the update, so errors are only shown on the status
                // bar.
                StatusBarTools.DisplayErrorMessage(Translation.Constants.ProcessForceForm_UpdateError
                    , ex.Message);
            }
        }

        /// <summary>
        /// Cancels the delete when the document's CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form businessObjectInfoCurrentForm = businessObjectInfo.CurrentForm;
                try
                {
                    businessObjectInfoCurrentForm.Freeze(true);
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfoCurrentForm, true);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.QualityControl_DataCannotBeDeleted));
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Translation.Constants.ProcessForceForm_DeleteError, ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    businessObjectInfoCurrentForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes form values from the loaded data through LoadToFormAfterLoad, then sets the
        /// form mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form businessObjectInfoCurrentForm = businessObjectInfo.CurrentForm;

                try
                {
                    businessObjectInfoCurrentForm.Freeze(true);
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);

                    (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfoCurrentForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(businessObjectInfoCurrentForm);

                    // View mode is kept. Any other mode is reset to OK, because values written by
                    // LoadToFormAfterLoad can change the mode and the loaded record would then
                    // look edited.
                    if (businessObjectInfoCurrentForm.Mode != BoFormMode.fm_VIEW_MODE)
                        businessObjectInfoCurrentForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are only displayed; the load itself is not undone.
                    StatusBarTools.DisplayErrorMessage(Translation.Constants.ProcessForceForm_LoadError, ex.Message);
                }
                finally
                {
                    businessObjectInfoCurrentForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts every handler in this class to forms whose FormTypeEx equals the UDO code.
            return businessObjectInfo.FormTypeEx == Document.TestPropertyGroup.Udo;
        }
    }
}
