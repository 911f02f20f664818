/*
 * Handles the client's form data events for the "DORBEFEN_ItemClass" form type by routing add,
 * update, delete and load through an item classification bean. Each handler gets a new bean from
 * UdoFactoryClass and usually copies the form's contents into it with LoadFromForm. The before-add
 * and before-update handlers then validate and call SetBubbleEvent to allow or cancel the
 * operation. The after-update and after-load handlers call LoadToForm to write back to the form.
 * The form is frozen while the bean works and unfrozen in a finally block, so an exception never
 * leaves it frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Registers the handler under the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Acts on whichever form is active when the event fires, not the form named in
            // businessObjectInfo.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add, and the bean's ErrorDescription becomes the
                // message passed to SetBubbleEvent.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the factory or the bean cancel the add instead of propagating to
                // the caller.
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears GroupName after a successful add; unlike the other handlers, this one neither
            // freezes the form nor catches exceptions.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // Same flow as the before-add handler, but using the bean's update validation.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by the event's FormUID rather than taking the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch block here, so an exception propagates after the finally block
            // unfreezes the form.
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;

                (itemClassification as UIUDOBean).LoadToForm(form);

                // If reading the "Load" user data source fails, the catch creates it as a short
                // number of size 5 and then sets it to "4".
                try
                {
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The bean is created outside the try, so a factory exception escapes without
            // cancelling the delete through SetBubbleEvent.
            IItemClassification docItemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (docItemClassification as UIUDOBean).LoadFromForm(form);
                // When deletion is refused, a status bar message is shown by resource key and the
                // delete is cancelled; when allowed, the bubble flag is left unchanged.
                if (!docItemClassification.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, docItemClassification.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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
                // Reads the form into the bean, then writes the bean back so LoadToForm refreshes
                // the form from the values just read.
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                (itemClassification as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx matches exactly; string.Equals here is a
            // case-sensitive ordinal comparison.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
