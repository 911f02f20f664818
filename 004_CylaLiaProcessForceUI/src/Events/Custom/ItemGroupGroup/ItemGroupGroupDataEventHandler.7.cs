/*
 * Handles SAP Business One form data events for one form type by creating a fresh item-group-group
 * document from the UDO factory on each event and letting it read, check or rewrite the form.
 * Before-add and before-update fill the document from the active form and cancel the save through
 * SetBubbleEvent when the document reports failure. Before-delete cancels when CanDelete returns
 * false. After-update and after-load write document data back into the form. Each handler freezes
 * the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers this handler for form type DORBEFEN_ItemGrpGrp; HandleEvent checks the same string,
    /// so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraw while the document reads and writes many controls; the
                    // finally block below unfreezes even when a step throws, so the form is not
                    // left frozen.
                    activeForm.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemGroupGroup) as IItemGroupGroup;
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(activeForm);
                    // A false result cancels the add, and the document's ErrorDescription becomes
                    // the message; a true result explicitly lets the event continue.
                    if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        this.SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking becomes a cancel carrying the
                    // exception message, so it does not escape this handler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemGroupGroup) as IItemGroupGroup;

                    (ItemGroupGroup as UIUDOBean).LoadFromForm(activeForm);
                    // Same contract as the add path, but LoadToFormBeforeUpdate does the check.
                    if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        this.SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                    }
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID rather
                // than taking whichever form is active.
                Form activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    activeForm.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(activeForm);
                    // The new document is not filled from the form first; LoadToForm runs on a
                    // freshly created one.
                    try
                    {
                        // Item throws when the form has no "Load" user data source yet, so the
                        // catch creates it as a short number of size 5 and then sets it. For
                        // example, the first update after the form opens takes the catch path, and
                        // later updates set the value directly.
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no inner catch here, so an error leaves this handler after the form
                    // is unfrozen instead of becoming a cancel.
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory error skips the
                // cancel path and reaches the outer catch, which rethrows it.
                IItemGroupGroup itemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemGroupGroup) as IItemGroupGroup;
                try
                {
                    activeForm.Freeze(true);

                    (itemGroupGroup as UIUDOBean).LoadFromForm(activeForm);
                    // Only a false result calls SetBubbleEvent; a true result leaves the event
                    // untouched, unlike the add and update paths, which set true explicitly.
                    if (!itemGroupGroup.CanDelete())
                    {
                        this.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoItemGroupGroup) as IItemGroupGroup;
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(activeForm);
                    (ItemGroupGroup as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_ItemGrpGrp are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals is an exact, case-sensitive comparison, so a form type that differs
            // only in case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
