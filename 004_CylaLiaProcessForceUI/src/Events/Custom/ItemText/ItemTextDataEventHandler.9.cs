/*
 * Handles data events for the item-text form, checking and refreshing it through a new item-text
 * object created for each event. Before add and update, the handlers copy the form into that
 * object and let it check and write back to the form, calling SetBubbleEvent with false and the
 * object's error text or an exception message when this fails. Before delete, the object is asked
 * whether it may be removed. After load and after update, the form is refilled from a new object,
 * and after add the GroupName user data source is cleared. Each handler that freezes the form
 * unfreezes it in a finally block, and HandleEvent limits all of this to forms of type
 * DORBEFEN_IText.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {

        }

        /// <summary>
        /// A new object is created on every call, so no item-text state carries over between
        /// events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // The as casts give null for an object of another type, and the next call then
                    // throws a NullReferenceException; the inner catch turns that into a false
                    // bubble result with the exception message.
                    var objectAbstraction = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                    (objectAbstraction as UIUDOBean).LoadFromForm(oForm);
                    // LoadFromForm must run first so that LoadToFormBeforeAdd works on the values
                    // the user entered; a false result reports the object's ErrorDescription.
                    if (!(objectAbstraction as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        SetBubbleEvent(false, objectAbstraction.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent();
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form redrawing even when the check throws or
                    // returns false.
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If the active form has no GroupName user data source, Item throws and the outer
                // catch rethrows it to the caller.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    var objectAbstraction = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                    (objectAbstraction as UIUDOBean).LoadFromForm(oForm);
                    if (!(objectAbstraction as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    {
                        SetBubbleEvent(false, objectAbstraction.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent();
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is found by the event's FormUID here, while the other handlers use
            // whichever form is active.
            var objForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                objForm.Freeze(true);
                var objectAbstraction = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                (objectAbstraction as UIUDOBean).LoadToForm(objForm);
                try
                {
                    objForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {

                    // If reading Load throws, the source is added as a short number of length 5
                    // and the value is set again; an exception from Add leaves this method after
                    // the form is unfrozen.
                    objForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    objForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Created before the inner try and before Freeze, so a failure here is rethrown by
                // the outer catch instead of being reported through SetBubbleEvent.
                var objectAbstraction = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                try
                {
                    oForm.Freeze(true);
                    (objectAbstraction as UIUDOBean).LoadFromForm(oForm);
                    if (!objectAbstraction.CanDelete())
                    {
                        // The argument is a message key passed to StatusBarTools, shown before the
                        // object's own ErrorDescription is reported.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, objectAbstraction.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This line sits outside the try, so an exception while getting the active form goes
            // straight to the caller.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                var objectAbstraction = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIText) as IItemText;
                (objectAbstraction as UIUDOBean).LoadFromForm(oForm);
                (objectAbstraction as UIUDOBean).LoadToForm(oForm);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// string.Equals with one string argument is ordinal and case-sensitive, so a form type
        /// differing only in letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_IText are handled. All others are ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
