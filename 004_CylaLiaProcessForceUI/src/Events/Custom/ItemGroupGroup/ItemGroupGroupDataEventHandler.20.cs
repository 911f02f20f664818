/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_ItemGrpGrp" by pairing each
 * event with a new item-group-group document from the factory. Before add and update, the document
 * reads the form's values and then checks and writes them back, and a failure cancels the event
 * with the document's error message. Before delete, CanDelete can veto the removal. After update
 * and after load, the document writes its values to the form. Every handler that touches the form
 * freezes it and unfreezes it in a finally block.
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
    /// The same form type string is compared in HandleEvent, so the two must be kept identical.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() { }

        /// <summary>
        /// Returns its verdict only through SetBubbleEvent: true lets the add go ahead, false
        /// cancels it and shows the given message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing holds back redraws while values move between form and document, and
                    // the finally block below thaws the form even when a step throws.
                    form.Freeze(true);

                    IItemGroupGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dItemGroupGroup) as IItemGroupGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadFromForm must run first, or the document would check and write back
                    // empty values instead of the user's entries.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }

                catch (Exception ex)
                {
                    // Any exception from the document becomes a cancelled add with its message,
                    // instead of escaping to the caller.
                    SetBubbleEvent(false, ex.Message);
                }

                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the inner block, such as reading the active form, reach
                // here, and they are rethrown with their stack intact.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the add-before handler, but calls LoadToFormBeforeUpdate, so a false result
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);


                    IItemGroupGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dItemGroupGroup) as IItemGroupGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Finds the form by the UID carried in the event instead of taking the active
                // form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);


                try
                {
                    // This handler has no inner catch, so an exception thaws the form and then
                    // propagates, and no bubble result is set.
                    form.Freeze(true);
                    (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the "Load" source does not exist yet, so the catch
                        // creates it as a short number of size 5 and sets the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }

                finally
                {
                    form.Freeze(false);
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
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created before the form is frozen, so a factory failure skips
                // the freeze and goes to the outer catch.
                IItemGroupGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dItemGroupGroup) as IItemGroupGroup;

                try
                {
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(form);
                    // The bubble result is set only on refusal, and a passing check leaves it
                    // unchanged.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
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
                    // Reading the loaded values and writing them straight back lets the document
                    // fill in the form after a record is loaded.
                    IItemGroupGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dItemGroupGroup) as IItemGroupGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_ItemGrpGrp" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals does an ordinal, case-sensitive comparison, so a form type that
            // differs only in letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
