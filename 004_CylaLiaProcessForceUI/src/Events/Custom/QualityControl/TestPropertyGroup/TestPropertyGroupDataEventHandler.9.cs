/*
 * Validates and refreshes the test property group form around SAP Business One data events. Before
 * an add, update or delete, a new document object is built from the form's current contents and
 * asked to validate; if it refuses or throws, the event is cancelled with a translated message.
 * After a load, the form is refreshed from a document built the same way. The update handlers
 * share state: before-update stores the form and document in fields that after-update reuses, so
 * they must run in that order on the same instance. HandleEvent limits handling to one form type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() : base() { }

        /// <summary>
        /// The form stays frozen while the document reads from and writes to it, and is unfrozen in
        /// the finally block even when validation throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new document is built for each event, so nothing carries over from earlier
                    // adds.
                    ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add, and the message carries the document's own
                    // ErrorDescription.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }                   
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, and it is logged as well as shown.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The COM reference is released only after unfreezing, because the form cannot
                    // be used once it is released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner catch reach this point, such as reading
                // CurrentForm or errors in the finally block, and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Set only in OnFormDataUpdateBefore. If the after-update handler runs first, these are
        /// null, and the resulting exception ends up as a status bar message.
        /// </summary>
        Form tempForm;
        ITestPropertyGroup tempUdo;

        /// <summary>
        /// This handler does not freeze or release the form, because the form is kept for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document captured before the update back to the form. Errors are only shown,
        /// because the update has already been saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A refusal cancels the delete with a fixed message that gives no detail from
                    // the document.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unlike the add handler, this one does not release the form's COM reference.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Forms in view mode stay as they are. Any other mode is set to OK after the
                    // load writes its values.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Matches the same form type named in the EnableEvent attribute. Any other form
                // returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
            }
            catch (Exception)
            {
                throw;
            }

        }

    }
}
