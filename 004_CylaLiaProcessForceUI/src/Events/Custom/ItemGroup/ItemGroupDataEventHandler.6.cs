/*
 * Handles the business-object data events of the item-group form, one override per event. The add,
 * update, delete and load handlers each take the active form, freeze it, and create a fresh
 * item-group document through the factory. The document is then filled from the form, and a
 * document method is called whose outcome is reported through SetBubbleEvent. The form is unfrozen
 * in a finally block so that an exception never leaves it frozen. After an add, the GroupName
 * field is cleared, and HandleEvent limits all of this to one form type.
 */
using System;
using System.Windows.Forms;

using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_OIGroup form type, the same one checked in HandleEvent.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// The form is read into a new document, passing true as the second argument. The boolean
        /// returned by LoadToFormBeforeAdd decides the outcome: false cancels the add with the
        /// document's ErrorDescription, and true lets it continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suspends redraw while the document reads from and writes to the form;
                // the finally block below always undoes it.
                form.Freeze(true);

                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatGroupObject) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, document.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from creating, loading or validating the document cancels the add
                // and shows the exception message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched again here rather than held from the before-add call; the
            // GroupName user data source is reset to an empty string once the add has gone
            // through.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatGroupObject) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // Same path as the add handler, but the boolean comes from LoadToFormBeforeUpdate
                // and it gates the update.
                if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(false, document.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Nothing happens after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            // The document is created before the try, so an exception from CreateDocument is not
            // caught here and escapes before the form is frozen.
            var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatGroupObject) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

            try
            {
                form.Freeze(true);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When deletion is refused, a message key is shown on the status bar and the
                // delete is cancelled. When it is allowed, this method sets no bubble value at
                // all.
                if (!document.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// The document is read from the form and then writes back to it through
        /// LoadToFormAfterLoad; any exception sets the bubble to false with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatGroupObject) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// string.Equals compares ordinally and case-sensitively, so a form type that differs only
        /// in letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only business-object events raised from forms of type DORBEFEN_OIGroup are handled by
            // this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
