/*
 * Checks and refills work registration documents around SAP Business One form data events. Each
 * before handler freezes the form, gets a work registration object from the factory, reads the
 * form into it, and cancels the add, update or delete with a status bar message when the object's
 * check fails or throws. Update spans two events: the before handler keeps the form and object in
 * fields, and the after handler reuses them and ends the freeze. So the after handler depends on
 * the before handler having run first. After a load, the form is refilled from the object and its
 * mode is reset.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.WorkRegistration;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_WorkReg")]
    internal class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // If the factory result is not an IWorkRegistration, udo is null and the next
                    // call throws; the inner catch then cancels the add.
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.WorkRegistration) as IWorkRegistration;
                    udo.LoadFromForm(form);
                    // A false result means the object rejected the data; SetBubbleEvent(false)
                    // stops the add and ErrorDescription gives the reason.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on success, rejection and exception alike, so the form never stays
                    // frozen after an add.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows failures from outside the inner block, such as reading CurrentForm or
                // Freeze(false) in the finally block.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigns the fields, not locals, so OnFormDataUpdateAfter can use the same form
                // and object.
                form = businessObjectInfo.CurrentForm;
                // On success the form stays frozen until OnFormDataUpdateAfter unfreezes it.
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.WorkRegistration) as IWorkRegistration;
                udo.LoadFromForm(form);
                if (!udo.LoadToFormBeforeUpdate(form))
                {
                    // On rejection the form is unfrozen here, since the update is cancelled.
                    form.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// State shared between the update before and after handlers; it holds whatever the most
        /// recent update set.
        /// </summary>
        private Form form;
        private CylaLia.ProcessForce.API.Documents.WorkRegistration.IWorkRegistration udo;

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets the method go on if adding the "Load" source fails.
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                // Writes the object from the before handler back into the form and ends the freeze
                // started there.
                udo.LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }

            try
            {
                // Runs whether or not LoadToForm succeeded; any error from this step is ignored.
                form.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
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
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.WorkRegistration) as IWorkRegistration;
                    udo.LoadFromForm(form);
                    // Unlike add and update, delete only asks the object whether deletion is
                    // allowed and writes nothing back to the form.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    SetBubbleEvent(false);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.WorkRegistration) as IWorkRegistration;
                    udo.LoadFromForm(form);
                    // Reads the freshly loaded record into the object, then writes the object's
                    // view of it back to the form.
                    udo.LoadToForm(form);
                    // View mode is kept as it is; any other mode becomes OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown; nothing is cancelled in this after event.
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
		    // Limits these handlers to forms whose FormTypeEx is exactly "DORBEFEN_WorkReg".
		    return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
	    }
}
}
