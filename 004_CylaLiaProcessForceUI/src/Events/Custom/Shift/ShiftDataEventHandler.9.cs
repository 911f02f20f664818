/*
 * Handles data events on shift forms. Before an add or update, each handler builds a new shift
 * document through the factory, fills it from the form and passes the result of its pre-save check
 * to SetBubbleEvent, which decides whether the save goes ahead. After a load, it reads the
 * document from the form, writes it back and resets the form mode. HandleEvent limits all of this
 * to one form type. No fields are kept, so every call works on its own document.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Documents.Capacity;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using ComboBox = CylaLia.Core2.UI.ComboBox;
using Folder = CylaLia.Core2.UI.Folder;
using Form = CylaLia.Core2.UI.Form;
using static CylaLia.ProcessForce.UI.MasterForms.Capacity.Helper;
using static CylaLia.ProcessForce.UI.Events.Helper;
using static CylaLia.ProcessForce.UI.Helper;
using CylaLia.ProcessForce.API.Core.Factory;
using Helper = CylaLia.ProcessForce.UI.Helper;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// Registers this handler for data events on forms of type DORBEFEN_Shift; HandleEvent applies the
    /// same form-type filter.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created with an empty key and gets its values from the form only
                // through LoadFromForm on the next line. So it must be filled before
                // LoadToFormBeforeAdd runs, or the check would see an empty document.
                IShift document = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OShift) as IShift;

                ((UIUDOBean)document).LoadFromForm(form);
                try
                {
                    // The boolean from the pre-add check goes straight to SetBubbleEvent, so a
                    // false result stops the add just as a thrown exception does below.
                    SetBubbleEvent(((UIUDOBean)document).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false);
                    // If the check itself throws, the add is cancelled and the error is shown on
                    // the status bar with the translated add-error prefix.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (System.Exception ex)
            {
                // Failures outside the inner check, such as document creation or LoadFromForm, are
                // rethrown unchanged instead of cancelling the add with a status message.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // This follows the add path step for step, but runs the update check and reports
                // errors with the update-error prefix.
                var document = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OShift) as IShift;

                ((UIUDOBean)document).LoadFromForm(form);
                try
                {
                    SetBubbleEvent(((UIUDOBean)document).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    // A throwing update check counts as a failed check, so the update is cancelled
                    // before the message is shown.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The loaded record is read from the form into a new document, then written back
                // to the form so the document's own form logic applies to the displayed data.
                IShift document = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OShift) as IShift;

                ((UIUDOBean)document).LoadFromForm(form);
                ((UIUDOBean)document).LoadToForm(form);
                // Writing values with LoadToForm can change the form mode. Setting OK mode
                // afterwards shows the just-loaded record as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This gate runs per event. Events from any other form type return false and the overrides
        /// above are not meant for them.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool ret = false;
            try
            {
                // Handles only events whose FormTypeEx is exactly DORBEFEN_Shift; the comparison is
                // case-sensitive.
                ret = businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
            }
            catch (Exception e)
            {
                throw;
            }
            return ret;
        }
    }
}
