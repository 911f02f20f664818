/*
 * Runs business checks for the operation property form when its data is added, updated, deleted or
 * loaded. Each active handler gets a new bean from the factory, fills it from the form, and then
 * either lets the bean decide through SetBubbleEvent whether the action goes ahead, or uses it to
 * adjust the form after loading. HandleEvent limits all of this to forms whose FormTypeEx matches.
 * Nothing is kept between events, because every bean is local to one call.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Keeps PostSharp logging off the empty constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public OperationPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Creating and filling the bean happen outside the inner try. A failure there,
                // including a null from the as-cast, goes to the caller instead of the status bar.
                IOperationProperty uniPropDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationPropBean) as IOperationProperty;
                (uniPropDoc as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The add proceeds only if the bean returns true. An exception here shows a
                    // status bar message and cancels the add.
                    SetBubbleEvent((uniPropDoc as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so this outer catch
                // changes nothing.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add; the empty try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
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
                Form form = businessObjectInfo.CurrentForm;
                // As with add, a failure while building or filling the bean escapes the inner try
                // and is rethrown to the caller.
                IOperationProperty uniPropDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationPropBean) as IOperationProperty;
                (uniPropDoc as UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same rule as for add: the update goes ahead only if the bean returns true,
                    // and errors appear in the status bar and cancel the update.
                    SetBubbleEvent((uniPropDoc as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and update, this reads the application's active form rather than
                // businessObjectInfo.CurrentForm, and it uses the factory result without a cast.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationProperty uniPropDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationPropBean);
                try
                {
                    // Freezing stops the form from redrawing while the bean reads it. The finally
                    // block unfreezes it even if loading or CanDelete throws.
                    form.Freeze(true);
                    (uniPropDoc as UIUDOBean).LoadFromForm(form);
                    // If CanDelete returns false, the bean's ErrorDescription becomes the message
                    // and the delete is cancelled. Otherwise the bubble event is left as it is.
                    if (!uniPropDoc.CanDelete())
                        SetBubbleEvent(false, uniPropDoc.ErrorDescription);
                }
                catch (Exception ex)
                {

                    // The exception text goes to SetBubbleEvent without a translated prefix,
                    // unlike the add and update handlers.
                    SetBubbleEvent(false, ex.Message);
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
                Form form = businessObjectInfo.CurrentForm;
                // The bean is filled from the form and then written back to it, so the loaded
                // record passes through the bean's own form logic.
                IOperationProperty uniPropDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationPropBean) as IOperationProperty;
                (uniPropDoc as UIUDOBean).LoadFromForm(form);
                (uniPropDoc as UIUDOBean).LoadToForm(form);
                // Forms in view mode are left untouched. Any other mode is set to OK, and
                // oprCodBox is then made editable only when CanDelete is true. For example, a
                // record that cannot be deleted has its code box locked.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!uniPropDoc.CanDelete())
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The match is exact and case-sensitive; any other form type returns false and is
                // not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
