/*
 * Runs an item group group document object against one SAP Business One form type whenever that
 * form's data is added, updated, deleted or loaded. Each handler gets a form, freezes it, creates
 * a fresh document through UdoFactoryClass, and then reads the form into the document, writes the
 * document back, or asks it a question. In the before-add, before-update and before-delete events,
 * a false result or an exception becomes SetBubbleEvent(false, message), which cancels the action
 * and passes the text on. No document state is shared between events, since each call builds its
 * own.
 */
using CylaLia.Core.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes whichever form is active when the event fires, not the form named in
                // businessObjectInfo.
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freezing stops redraws while the bean reads and writes fields, and the
                    // finally block unfreezes even when a step throws, so the form is not left
                    // frozen.
                    activeForm.Freeze(true);

                    // If the factory result is not a UIUDOBean, the as-cast yields null and the
                    // next call throws, which the catch turns into a cancelled add.
                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroupGroup) as IItemGroupGroup;

                    (itemGroupGroup as UIUDOBean).LoadFromForm(activeForm);

                    // The form is read first so the check works on the values the user entered;
                    // false cancels the add with the document's ErrorDescription, and true lets it
                    // go on.
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exception)
                {
                    // Any failure inside the inner try cancels the add and shows the exception
                    // text instead of letting the exception escape the event.
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch(Exception exception)
            {
                // Errors raised before the inner try, or by Freeze(false), are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
            }
            catch(Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    activeForm.Freeze(true);

                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroupGroup) as IItemGroupGroup;

                    (itemGroupGroup as UIUDOBean).LoadFromForm(activeForm);

                    // Follows the same read-then-check pattern as before an add, but with the
                    // update-specific check on the bean.
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks up the form by the FormUID in the
                // event info, so it does not depend on which form is active.
                var activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                // This try has no catch, so an exception from loading propagates after the form is
                // unfrozen instead of being reported through SetBubbleEvent.
                try
                {
                    activeForm.Freeze(true);

                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(activeForm);

                    try
                    {
                        // If Item throws because the "Load" source does not exist yet, the catch
                        // adds it as a short number of size 5 and sets the same value.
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
                    activeForm.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created outside the inner try, so a factory exception skips the
                // report and is rethrown by the outer catch before any freeze.
                var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroupGroup) as IItemGroupGroup;

                try
                {
                    activeForm.Freeze(true);

                    (itemGroupGroup as UIUDOBean).LoadFromForm(activeForm);

                    // Only a failed CanDelete touches the bubble flag; when deletion is allowed,
                    // no SetBubbleEvent call is made here.
                    if (!itemGroupGroup.CanDelete())
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    activeForm.Freeze(true);

                    // The bean is filled from the freshly loaded form and then written back to the
                    // same form.
                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroupGroup) as IItemGroupGroup;

                    (itemGroupGroup as UIUDOBean).LoadFromForm(activeForm);
                    (itemGroupGroup as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception exception)
                {
                    // The failure is reported through SetBubbleEvent even though the load has
                    // already happened.
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_ItemGrpGrp" are handled; the comparison is
        /// case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A null FormTypeEx throws here and is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
