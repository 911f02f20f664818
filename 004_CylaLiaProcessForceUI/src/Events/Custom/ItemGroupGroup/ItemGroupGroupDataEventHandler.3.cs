/*
 * Handles add, update, delete and load events for DORBEFEN_ItemGrpGrp forms by passing form
 * contents through an item group group document that UdoFactoryClass creates. The before-events
 * copy the form into the document with LoadFromForm and then call a check (LoadToFormBeforeAdd,
 * LoadToFormBeforeUpdate or CanDelete). If that check fails, SetBubbleEvent receives false and the
 * document's ErrorDescription. The after-events write document data back to the form with
 * LoadToForm. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Extensions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers the handler for the form type DORBEFEN_ItemGrpGrp; HandleEvent checks the same type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add, and calls SetBubbleEvent with true only when the document accepts
        /// the form contents.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Acts on the active form rather than the form named in businessObjectInfo, so it
                // assumes that form raised the event.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezes the form while the document loads from it and writes to it; the
                    // finally block always unfreezes it, even after an error.
                    form.Freeze(true);
                    var itemGrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfiItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadFromForm has to run first, so that the add check sees the values
                    // currently on the form.
                    if (!(itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemGrpGrp.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    // An exception raised during loading or checking also calls SetBubbleEvent
                    // with false, passing the exception text instead of ErrorDescription.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            catch (Exception)
            {
                // Rethrows errors raised before the inner try, such as a failure to read the
                // active form, without changing them.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same steps as the add handler, but its check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemGrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfiItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemGrpGrp.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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
        /// Runs after an update and, unlike the other handlers, finds its form by
        /// businessObjectInfo.FormUID.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);
                    // The form is not loaded into this document first, so LoadToForm gets its data
                    // only from the new document.
                    var itemGrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfiItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    try
                    {
                        // Writes "4" into the form's "Load" user data source.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch (Exception)
                    {
                        // If reading "Load" throws, the handler adds it as a short number of size
                        // 5 and then sets it, so later updates reuse it. Exceptions here are not
                        // passed to SetBubbleEvent.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so an error here is rethrown
                // instead of being reported through SetBubbleEvent.
                var itemGrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfiItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // Calls SetBubbleEvent only when CanDelete fails; a delete that is allowed
                    // makes no SetBubbleEvent call.
                    if (!itemGrpGrp.CanDelete())
                        SetBubbleEvent(false, itemGrpGrp.ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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
        /// Loads the form into a new document and writes that document straight back with
        /// LoadToForm; an exception still calls SetBubbleEvent with false.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemGrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfiItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    (itemGrpGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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
            // Compares the type exactly and case-sensitively with the string in the EnableEvent
            // attribute, so the two strings must stay the same.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
