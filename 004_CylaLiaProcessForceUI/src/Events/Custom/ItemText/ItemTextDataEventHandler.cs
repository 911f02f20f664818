/*
 * Runs the item text form's data events for forms of type "DORBEFEN_IText" inside the SAP Business
 * One UI. Each handler creates a new item text document through UdoFactoryClass, fills it from the
 * form, or writes it back to the form, or both. No state is kept between events. The add, update
 * and delete "before" handlers cancel the action by calling SetBubbleEvent(false, message) when a
 * check fails. Most handlers freeze the form while they work and unfreeze it in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// This form type string must match the one tested in HandleEvent, or events are enabled but
    /// filtered out (or the reverse).
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    [Log]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than looking it up by businessObjectInfo.FormUID, as
            // OnFormDataUpdateAfter does.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A fresh object per event, so validation sees only what LoadFromForm reads from
                // the current form.
                IItemText s = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;

                (s as UIUDOBean).LoadFromForm(form);
                // A false result rejects the add, and the object's ErrorDescription travels with
                // the veto as the message shown to the user.
                if (!(s as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, s.ErrorDescription);
                    return;
                }
                else
                {
                    this.SetBubbleEvent(true);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                // Runs after either return and after a caught exception, so the form is not left
                // frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears GroupName once the add has succeeded. Item throws if the form has no such
            // user data source.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText s = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;

                (s as UIUDOBean).LoadFromForm(form);
                // Same flow as the add check, but through LoadToFormBeforeUpdate.
                if (!(s as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, s.ErrorDescription);
                    return;
                }
                else
                {
                    this.SetBubbleEvent(true);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the form that raised the event, found by its FormUID.
            Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemText s = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                (s as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when "Load" does not exist yet. The catch then creates it (short
                    // number, size 5) and sets the same value, so both paths end with "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // There is no catch here, so an exception reaches the caller after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so a factory failure is not handled by this method's catch.
            IItemText s = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
            try
            {
                form.Freeze(true);
                (s as UIUDOBean).LoadFromForm(form);
                // When CanDelete passes, this method never calls SetBubbleEvent.
                if (!s.CanDelete())
                {
                    // Passes a message key, not literal text.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, s.ErrorDescription);
                }

            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText s = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                (s as UIUDOBean).LoadFromForm(form);
                (s as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_IText" reach the handlers, matching the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
