/*
 * Handles SAP Business One data events for item text group forms by routing the form's data
 * through an item text group object from UdoFactoryClass. Before add and before update, it fills a
 * new object from the form and lets it validate and write back. A false result cancels the action
 * through SetBubbleEvent, using the object's ErrorDescription. Before delete, it cancels when
 * CanDelete fails. After load and after update, it refreshes the form from the object. Every
 * handler that touches a form freezes it while working and unfreezes it in a finally block.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Events are only delivered for forms of type DORBEFEN_ItemTxtGrp. HandleEvent checks that same
    /// type again.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        #region Constructors
        public ItemTextGroupDataEventHandler() { }
        #endregion

        #region Events
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form rather than the form named by businessObjectInfo, unlike
                // OnFormDataUpdateAfter, which looks the form up by FormUID.
                Form sboForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops repainting while fields are copied; the finally block below
                    // unfreezes the form even when loading or validation throws.
                    sboForm.Freeze(true);
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(sboForm);

                    // A false return cancels the add and shows the object's ErrorDescription; only
                    // a true return lets the add go ahead.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(sboForm))
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {
                    // Any exception from the factory, the load or the validation also cancels the
                    // add, with the exception message, instead of propagating.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    sboForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // Reached only when reading the active form fails, before any freeze; the
                // exception is rethrown unchanged.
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
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sboForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sboForm.Freeze(true);
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(sboForm);

                    // Same pattern as the add path, but using the object's update check; a false
                    // return blocks the update with ErrorDescription.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(sboForm))
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    sboForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SBO_Form;
            try
            {
                // The form is looked up from the event's FormUID, so this handler works on the
                // form that raised the event, whether or not it is active.
                SBO_Form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    SBO_Form.Freeze(true);

                    // Unlike the other handlers, nothing is read from the form first; a fresh
                    // object is written straight to the form.
                    IItemTextGroup header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;
                    (header as UIUDOBean).LoadToForm(SBO_Form);
                    try
                    {
                        // The user data source "Load" may not exist yet; if Item throws, the catch
                        // creates it as a short number of length 5, then sets the same value.
                        SBO_Form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        SBO_Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        SBO_Form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no inner catch here, so any failure reaches the caller instead of
                    // cancelling the event.
                    SBO_Form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sboForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created outside the inner try, so a factory failure is rethrown
                // rather than cancelling the delete.
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;
                try
                {
                    sboForm.Freeze(true);
                    (itemTextGroup as UIUDOBean).LoadFromForm(sboForm);
                    // Only a failed CanDelete cancels; no SetBubbleEvent(true) is called, so
                    // otherwise the bubble state is left as the base class has it.
                    if (!itemTextGroup.CanDelete())
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    sboForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sboForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sboForm.Freeze(true);
                    // Reads the loaded record into the object, then writes it back, so the form
                    // shows whatever the object's LoadToForm produces.
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(sboForm);
                    (itemTextGroup as UIUDOBean).LoadToForm(sboForm);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    sboForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // string.Equals is an ordinal, case-sensitive comparison; a null FormTypeEx throws
                // NullReferenceException, which is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        #endregion
    }
}
