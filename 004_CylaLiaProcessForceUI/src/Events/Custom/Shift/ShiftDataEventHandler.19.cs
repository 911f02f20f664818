/*
 * Handles the data events of the SAP Business One form whose type is "DORBEFEN_Shift". Each
 * handler builds a new shift bean from the factory, fills it from the form's current values, and
 * lets the bean act on the form. Before an add or an update, the bean's result decides whether the
 * action goes on, and any error is shown on the status bar. After a document loads, the bean
 * writes its values back to the form, and the form is then set to OK mode. No state is kept
 * between events, and HandleEvent limits which forms these handlers serve.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // A new bean is made for every event, so nothing from an earlier add carries over.
                // It is then filled from the form so that the before-add check sees what the user
                // entered.
                IShift bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
                (bean as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bubble flag comes from the bean's before-add result, so that result
                    // decides whether the add goes ahead. If that call throws, the add is
                    // cancelled and the status bar message is shown.
                    SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The message is the translated "DORBEFEN_AddError" text followed by the
                    // exception text, shown briefly as an error.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);

                }
            }
            catch (Exception ex)
            {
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // This follows the same path as the add handler, but it runs the bean's
                // before-update check and uses the "DORBEFEN_UpdateError" text in the status bar
                // message.
                IShift bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
                (bean as UIUDOBean).LoadFromForm(form);
                try
                {
                    // A false result from the bean, or an exception, stops the update.
                    SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);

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
                Form form = businessObjectInfo.CurrentForm;
                // The bean reads the loaded values from the form and then writes them back, so the
                // form shows whatever the bean sets during LoadToForm.
                IShift bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
                (bean as UIUDOBean).LoadFromForm(form);
                (bean as UIUDOBean).LoadToForm(form);

                // Writing values into the form can leave it looking edited, so the form is put
                // back in OK mode to show the loaded document as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Shift" are handled; the match is
            // case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }

    }
}
