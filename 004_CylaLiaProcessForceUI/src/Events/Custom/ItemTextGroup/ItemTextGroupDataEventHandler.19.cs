/*
 * Handles data events for the item text group form. Before add, update and delete, it builds an
 * item text group document from the active form through the factory. The document then checks the
 * form, and the event is cancelled with the document's error text if the check fails. After update
 * and after load, document data is written back onto the form. Each handler freezes the form while
 * it works and unfreezes it in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.BatchNumberEvents;
using System;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Objects.SharedConnection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so keep the two values equal.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        [LogMethod]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                // The document is created with an empty key, and its content comes only from
                // LoadFromForm on the next line.
                IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                (document as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd stops the add, and the document's
                // ErrorDescription is reported as the reason.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception from the factory or the document also stops the add, and only the
                // exception's message is reported.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [LogMethod]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [LogMethod]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                (document as UIUDOBean).LoadFromForm(form);

                // This follows the same pattern as the add handler, but uses the update check on
                // the document.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
                }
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
        [LogMethod]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID instead of
            // taking the active form. There is no catch here, so an exception propagates once the
            // finally block has unfrozen the form.
            Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (document as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then adds it as a short number of size 5 and sets the value again.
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
        [LogMethod]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception from the factory here is
            // not turned into a cancelled event.
            IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called, so the delete goes
                // ahead on whatever bubble state is already in place.
                if (!(document as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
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
        [LogMethod]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The document is filled from the form and then written straight back to the same
                // form.
                IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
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
        [LogMethod]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an ordinal, case-sensitive comparison, and it throws if FormTypeEx is null.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
