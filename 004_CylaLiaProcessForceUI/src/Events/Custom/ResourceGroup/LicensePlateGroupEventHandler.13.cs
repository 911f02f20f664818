/*
 * Handles add, update and load events for licence plate group forms in SAP Business One. Each
 * handler creates a new licence plate group document from the factory and fills it from the
 * current form with LoadFromForm. Before an add or update, the boolean from LoadToFormBeforeAdd
 * goes to SetBubbleEvent and so decides whether the operation goes ahead. After a load, the
 * document writes its values back to the form. HandleEvent limits these handlers to forms whose
 * FormTypeEx is DORBEFEN_LicPlateGroup.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using Translation = CylaLia.Core.Translations.Translation;
using ILicencePlateGroup = CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
using ApplicationDataEvent = CylaLia.Core.UI.Events.ApplicationDataEvent;
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
       public LicensePlateGroupEventHandler()
      {
      }
      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          Form currentForm = businessObjectInfo.CurrentForm;
          // The document is filled from the form before any write-back, so the check below works
          // on the values the user entered.
          var licPlateGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ueLicencePlateGroup)) as ILicencePlateGroup;
          (licPlateGroup as UIUDOBean)
            .LoadFromForm(currentForm);
          // The inner catch turns a validation failure into a status bar error and cancels the add
          // through SetBubbleEvent.
          try
          {
            // A true result lets SAP continue with the add; a false result cancels it.
            SetBubbleEvent((licPlateGroup as UIUDOBean)
              .LoadToFormBeforeAdd(currentForm));
          }
          catch (Exception ex)
          {
            // The message is the translated DORBEFEN_AddError text, a colon and the exception
            // message, shown briefly as an error.
            ConnectionHolder.Application.StatusBar
              .SetText(
                       $"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                       BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SetBubbleEvent(false);
          }
        }
        catch (Exception e)
        {
          throw;
        }
      }

      public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
        }
        catch (Exception e)
        {
          throw;
        }
      }

      public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          Form currentForm = businessObjectInfo.CurrentForm;
          var licPlateGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ueLicencePlateGroup)) as ILicencePlateGroup;
          (licPlateGroup as UIUDOBean)
            .LoadFromForm(currentForm);
          try
          {
            // Updates use the same before-add write-back as adds, so both run the same check, and
            // a false result cancels the update.
            SetBubbleEvent((licPlateGroup as UIUDOBean)
              .LoadToFormBeforeAdd(currentForm));
          }
          catch (Exception ex)
          {
            // If the check throws, the status bar shows the translated DORBEFEN_UpdateError text
            // with the exception message, and the update is cancelled.
            ConnectionHolder.Application.StatusBar
              .SetText(
                       $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                       BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SetBubbleEvent(false);
          }
        }
        catch (Exception e)
        {
          throw;
        }
      }

      public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          Form currentForm = businessObjectInfo.CurrentForm;
          // The loaded record is read from the form and written straight back through the
          // document, so the form shows the document's view of it.
          var licPlateGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ueLicencePlateGroup)) as ILicencePlateGroup;
          (licPlateGroup as UIUDOBean)
            .LoadFromForm(currentForm);
            (licPlateGroup as UIUDOBean)
            .LoadToForm(currentForm);
            // Writing values to the form may change its mode, so it is reset to OK mode and does
            // not look edited right after loading.
            currentForm.Mode = BoFormMode.fm_OK_MODE;
        }
        catch (Exception e)
        {
          throw;
        }
      }

      /// <summary>
      /// Events from any other form type return false here and are not handled by this class.
      /// </summary>
      public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
    }
}
