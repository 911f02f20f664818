/*
 * Checks and loads data for one SAP Business One form type, the one HandleEvent matches. On add
 * and update it makes a new IOperationInOutProperty bean from the factory, fills it from the form,
 * and lets the bean's before-add or before-update call decide whether the event goes on. Any
 * exception cancels the event and shows a translated error on the status bar. Delete asks the
 * bean's CanDelete while the form is frozen. After a load, the bean writes its values back to the
 * form, and outside view mode the operation code box is editable only if the record can be
 * deleted.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Core.ORM;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Translations;
using CylaLia.Core.CrossPlatform;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.SystemCodes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class  OperationIOPropertyDataEventHandler: ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                    SAPbouiCOM.Form formRef = businessObjectInfo.CurrentForm;
                    // Each event builds its own bean, because the handler has no fields and keeps
                    // no state between events.
                    IOperationInOutProperty oip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;
                    (oip as UIUDOBean).LoadFromForm(formRef);
                    try
                    {
                        // The bean decides whether the add proceeds. If it throws, the error is
                        // shown on the status bar and the add is cancelled.
                        SetBubbleEvent((oip as UIUDOBean).LoadToFormBeforeAdd(formRef));
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Cancelling here stops the add, so nothing is saved after the bean fails.
                        SetBubbleEvent(false);
                    }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                    SAPbouiCOM.Form formRef = businessObjectInfo.CurrentForm;
                    // This follows the same steps as the add check. Only the bean call and the
                    // message key are different.
                    IOperationInOutProperty oip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;
                    (oip as UIUDOBean).LoadFromForm(formRef);
                    try
                    {
                        SetBubbleEvent((oip as UIUDOBean).LoadToFormBeforeUpdate(formRef));
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        { 
                  // Unlike the other handlers, this reads the application's active form, not
                  // businessObjectInfo.CurrentForm.
                  SAPbouiCOM.Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                  IOperationInOutProperty oip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP);
                  try
                  {
                      // The freeze sits inside try, so finally unfreezes the form even when
                      // LoadFromForm or CanDelete throws.
                      activeForm.Freeze(true);
                      (oip as UIUDOBean).LoadFromForm(activeForm);
                      if (!oip.CanDelete())
                      {
                          // The bean's ErrorDescription is shown as the reason. When CanDelete is
                          // true, the bubble decision is left as it was.
                          SetBubbleEvent(false, oip.ErrorDescription);
                      }
                  }
                  catch (Exception ex)
                  {
                      SetBubbleEvent(false, ex.Message);
                  }
                  finally
                  {
                      activeForm.Freeze(false);
                  }
            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeForm = businessObjectInfo.CurrentForm;
            IOperationInOutProperty oip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;

            (oip as UIUDOBean).LoadFromForm(activeForm);
            (oip as UIUDOBean).LoadToForm(activeForm);
            // In view mode the form's mode and item settings are left unchanged.
            if(activeForm.Mode!=BoFormMode.fm_VIEW_MODE)
            {
                // The mode is set after LoadToForm, so values written by the bean are shown in OK
                // mode.
                activeForm.Mode = BoFormMode.fm_OK_MODE;
                if(!oip.CanDelete())
                    {
                        // Both branches set the attribute, so every load resets the code box's
                        // editability instead of keeping it from the record shown before.
                        activeForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                else
                    {
                     activeForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                    
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = false;
            // Only events whose FormTypeEx exactly matches this string, case included, are
            // handled.
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";

            return result;
        }
    }
}
