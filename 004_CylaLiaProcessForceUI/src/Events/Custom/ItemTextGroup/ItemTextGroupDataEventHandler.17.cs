/*
 * Handles SAP Business One data events (add, update, delete, load) for item text group forms by
 * building a fresh document object from the factory on every event. Most handlers follow one
 * pattern: freeze the form, copy its values into the document with LoadFromForm, and then validate
 * the data or write it back to the form. A failed check cancels the event through SetBubbleEvent,
 * using either the document's ErrorDescription or the exception message. No state is kept between
 * events. Each handler that freezes the form unfreezes it in a finally block, so the form is not
 * left frozen when a call fails.
 */
using System;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the active form rather than the FormUID carried in businessObjectInfo, so the
            // event's own form is assumed to be the active one.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                ((itemTextGroup as API.Core.UIUDOBean)).LoadFromForm(form);
                // A false result cancels the add and shows the document's ErrorDescription; a true
                // result lets the add go ahead.
                if (!((itemTextGroup as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                }
                else SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception raised while creating, loading or checking the document also
                // cancels the add, with the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                ((itemTextGroup as API.Core.UIUDOBean)).LoadFromForm(form);
                // Mirrors the add path but calls the update-specific check before the record is
                // written.
                if (!((itemTextGroup as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                }
                else SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by the event's FormUID. It has
            // no catch block, so an exception still unfreezes the form but then propagates to the
            // caller.
            var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                ((API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup) as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then creates it as a short number of size 5 and sets the same value, so
                    // later events find it already present.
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

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure here is neither caught nor
            // preceded by a freeze.
            var itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;

            try
            {
                form.Freeze(true);
                ((itemTextGroup as API.Core.UIUDOBean)).LoadFromForm(form);
                var canDeleteResult = itemTextGroup.CanDelete();
                // Only a false result touches the bubble flag; when deletion is allowed, the flag
                // is left as it was.
                if (!canDeleteResult)
                {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded form into the document and immediately writes it back, letting
                // the document adjust what the form shows.
                var itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                ((itemTextGroup as API.Core.UIUDOBean)).LoadFromForm(form);
                ((itemTextGroup as API.Core.UIUDOBean)).LoadToForm(form);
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

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive match on the same form type string that
            // is given to the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
