/*
 * Handles data events of the licence plate group form: before an add or update it builds a licence
 * plate group document from the form's fields and lets the document's check decide whether the
 * event goes on, and after a load it copies the form's data through the document and back onto the
 * form. Each handler creates its own document, so no state is kept between events. HandleEvent
 * limits this handler to forms whose FormTypeEx matches the type given to EnableEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.SystemMenu;
using CylaLia.ProcessForce.UI.Events.Base;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                 
            // A new document is created for each event with an empty key, and its values come only
            // from the form in the next line.
            ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            ((UIUDOBean)LPG).LoadFromForm(form);
                  
            try
            {
                
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag: false
                // cancels the add and true lets it proceed.
                SetBubbleEvent(((UIUDOBean)LPG).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // If validation throws, the add is stopped and the status bar reports the error.
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

     ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
         ((UIUDOBean)LPG).LoadFromForm(form);


            try
            {

                // Updates go through the same before-add check, so its result allows or cancels
                // the update in the same way.
                SetBubbleEvent(((UIUDOBean)LPG).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                // The update-specific translated message is shown, followed by the exception text.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
     
            ((UIUDOBean)LPG).LoadFromForm(form);
  
            ((UIUDOBean)LPG).LoadToForm(form);
          
            // Writing values back can mark the form as edited, so forcing OK mode shows the loaded
            // record as unchanged.
            form.Mode = BoFormMode.fm_OK_MODE; 
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on the same form type name used in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
