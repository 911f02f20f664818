namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    using SAPbouiCOM;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Menu.SAPMenu;

    using CylaLia.ProcessForce.API.Documents.Shift;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfOperations;

    /// <summary>
    /// Bound to the "DORBEFEN_Shift" form type; HandleEvent checks the same literal, so a rename has
    /// to change both.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Create UDO
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;

            // Load From Form
            (shift as UIUDOBean).LoadFromForm(form);
            // LoadFromForm sits outside the try, so an exception there is not turned into a status
            // bar message.
            try
            {
                // Validate Event On UDO Level
                this.SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // The bubble flag is cleared on this path, so the add is cancelled after a
                // validation exception and the message is shown.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Create UDO
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;

            // Load From Form
            (shift as UIUDOBean).LoadFromForm(form);

            try
            {
                // Validate Event On UDO Level
                this.SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false);
                // As on add, an exception cancels the update and reports the translated error.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Reads the loaded record into a fresh shift and writes it back, so values the UDO fills
        /// in appear on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Setting OK mode last keeps the write-back in LoadToForm from leaving the form in
            // update mode.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Create UDO
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;

            // Load From Form
            (shift as UIUDOBean).LoadFromForm(form);

            // Load To Form
            (shift as UIUDOBean).LoadToForm(form);

            // Set Mode To OK
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
