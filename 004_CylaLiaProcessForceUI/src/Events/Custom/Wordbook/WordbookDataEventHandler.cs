/*
 * Checks and refreshes DORBEFEN_Wordbook form data around SAP Business One UI data events for add,
 * update, delete and load. Each handler gets a Wordbook UDO from UdoFactoryClass and fills it from
 * the current form. The before-add, before-update and before-delete handlers then run a check. If
 * the check fails or throws, they show a status-bar error and call SetBubbleEvent(false), which
 * cancels the action. Update is split over two calls: OnFormDataUpdateBefore keeps the form and
 * UDO in tempForm and tempUdo, and OnFormDataUpdateAfter reads those fields to write back to the
 * form, so it relies on the before call having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// The form is frozen while the UDO reads it and writes to it, and the finally block
        /// unfreezes it on every path, including after an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var uiUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Wordbook) as CylaLia.ProcessForce.API.Documents.Wordbook.IWordbook;
                (uiUDO as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when its check fails. The UDO's
                // ErrorDescription is then shown, and SetBubbleEvent(false) stops the add.
                if (!(uiUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", uiUDO.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and shows its message under the same error
                // key.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reuses this
                // same form and UDO instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Wordbook) as CylaLia.ProcessForce.API.Documents.Wordbook.IWordbook;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the UDO kept by the before-update call back into the form. An error here only
            // shows a message and does not touch the bubble event.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var uiUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Wordbook) as CylaLia.ProcessForce.API.Documents.Wordbook.IWordbook;
                (uiUDO as API.Core.UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides whether the delete goes ahead; when it returns false,
                // the UDO's ErrorDescription explains why.
                if (!uiUDO.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", uiUDO.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The UDO reads the freshly loaded form and then writes its state back into the
                // same form.
                var uiUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Wordbook) as CylaLia.ProcessForce.API.Documents.Wordbook.IWordbook;
                (uiUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (uiUDO as API.Core.UIUDOBean).LoadToForm(form);
                // View mode is kept as it is; any other mode is set to OK, so a record just loaded
                // opens in OK mode even after LoadToForm has written values into it.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported; there is no bubble event to cancel, since the
                // load has already happened.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_Wordbook form type are handled; all others are passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
