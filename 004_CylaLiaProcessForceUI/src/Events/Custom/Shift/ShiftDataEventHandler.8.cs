/*
 * Handles data events for the "DORBEFEN_Shift" form in the SAP Business One UI. Before an add or
 * update, it creates an empty shift document, fills it from the form, and lets the bean's check
 * decide whether the event goes ahead. After a load, it reads the form into a fresh bean, writes
 * it back, and returns the form to OK mode. Each handler builds its own document, so no state is
 * kept between events.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.BO;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.DAO.Queries;
using CylaLia.ProcessForce.BO.Interfaces.Bin;
using CylaLia.ProcessForce.BO.Interfaces.Document;
using CylaLia.Core.UpdateEngine.Providers;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.BO.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
	/// <summary>
	/// The form type in this attribute matches the string that HandleEvent compares against.
	/// </summary>
	[EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ShiftDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is created with an empty key and filled only from the form, so the
            // check sees the values on screen rather than a stored record.
            IShift udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;

            (udoObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result decides whether the add proceeds; if LoadToFormBeforeAdd
                // throws, the add is cancelled.
                SetBubbleEvent((udoObject as UIUDOBean).LoadToFormBeforeAdd(form));

            }
            catch (Exception e)
            {
                SetBubbleEvent(false);
                // The message joins the translated "DORBEFEN_AddError" text and the exception text
                // as "translated text: exception message".
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (udoObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // As with add, the check's result gates the update, and an exception cancels it
                // and reports to the status bar.
                SetBubbleEvent((udoObject as UIUDOBean).LoadToFormBeforeUpdate(form));  

            }
            catch (Exception e)
            {
                SetBubbleEvent(false);
                // This uses the same format as the add error, but with the "DORBEFEN_UpdateError"
                // translation.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The bean reads the loaded values from the form and writes them back through
            // LoadToForm.
            IShift document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);
            
            // Writing values into the form can change its mode, so the loaded record is set back
            // to OK mode to show it as unchanged.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Shift" reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
