/*
 * Runs the add, update, delete and load data events for forms whose FormTypeEx is
 * "DORBEFEN_Wordbook", which HandleEvent checks. Before add, update and delete, each handler
 * builds a new Wordbook document from the factory, fills it from the form and asks it to validate.
 * On failure it shows the document's ErrorDescription, or the exception message, and cancels the
 * event with SetBubbleEvent(false). Updates span two calls. OnFormDataUpdateBefore stores the form
 * and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on
 * the before call having run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    [Log]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing holds off repainting while the document reads and writes the form; the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as UIUDOBean).LoadFromForm(form);

                // A false result means the document rejected the form data, and its
                // ErrorDescription becomes the message argument.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failure while loading the form never
                // lets the record be saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { ex.Message });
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
                // These are fields, not locals, because OnFormDataUpdateAfter writes this same
                // document back to this form. Unlike add and delete, the update path does not
                // freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { tempUdo.ErrorDescription });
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
            // If tempUdo is null, the call throws and the catch reports it. Nothing is cancelled
            // here because the update has already happened.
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
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as UIUDOBean).LoadFromForm(form);

                // Delete only asks the document whether removal is allowed; nothing is written
                // back to the form.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { udo.ErrorDescription });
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // After reloading, a form in any mode other than view is set to OK mode so the
                // loaded record shows as unchanged; view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { ex.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form type decides whether the handlers above
            // run for this event.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
