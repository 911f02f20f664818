/*
 * Validates and refreshes a Wordbook form around SAP Business One form data events, and handles
 * only forms whose FormTypeEx is "DORBEFEN_Wordbook". Each before-event builds a fresh Wordbook
 * object through UdoFactoryClass, fills it from the form and runs a check. A failed check or any
 * exception shows a status-bar error and calls SetBubbleEvent(false) to stop the add, update or
 * delete. The update pair shares the tempForm and tempUdo fields, so OnFormDataUpdateBefore must
 * run first for OnFormDataUpdateAfter to write that same object back to that same form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Read outside the try so the finally block can unfreeze the form it froze, whatever
            // happens inside.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the object reads and writes form items, and the
                // finally block releases it even after an exception.
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the add must be refused, and the reason
                // is then read from ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", tempUdo.ErrorDescription);
                    // Passing false cancels the add, so the record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reads them after
                // the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {

            }
            

        }
        /// <summary>
        /// If the before-event threw before assigning tempUdo, the field may be null or still hold
        /// an earlier object; a null cast makes the call throw, which only shows an error here,
        /// since an after-event cannot cancel anything.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
            }
                
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // Only the CanDelete result decides here, and nothing is written back to the form.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWordbook wordbook = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (wordbook as UIUDOBean).LoadFromForm(form);
                (wordbook as UIUDOBean).LoadToForm(form);
                // Setting OK mode after writing values back marks the loaded record as unchanged,
                // while a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so this handler ignores every other form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
