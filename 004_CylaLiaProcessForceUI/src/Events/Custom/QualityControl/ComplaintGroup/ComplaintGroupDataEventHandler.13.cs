/*
 * Handles SAP Business One data events for complaint group forms, which HandleEvent picks out by
 * their form type. The add, delete and load handlers each build a fresh complaint group bean from
 * the factory and fill it from the form. Each then runs one check or refresh: before-add,
 * can-delete or after-load. A failed check or an exception cancels the event through
 * SetBubbleEvent(false). Updates are split across two events: the before handler stores the form
 * and bean in tempForm and tempUdo, and the after handler writes the bean back and releases the
 * form, so both must run in that order on the same instance.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using System;
using System.Windows.Forms;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    internal partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler()
        {
        }
        /// <summary>
        /// Checks a new complaint group before it is saved, with the form frozen while the bean
        /// reads it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form simpleInterface = businessObjectInfo.CurrentForm;
                try
                {
                    simpleInterface.Freeze(true);
                    // An empty string and PF_QLCP give a new bean of the complaint group type,
                    // used only for this one check.
                    CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup udo = (IComplaintGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_QLCP);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(simpleInterface, true);
                    // LoadToFormBeforeAdd returns false when the bean rejects the data. The bean's
                    // ErrorDescription becomes part of the translated message, and the add is
                    // cancelled.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(simpleInterface))
                    {
                        SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // An exception also cancels the add, so a record that was only partly checked
                    // is not saved. The error is then registered.
                    SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError((e.Message), true, e);
                }
                finally
                {
                    // Runs on every path, so the form never stays frozen and its COM reference is
                    // always released.
                    simpleInterface.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(simpleInterface);
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace. Only failures outside the inner try
                // reach this point, such as reading CurrentForm.
                throw;
            }
        }
        /// <summary>
        /// After a successful add, turns the CustCbx, SuppCbx and IntCbx items back on. There is no
        /// inner catch, so an error still unfreezes and releases the form before it propagates.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form simpleInterface = businessObjectInfo.CurrentForm;
                try
                {
                    simpleInterface.Freeze(true);
                    simpleInterface.Items.Item("CustCbx").Enabled = true;
                    simpleInterface.Items.Item("SuppCbx").Enabled = true;
                    simpleInterface.Items.Item("IntCbx").Enabled = true;
                }
                finally
                {
                    simpleInterface.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(simpleInterface);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // The form and bean are kept in fields because OnFormDataUpdateAfter reuses
                    // them; this handler does not freeze the form and releases it only when the update
                    // is cancelled, so otherwise it stays live until the after event.
                    tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_QLCP);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    // LoadToFormBeforeUpdate returning false cancels the update and shows the
                    // bean's error description.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        // The update is cancelled here, so the form is released at this point. On
                        // success it is left to OnFormDataUpdateAfter.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    }

                }
            }
            catch (Exception e)
            {
                SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // If the exception happens before tempForm is assigned, this releases whatever the
                // field held before.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError((e.Message), true, e);
            }
        }
        /// <summary>
        /// Uses tempForm and tempUdo as set by OnFormDataUpdateBefore. LoadToForm writes the bean's
        /// data back into the form after the update is committed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) is called on both paths so the form is unfrozen whatever happens.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // An error here is only shown in the status bar and registered, because this
                // handler does not call SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError((e.Message), true, e);
            }
            finally
            {
                // This release pairs with the success path of OnFormDataUpdateBefore, which kept
                // the form open.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Blocks deletion when the bean built from the form says the complaint group cannot be
        /// deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form simpleInterface = businessObjectInfo.CurrentForm;
                try
                {
                    simpleInterface.Freeze(true);

                    CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup udo = (IComplaintGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_QLCP);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(simpleInterface, true);
                    if (!(udo).CanDelete())
                    {
                        // This message carries no error detail. The delete is simply refused.
                        SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception e)
                {
                    // An exception during the check also cancels the delete.
                    SetBubbleEvent((false), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError((e.Message), true, e);
                }
                finally
                {
                    simpleInterface.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(simpleInterface);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Refreshes the form from a bean after a record is loaded, with the form frozen during the
        /// work.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form simpleInterface = businessObjectInfo.CurrentForm;
                try
                {
                    simpleInterface.Freeze(true);

                    CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup udo = (IComplaintGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_QLCP);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(simpleInterface, true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(simpleInterface);
                    // View mode is left as it is. Any other mode is set to OK mode, so values
                    // written during the refresh do not leave the form marked as changed.
                    if (simpleInterface.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        simpleInterface.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    // Load errors are shown in the status bar and registered, but SetBubbleEvent
                    // is not called.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError((e.Message), true, e);
                }
                finally
                {
                    simpleInterface.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(simpleInterface);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on FormTypeEx decides whether the handlers above run
            // for a form.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp");
        }
    }
}
