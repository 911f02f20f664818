/*
 * Handles data events of the item group form. Before an add or update, it builds an item group
 * document from the factory, fills it from the active form, and lets the document validate and
 * write back to the form. The result decides whether the event is allowed to go on. Before a
 * delete it asks the document whether it may be removed. After a load it pushes document data back
 * to the form. HandleEvent limits all of this to one form type, and every handler freezes the
 * active form while it works.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The same form type string is matched exactly in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form redrawing while many fields are read and written;
                    // the finally block undoes it.
                    f.Freeze(true);
                    var o = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                    (o as API.Core.UIUDOBean).LoadFromForm(f, true);
                    // A false result cancels the add and shows the document's ErrorDescription. A
                    // true result lets it proceed.
                    if (!(o as API.Core.UIUDOBean).LoadToFormBeforeAdd(f))
                        SetBubbleEvent(false, o.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Any exception from building, loading or validating the document becomes a
                    // cancelled add with the exception text, so a failure never lets the add
                    // through.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable even when validation throws.
                    // Without it the form would stay frozen.
                    f.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only failures outside the inner try reach here, such as reading ActiveForm or
                // unfreezing. These are passed on to the caller.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the GroupName user data source once the add has completed.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    f.Freeze(true);
                    var o = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                    (o as API.Core.UIUDOBean).LoadFromForm(f, true);
                    // Same flow as the add case, but the document uses its update-specific
                    // write-back.
                    if (!(o as API.Core.UIUDOBean).LoadToFormBeforeUpdate(f))
                        SetBubbleEvent(false, o.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike the other handlers, the document is created outside the inner try, so a
                // factory failure is rethrown instead of cancelling the delete.
                var o = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                try
                {
                    f.Freeze(true);
                    (o as API.Core.UIUDOBean).LoadFromForm(f);
                    // When deletion is refused, a status bar message is shown first, then the
                    // delete is cancelled with the document's error text.
                    if (!o.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, o.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    f.Freeze(true);
                    var o = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                    (o as API.Core.UIUDOBean).LoadFromForm(f);                    
                    (o as API.Core.UIUDOBean).LoadToFormAfterLoad(f);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly "DORBEFEN_OIGroup" reach the handlers; the
                // comparison is case-sensitive, so any other casing is ignored.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
