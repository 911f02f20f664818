/*
 * Checks and syncs an item text group document with its SAP Business One form during add, update,
 * delete and load data events. Each handler builds a fresh document through the UDO factory and
 * copies the form's values into it. In the before-handlers, the document's own checks decide
 * whether the event may go on; a failed check or a caught exception passes its message to
 * SetBubbleEvent(false, ...). After an update, the form is refilled from a new document and a
 * "Load" user data source is set to "4". Every handler freezes the form while it works and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or any step throws, and lets it
        /// go on only when that check passes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form, whereas OnFormDataUpdateAfter looks the form up by
                // businessObjectInfo.FormUID.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The finally block below unfreezes the form on every path, including when the
                    // inner catch has cancelled the event.
                    form.Freeze(true);

                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;

                    (doc as UIUDOBean).LoadFromForm(form);

                    // LoadFromForm must run first so the document holds the form's current values
                    // before LoadToFormBeforeAdd works on them.
                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // A caught exception cancels the add and shows its message; it does not
                    // propagate.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only errors outside the inner try reach here, such as reading the active form or
                // unfreezing it, and they propagate unchanged.
                throw;
            }
        }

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

        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, with LoadToFormBeforeUpdate deciding
        /// whether the update goes on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;

                    (doc as UIUDOBean).LoadFromForm(form);

                    if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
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
                // Finds the form by the event's FormUID rather than by the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);

                    (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
                    // The first attempt reads the "Load" source and throws if the form lacks it.
                    // The catch then creates it as a short number of length 5 and sets it, so
                    // later updates on the same form take the first path.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                catch (Exception) { throw; }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Vetoes the delete only when CanDelete returns false or an exception is caught; unlike
        /// add and update, it never calls SetBubbleEvent(true).
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a failure here propagates
                // instead of cancelling the delete with a message.
                var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    if (!doc.CanDelete())
                        SetBubbleEvent(false, doc.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    // Reads the loaded form into the document and writes it straight back, so the
                    // form shows whatever LoadToForm derives from those values.
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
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
            try
            {
                // Only forms of type DORBEFEN_ItemTxtGrp are handled. This matches the EnableEvent
                // attribute on the class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
