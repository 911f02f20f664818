/*
 * Checks and refreshes Wordbook records on the DORBEFEN_Wordbook form by reacting to the form's
 * data events. Each handler gets a new Wordbook object from UdoFactoryClass and fills it from the
 * form with LoadFromForm. It then asks the object to check the data or prepare the form, or writes
 * the object back with LoadToForm. Failures show a status-bar error, and in before-events they
 * also call SetBubbleEvent(false). Only the update pair shares state: the fields tempForm and
 * tempUdo are set before the update and reused after it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {
        }

        #region FormEvents

        #region Data

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the object reads it and may write back to it. The
                // finally block unfreezes it on every path, including exceptions.
                oForm.Freeze(true);
                IWordbook tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(oForm);

                // A false result means the object rejected the form data. Its ErrorDescription
                // supplies the message, and clearing the bubble event stops the add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception is handled the same way as a failed check, so an unexpected error
                // also blocks the add instead of letting it through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
            return;
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields, not locals, because OnFormDataUpdateAfter reuses the
                // same form and object. Unlike add and delete, no freeze is applied here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Writes the object prepared in OnFormDataUpdateBefore back to the stored form. A
            // failure here only shows a message; nothing is cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { ex.Message });
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IWordbook tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(oForm);

                // Delete only asks CanDelete. Unlike add and update, it never writes to the form.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);
                IWordbook tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(oForm);
                (tempUdo as UIUDOBean).LoadToForm(oForm);

                // Writing values back with LoadToForm can switch the form into update mode.
                // Resetting it to OK mode makes a freshly loaded record look unchanged, while view
                // mode is left as it is.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported, because this after-event has no bubble event to
                // clear.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { ex.Message });
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        #endregion Data

        #endregion FormEvents

        #region Others

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Wordbook are handled; every other form type is ignored by
            // this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }

        #endregion Others
    }
}
