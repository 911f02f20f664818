/*
 * Validates and refreshes data on the form whose type is "DORBEFEN_Shift". Before an add or an
 * update, each handler makes a new shift object from the factory and fills it from the form. That
 * object's before-add or before-update check then decides, through SetBubbleEvent, whether the
 * event goes ahead. After a record loads, the object is filled from the form, written back to it,
 * and the form is set to OK mode. No state is kept between calls, because every handler works on
 * its own new object.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// This attribute uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        SAPbouiCOM.Form Form;
            Form = businessObjectInfo.CurrentForm;
            try
            {
                // If the factory result is not an IShift, or not a UIUDOBean, the as-casts give
                // null and the next call throws. The outer catch then rethrows that error.
                IShift shift = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as API.Core.UIUDOBean).LoadFromForm(Form);
                try
                {
                    // The result of LoadToFormBeforeAdd decides whether the add goes ahead. If
                    // that call throws, the error shows in the status bar and the add is
                    // cancelled.
                    SetBubbleEvent((shift as API.Core.UIUDOBean).LoadToFormBeforeAdd(Form));

                }
                catch (Exception ex)
                {
                    // Returning false stops the add. The status bar message joins the translated
                    // error text with the exception message.
                    this.SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                // A bare throw keeps the original stack trace. Failures in creating or filling the
                // object reach the caller instead of the status bar.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        SAPbouiCOM.Form Form;
            Form = businessObjectInfo.CurrentForm;
            try
            {
                IShift shift = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as API.Core.UIUDOBean).LoadFromForm(Form);
                try
                {
                    // The update is allowed only when LoadToFormBeforeUpdate returns true. An
                    // exception here cancels the update and reports to the status bar.
                    this.SetBubbleEvent((shift as API.Core.UIUDOBean).LoadToFormBeforeUpdate(Form));
                }
                catch (Exception ex)
                {
                    // Same pattern as the add path, using the update error key.
                    this.SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form;
            Form = businessObjectInfo.CurrentForm;

            try
            {
                IShift shift = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as API.Core.UIUDOBean).LoadFromForm(Form);
                (shift as API.Core.UIUDOBean).LoadToForm(Form);

                // After LoadToForm writes its values, the form is put into OK mode so the loaded
                // record shows as unchanged.
                Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // This is an exact, case-sensitive match, so these handlers apply only to this one
            // form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }

    }
}
