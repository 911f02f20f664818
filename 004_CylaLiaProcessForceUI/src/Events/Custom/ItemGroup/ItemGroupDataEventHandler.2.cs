/*
 * Runs checks and form updates for SAP Business One form data events on the form type
 * "DORBEFEN_OIGroup". Each handler takes the active form, builds a new item group object through
 * UdoFactoryClass, and copies the form's values into it. It then lets that object validate the
 * data or write back to the form. A failed check or an exception cancels the event through
 * SetBubbleEvent with an error text. No state is kept between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler() { }

        /// <summary>
        /// Before an add, the form values are loaded with the second argument true.
        /// LoadToFormBeforeAdd then decides the outcome: false cancels the add with the object's
        /// ErrorDescription, and true lets it continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = (Form)ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block unfreezes it even after an exception, so the form is not
                    // left frozen.
                    form.Freeze(true);
                    var iItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;

                    (iItemGroup as UIUDOBean).LoadFromForm(form, true);
                    if (!(iItemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, iItemGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception inside this block cancels the add with its message instead of
                    // leaving the handler. Failures outside it, such as getting the active form,
                    // reach the outer rethrow.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the "GroupName" user data source on the active form is reset to an
                // empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as the add check, but the result comes from
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = (Form)ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var iItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;

                    (iItemGroup as UIUDOBean).LoadFromForm(form, true);
                    if (!(iItemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, iItemGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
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

        /// <summary>
        /// The body is empty, so nothing runs after an update.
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

        /// <summary>
        /// Unlike add and update, the object is created before the form is frozen, and LoadFromForm
        /// is called without the second argument. If CanDelete returns false, a status bar message
        /// keyed by a resource id is shown and the delete is cancelled. If it returns true,
        /// SetBubbleEvent is not called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = (Form)ConnectionHolder.Application.Forms.ActiveForm;
                var iItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
                try
                {
                    form.Freeze(true);

                    (iItemGroup as UIUDOBean).LoadFromForm(form);
                    if (!iItemGroup.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, iItemGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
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

        /// <summary>
        /// After a record loads, the form values go into the object and LoadToFormAfterLoad writes
        /// its results back to the form. No success path calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = (Form)ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var iItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
                    (iItemGroup as UIUDOBean).LoadFromForm(form);
                    (iItemGroup as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only when FormTypeEx exactly matches the form type in the
                // attribute, using a case-sensitive ordinal comparison.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
