/*
 * Validates and refreshes the user-defined object forms of type "DORBEFEN_ItemGrpGrp" during their
 * add, update, delete and load data events. Each handler creates a fresh ItemGroupGroup bean
 * through the UDO factory, so nothing carries over between events. The add, update and delete
 * handlers run before the change: they copy the form into the bean and cancel the event with the
 * bean's ErrorDescription when its check fails. The after-update and after-load handlers push bean
 * data back into the form. Handlers that touch the form freeze it while working and unfreeze it in
 * a finally block.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The attribute's form type string must match the one tested in HandleEvent, or the handler is
    /// registered for forms it then ignores.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form rather than businessObjectInfo.FormUID, so it relies on
                // the form raising the event being the active one.
                Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the bean reads and writes fields; the finally
                    // block unfreezes the form even when the bean throws.
                    tmpForm.Freeze(true);
                    API.Documents.ItemGroupGroup.IItemGroupGroup itemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(tmpForm);
                    // A false return from LoadToFormBeforeAdd cancels the add and shows the bean's
                    // error description; true lets the add go on.
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(tmpForm))
                    {
                        SetBubbleEvent(false,(itemGroupGroup as IUDOBean).ErrorDescription);
                       
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // Errors from the bean cancel the add with the exception message instead of
                    // propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    tmpForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
           
        }
        /// <summary>
        /// Does nothing on add-after; the empty try only rethrows.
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
                Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    tmpForm.Freeze(true);
                    API.Documents.ItemGroupGroup.IItemGroupGroup itemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(tmpForm);
                    // Same pattern as before-add, but the bean's update check decides whether the
                    // update may proceed.
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        SetBubbleEvent(false, (itemGroupGroup as IUDOBean).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    tmpForm.Freeze(false);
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
                // Unlike the other handlers, finds the form by the event's FormUID instead of
                // taking the active form.
                Form tmpForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // This handler has no catch for bean errors, so a failure in LoadToForm
                    // propagates to the caller instead of cancelling through SetBubbleEvent.
                    tmpForm.Freeze(true);
                    (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup as UIUDOBean).LoadToForm(tmpForm);
                    try
                    {
                        // Sets the "Load" user data source to "4". If it does not exist yet, Item
                        // throws, and the catch creates it as a short number of size 5 and then
                        // sets it.
                        tmpForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        tmpForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        tmpForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    tmpForm.Freeze(false);
                }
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
                Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.ItemGroupGroup.IItemGroupGroup itemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                try
                {
                    tmpForm.Freeze(true);
                    (itemGroupGroup as UIUDOBean).LoadFromForm(tmpForm);
                    // Only a refused delete calls SetBubbleEvent; when CanDelete is true the
                    // bubble state is left untouched.
                    if(!(itemGroupGroup as IUDOBean).CanDelete())
                    {
                        SetBubbleEvent(false, (itemGroupGroup as IUDOBean).ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    tmpForm.Freeze(false);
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
                // Reads the freshly loaded form into the bean and writes the bean straight back,
                // so the form shows what the bean derives from the loaded record.
                Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    tmpForm.Freeze(true);
                    API.Documents.ItemGroupGroup.IItemGroupGroup itemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(tmpForm);
                    (itemGroupGroup as UIUDOBean).LoadToForm(tmpForm);
                }
                catch (Exception e)
                {
                    // Load errors are reported through SetBubbleEvent with the exception message,
                    // as in the before-events.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    tmpForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_ItemGrpGrp" exactly, compared ordinally
            // and case-sensitively, are handled; every other form is ignored.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp"));
        }
    }
}
