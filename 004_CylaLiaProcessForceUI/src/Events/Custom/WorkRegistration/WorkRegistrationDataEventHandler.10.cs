/*
 * Connects data events of the DORBEFEN_WorkReg form to a work registration document built by
 * UdoFactoryClass. Before add, update and delete, it copies the form into a new document and lets
 * that document check or veto the action. On failure it shows the document's ErrorDescription or
 * the exception message on the status bar and calls SetBubbleEvent(false). After load and after
 * update, the document writes its values back to the form. An update spans two events: the before
 * handler stores the form and document in the shared tempForm and tempUdo fields, and the after
 * handler reuses them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    [Log]
    internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A new document is built on every add, so no state carries over from an earlier
                // event.
                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returning false vetoes the add; the finally block still
                // unfreezes the form on every path.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                       udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These values go into shared fields rather than locals because
                // OnFormDataUpdateAfter reads them later, so this handler must run first for each
                // update.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // When the check passes, the form is left frozen on purpose; OnFormDataUpdateAfter
                // unfreezes it after reloading, so there is no finally block here.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                       tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                // If the exception came from reading CurrentForm, tempForm still holds the
                // previous update's form, or null on a first update.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A one-wide short-number user data source named Load is added, and any exception
                // from Add is swallowed, so the reload below runs whether or not the source could
                // be added.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // This is where the freeze set in OnFormDataUpdateBefore is released on success;
                // the catch releases it on failure.
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
            }

            try
            {
                // Once the reload finishes, Load is set to "2"; a failure here is ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (udo as UIUDOBean).LoadFromForm(form);

                // Only CanDelete decides whether the delete proceeds; the form is read first so
                // the document can check the record shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                                                   udo.ErrorDescription);

                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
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

                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // A form in view mode keeps that mode; any other mode is set to OK after the
                // reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly DORBEFEN_WorkReg are handled by
            // this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
