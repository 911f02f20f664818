/*
 * Handles SAP Business One data events for the "DORBEFEN_Shift" form. Before an add or update, it
 * builds a shift bean from the factory and fills it from the form. It then lets the bean's check
 * decide, through SetBubbleEvent, whether the operation goes ahead. After a load, it passes the
 * bean through the form and puts the form back in OK mode. Each handler creates its own bean, so
 * no state is shared between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.API.UDOInterfaces;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public ShiftDataEventHandler() : base()
        {
        }

        #endregion Constructors

        #region Application Data Events Overriden Methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                // The form's values must be loaded into the bean before the before-add check runs,
                // so that the check sees what the user entered.
                IShift uilShift = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Shift) as IShift;
                ((UIUDOBean)uilShift).LoadFromForm(currentForm);
                try
                {
                    // The bean's before-add result is passed to SetBubbleEvent, so a failed check
                    // stops the add. If the call throws, the status bar shows the error and the
                    // add is cancelled.
                    SetBubbleEvent(((UIUDOBean)uilShift).LoadToFormBeforeAdd(currentForm));
                }
                catch (System.Exception ex)
                {
                    // Cancellation is set before the message is shown, so the add stays cancelled
                    // even if showing the message fails.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),
                        ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (System.Exception)
            {
                // Only errors from creating or filling the bean reach this catch, and they go to
                // the caller unchanged rather than being turned into a cancelled event.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the try/catch only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                IShift uilShift = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Shift) as IShift;

                ((UIUDOBean)uilShift).LoadFromForm(currentForm);

                try
                {
                    // This works like the add path, using the bean's update check and the
                    // "DORBEFEN_UpdateError" message.
                    SetBubbleEvent(((UIUDOBean)uilShift).LoadToFormBeforeUpdate(currentForm));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),
                        ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
       
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                IShift uilShift = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Shift) as IShift;

                ((UIUDOBean)uilShift).LoadFromForm(currentForm);
                
                
                 ((UIUDOBean)uilShift).LoadToForm(currentForm);
                

                // Writing to the form can mark it as changed, so OK mode is set last to show the
                // loaded record as unmodified.
                currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type must match exactly, case included; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
        #endregion Application Data Events Overriden Methods
    }
}
