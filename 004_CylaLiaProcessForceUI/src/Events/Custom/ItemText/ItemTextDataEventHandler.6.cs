/*
 * Handles SAP Business One form data events (add, update, delete, load) for one custom item-text
 * form type. Most handlers create a fresh item-text document through the UDO factory and fill it
 * from the form with LoadFromForm. They then either validate it (LoadToFormBeforeAdd,
 * LoadToFormBeforeUpdate, CanDelete) or write values back with LoadToForm. The before-handlers
 * cancel the action with SetBubbleEvent(false, ...), passing the document's ErrorDescription or
 * the caught exception's message. HandleEvent limits all of this to a single form type.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.QueryManager;
using CylaLia.Core.UI;
using CylaLia.Core.Forms.Events;
using CylaLia.Core.Forms;
using CylaLia.ProcessForce.API.Core.Database.Requests.Search;
using CylaLia.ProcessForce.API.Documents.Settings;
using CylaLia.ProcessForce.API.Search;
using CylaLia.ProcessForce.Core.UDT.CompiledClasses;
using CylaLia.ProcessForce.Core.UDT.Settings;
using CylaLia.ProcessForce.UI.Forms.Custom.InventoryLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IText" form type, which HandleEvent checks again.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler() {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
          // The form is the application's active form, not the one named by
          // businessObjectInfo.FormUID, which only OnFormDataUpdateAfter uses.
          SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The finally block unfreezes the form on every exit path, including the early
                // returns and caught exceptions.
                form.Freeze(true);
                IItemText data = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UN_PFItemText) as IItemText;
                (data as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add, and the document's ErrorDescription is shown as
                // the reason.
                if (!(data as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                    return;
                }
                // Bubbling is set to true explicitly, so the add goes ahead once validation
                // passes.
                SetBubbleEvent(true);
                return;
            }
            catch (Exception e)
            {
                // Any exception during loading or validation cancels the add instead of
                // propagating.
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // After the add, the "GroupName" user data source is cleared. This handler has no
            // freeze and no try block.
            form.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText data = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UN_PFItemText) as IItemText;
                (data as UIUDOBean).LoadFromForm(form);
                // This follows the same path as the add handler, but uses the update-specific
                // validation.
                if (!(data as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form is looked up by the event's FormUID.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UN_PFItemText) as IItemText as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item is expected to throw when "Load" does not exist yet. The catch then
                    // creates it as a short number of size 5 before setting it to "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";  // on after = 4
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a failure here is not caught and happens
            // before the form is frozen.
            IItemText data = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UN_PFItemText) as IItemText;
            try
            {
                form.Freeze(true);
                (data as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a status bar message is shown and the delete is
                // cancelled. When it returns true, bubbling is left as it is rather than set to
                // true.
                if (!(data as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, data.ErrorDescription);
                }
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The document is read from the freshly loaded form and then written straight
                // back, so LoadToForm works on the values just loaded.
                IItemText data = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UN_PFItemText) as IItemText;
                (data as UIUDOBean).LoadFromForm(form);
                (data as UIUDOBean).LoadToForm(form);
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_IText" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison here, so the form type must
            // match exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
