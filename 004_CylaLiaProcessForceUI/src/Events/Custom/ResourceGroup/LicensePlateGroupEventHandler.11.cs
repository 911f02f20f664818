/*
 * Validates and reloads licence plate group records on forms of type "DORBEFEN_LicPlateGroup".
 * Before an add or an update, a new document object is created by the factory and filled from the
 * form. The result of its LoadToFormBeforeAdd call then becomes the bubble flag, so a false result
 * cancels the operation. After a load, the same object copies the form data in and writes it back,
 * and then the form is returned to OK mode. HandleEvent limits all of this to the one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_LicPlateGroup")]
    [EnableExtremeLogging]
    class LicensePlateGroupEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The factory is given an empty key and the LicencePlateGroup type. Because "as"
                // yields null on a type mismatch, the call on the next line would then throw a
                // NullReferenceException into the outer catch.
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                ((document as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                try
                {
                    // A true result lets the add go ahead. A false result stops it without a
                    // status bar message from this handler.
                    SetBubbleEvent((document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // A thrown check is reported in the status bar, and the bubble flag is
                    // cleared, so the add is cancelled by this catch.
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                // Errors from creating or filling the document are rethrown with their original
                // stack trace rather than shown in the status bar.
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful add.
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                ((document as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                try
                {
                    // Updates are checked by the same method as adds.
                    SetBubbleEvent((document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // As on add, the exception is reported and the update is cancelled
                    // here.
                    SetBubbleEvent(false);
                    // The text shown is "<translated update error>: <exception message>". The key
                    // differs from the add path, so users can tell the two failures apart.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }


        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                ILicencePlateGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                ((document as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                ((document as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                // The mode is set after the form is written, so the freshly loaded record is shown
                // as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This is a case-sensitive exact comparison, so events from every other form type are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
