/*
 * Validates and refreshes the Shift form's data during add, update and load events. Each handler
 * creates an empty Shift document from the factory and fills it from the current form. The
 * handlers then call one of three methods: LoadToFormBeforeAdd, LoadToFormBeforeUpdate or
 * LoadToForm. HandleEvent restricts all of this to forms whose FormTypeEx equals the same string
 * given in the EnableEvent attribute.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectHelpers;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Shift;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// The attribute and the check in HandleEvent use the same string, so both must change
    /// together.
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
	            var form = businessObjectInfo.CurrentForm;
                // A failure while creating or filling the object is outside the inner try, so it
                // propagates unchanged and shows no status bar message.
                IShift shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);
				try
				{
					// The returned flag becomes the bubble event, so a false result stops the add.
					// If the check throws, the status bar message is shown and the add is
					// stopped.
					SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
				}
				catch (Exception ex)
				{
					// The message joins the translated add-error text, a colon and the exception
					// message, shown briefly as an error.
					ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: { ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
					SetBubbleEvent(false);
				}            
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Like the add handler, but a failure here shows the update-error text instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
	            var form = businessObjectInfo.CurrentForm;
                IShift shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);
				try
				{
					// The same rule applies to updates: a false result cancels the save, and an
					// exception cancels it as well.
					SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
				}
				catch(Exception ex)
				{
					ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: { ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
					SetBubbleEvent(false);
				}
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the form values go through the Shift object and are written back
        /// to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
	            var form = businessObjectInfo.CurrentForm;
                IShift shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);
                (shift as UIUDOBean).LoadToForm(form);
                // Setting OK mode afterwards leaves the form showing no pending changes, even
                // though LoadToForm has just written to it.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;                  
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Every other form type returns false, so these handlers run only for this form.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
            }
            catch (Exception)
            {
                throw;
            }          
        }
    }
}
