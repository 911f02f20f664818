/*
 * Checks and syncs Wordbook data with its form when SAP Business One raises add, update, delete
 * and load data events. Each handler gets a new Wordbook object from the factory and fills it from
 * the form. Add, update and delete then run a check, while load writes the object back to the
 * form. A failed check or any exception shows a status-bar error and calls SetBubbleEvent(false),
 * which in a before event stops the action. Update spans two calls: the before handler stores the
 * form and object in tempForm and tempUdo, and the after handler reuses them, so it relies on the
 * before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;
using System;
using BoEventTypes = SAPbouiCOM.BoEventTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]

    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {

        public WordbookDataEventHandler()
         {  
            
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can always unfreeze
            // it.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redrawing while the object reads and writes form fields. The
                // finally block releases it even when a step throws.
                form.Freeze(true);
                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                ((UIUDOBean)udo).LoadFromForm(form);

               // LoadToFormBeforeAdd returns false when the data fails its pre-add rules.
               // ErrorDescription then carries the reason shown to the user.
               if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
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
                // These two values stay set after this method returns, so that
                // OnFormDataUpdateAfter can write the same object back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            {
                // Unlike the before handlers, this one does not call SetBubbleEvent(false) when it
                // catches an error. It only reports the message.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                }
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                ((UIUDOBean)udo).LoadFromForm(form);

              
                // CanDelete decides whether the record may be removed. When it returns false, the
                // deletion is blocked and the object's own error text is shown.
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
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
                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                ((UIUDOBean)udo).LoadFromForm(form);

                (udo as UIUDOBean).LoadToForm(form);

                // After loading, a form in any mode other than view is set to OK mode, so the
                // values just written back are not treated as pending edits.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// The form type must match this string exactly, including case.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_Wordbook reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }

    }
}
