/*
 * Handles data events for forms of type "DORBEFEN_OIGroup" by routing the add, update, delete and
 * load of an item-group record through a freshly created item-group bean. Each handler freezes the
 * active form, copies its contents into the bean, and lets the bean check or write back to the
 * form. Outcomes go to SetBubbleEvent, which receives the bean's ErrorDescription or the exception
 * message on failure. No state is kept between events, because every call builds its own bean.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemGroup;
    using SAPbouiCOM;

    /// <summary>
    /// The same key is tested against FormTypeEx in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read once, so Freeze(true) and Freeze(false) act on the same form
                // even if another form becomes active meanwhile.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // Both casts use "as", so a factory result of another type makes the next call
                    // throw NullReferenceException, which the inner catch turns into a false
                    // bubble value.
                    var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form, true);

                    // SetBubbleEvent receives false and the bean's ErrorDescription when the check
                    // fails; only a true result passes true.
                    if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, (bean as IUDOBean).ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Exceptions from the factory, LoadFromForm or the check become a false bubble
                    // value instead of escaping.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on success and failure, so the form is unfrozen after every attempt.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only errors outside the inner try reach here, such as reading ActiveForm or
                // Freeze(false) throwing; they are rethrown with their stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Resets the active form's "GroupName" user data source to an empty string; a
                // missing item throws and is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form, true);

                    // Same flow as the add check, but validation uses LoadToFormBeforeUpdate.
                    if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, (bean as IUDOBean).ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The body is empty, so update-after events have no effect here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the form lookup and bean creation sit outside the try, so
            // exceptions here propagate instead of becoming a false bubble value.
            var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtItemGroup) as IItemGroup;
            try
            {
                // LoadFromForm is called here without the second argument that the add and update
                // checks pass as true.
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form);

                // When CanDelete is false, a status-bar message is shown and the event gets false;
                // when it is true, no bubble value is set here.
                if (!(bean as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, (bean as IUDOBean).ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // The bean reads the form and then writes back through LoadToFormAfterLoad.
                    // Nothing is checked, so only an exception produces a bubble value.
                    var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form);
                    (bean as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_OIGroup" are handled; the comparison
            // is ordinal and case-sensitive, so any other form type is ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
