/*
 * Handles SAP Business One data events for the form type "DORBEFEN_OIGroup" by routing add,
 * update, delete and load through an item group object built by a factory. Most handlers read the
 * active form into that object. They then either write values back to the form or ask the object
 * whether the operation may go ahead, and report the outcome through SetBubbleEvent. The form is
 * frozen while this runs and unfrozen in a finally block. HandleEvent accepts only events whose
 * FormTypeEx matches the same form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {

        public ItemGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A fresh object is built for every event, so nothing carries over between
                    // calls. It is filled from the current form contents before the check.
                    IItemGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itItemGroup) as IItemGroup;
                    (UDO as UIUDOBean).LoadFromForm(form, true);
                    // A false result passes the object's ErrorDescription along with a false
                    // bubble flag. A true result sets the flag to true explicitly.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, UDO.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking becomes a false bubble flag carrying
                    // the exception message, instead of propagating.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading or
                    // checking throws.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner block reach here, such as reading ActiveForm or
                // unfreezing. `throw;` keeps their original stack trace.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs after an add and empties the GroupName user data source on whatever form is
                // active at that moment.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itItemGroup) as IItemGroup;
                    (UDO as UIUDOBean).LoadFromForm(form, true);
                    // Mirrors the add path but uses the update check, with the same bubble and
                    // error handling.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, UDO.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created before the inner try, so a factory failure skips the
                // freeze and goes straight to the outer rethrow.
                IItemGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itItemGroup) as IItemGroup;
                try
                {
                    form.Freeze(true);
                    (UDO as UIUDOBean).LoadFromForm(form);
                    // When deletion is allowed, SetBubbleEvent is not called, so the handler adds
                    // nothing to the bubble state.
                    if (!UDO.CanDelete())
                    {
                        // A status-bar message is shown by key, and the object's own error
                        // description is also passed with the false flag.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, UDO.ErrorDescription);
                    }

                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Unlike add and update, the form is read without the extra true argument, and
                    // nothing is checked. The object only pushes after-load values back to the
                    // form.
                    IItemGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itItemGroup) as IItemGroup;
                    (UDO as UIUDOBean).LoadFromForm(form);
                    (UDO as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
            try
            {
                // The comparison is an exact, case-sensitive match. A null FormTypeEx would throw
                // and be rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
