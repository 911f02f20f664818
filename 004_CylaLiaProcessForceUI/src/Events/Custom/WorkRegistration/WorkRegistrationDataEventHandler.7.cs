/*
 * Validates and refreshes work registration forms around SAP Business One data events. Before add,
 * update and delete, each handler gets a new work registration object from the factory, loads it
 * from the form and lets it check or adjust the form. On failure it shows a status bar message and
 * sets the bubble event to false. The update spans two events: the before handler stores the form
 * and object in shared fields, and the after handler reuses them to refill the form. After a
 * record loads, the object refills the form and the mode is reset.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {
        }

        /// <summary>
        /// The form is frozen while the object reads it and LoadToFormBeforeAdd runs. A false
        /// result or any exception shows the add error and sets the bubble event to false so the
        /// add does not go ahead. The finally block always unfreezes the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { document.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// There is no finally here. On success the form stays frozen, and tempForm and tempUdo
        /// keep this update's form and object. OnFormDataUpdateAfter must then run to unfreeze the
        /// form and refill it from that object.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding fails if a source named Load already exists on the form, for example from
                // an earlier update. The empty catch lets the refill go on anyway.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            // Refills the form from the object built in the before handler and ends the freeze
            // that began there. An exception here only shows a message.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
            }
            try
            {
                // Set only after LoadToForm has run. The empty catch ignores a failure, such as
                // the Load source being absent.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                // Deletion proceeds only when CanDelete on the object loaded from the form returns
                // true. Otherwise its ErrorDescription is shown and the bubble event is set to
                // false.
                if (!document.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { document.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                IWorkRegistration document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                // A form in view mode is left as it is. Any other mode becomes OK after the
                // refill, so the freshly loaded record is not shown as changed.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An ordinal, case-sensitive match against the same type string given in EnableEvent,
            // so these handlers skip every other form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
