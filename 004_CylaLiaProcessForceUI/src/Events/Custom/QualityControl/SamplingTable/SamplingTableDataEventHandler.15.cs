/*
 * Handles SAP Business One data events for the sampling table form by passing the business rules
 * to a sampling table document built from the form. The before-add, before-delete and after-load
 * handlers each create a fresh document from the factory, copy the form into it with LoadFromForm,
 * and then ask it to validate or to write values back. Update is split across two events. The
 * before handler stores the form and document in the instance fields tempForm and tempUdo, and the
 * after handler reuses them, so both must run in that order on the same instance. Failures cancel
 * the action with a translated message and are registered with the exception handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler:ApplicationDataEvent
    {
        public SamplingTableDataEventHandler()
        {

        }

        /// <summary>
        /// Validates a new record before it is added. Setting bubble to false stops SAP Business
        /// One from adding it. When LoadToFormBeforeAdd returns true, the add goes ahead with
        /// whatever values the document wrote back into the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
              var form = businessObjectInfo.CurrentForm;
              try
              {
                  // Freezing suspends redraw while the document reads and writes form items. The
                  // finally block always unfreezes the form and releases the COM reference, even
                  // after the early return.
                  form.Freeze(true);

                  ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                  tempUdo.LoadFromForm(form);

                      if (!tempUdo.LoadToFormBeforeAdd(form))
                      {
                          SetBubbleEvent(false, Translation.GetTranslatedMessage(
                              "DORBEFEN_ProcessForceForm_AddError", new[] {tempUdo.ErrorDescription}));
                          return;
                      }
                      
              }
              catch (Exception ex)
              {
                // The exception message is inserted into the translated add error, the add is
                // cancelled, and the error is also registered with a popup.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new[]{ex.Message}));
                 ExceptionHandler.RegisterError(ex.Message, showPopUp: true, e: ex);
              }
              finally
              {
                  form.Freeze(false);
                  Memory.ReleaseComObject(form);
              }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        /// <summary>
        /// This handler does not freeze the form or release its reference. OnFormDataUpdateAfter
        /// unfreezes and releases it instead, using the tempForm and tempUdo values assigned here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_UpdateError", new[] { tempUdo.ErrorDescription }));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { ex.Message }));
                    ExceptionHandler.RegisterError(ex.Message, showPopUp: true, e: ex);
                }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    // After a successful update, the document kept from the before handler writes
                    // its state back into the same form.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen again in the catch so that a failed write-back does not
                    // leave it frozen. The COM reference is released in either case.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showPopUp: true, e: ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
              var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                try
                {
                   ISamplingTable document = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                   document.LoadFromForm(form);
                 
                   // Only a false result from CanDelete cancels the delete with a message. A true
                   // result lets the delete go ahead silently.
                   if (!document.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                   return;
                }
                catch (Exception ex)
                {
                     SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new[]{ex.Message}));
                     ExceptionHandler.RegisterError(ex.Message, showPopUp: true, e: ex);
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                    tempUdo.LoadFromForm(form);
                    tempUdo.LoadToFormAfterLoad(form);

                    // A read-only view mode is kept. Any other mode is reset to OK, so the freshly
                    // loaded record is presented as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showPopUp: true, e: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
              // Restricts this handler to forms whose FormTypeEx equals the identifier given to
              // EnableEvent. Every other form type returns false.
              return  businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
