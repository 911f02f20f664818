/*
 * Checks and refreshes license plate group records on their SAP Business One form. Before an add
 * or update, the form is read into a new license plate group document from the factory. That
 * document's LoadToFormBeforeAdd result then decides whether the operation goes ahead, and an
 * error there is shown in the status bar and cancels it. After a load, the document reads the form
 * and writes back into it, and the form is set to OK mode. HandleEvent limits this handler to
 * forms whose FormTypeEx equals the enabled event name.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;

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
                var form = businessObjectInfo.CurrentForm;
                // A new document is created for each event, so no values carry over between add,
                // update and load calls on the same form.
                var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udt_LicensePlateGroup) as ILicencePlateGroup;
                ((UIUDOBean)udoBean).LoadFromForm(form);

                try
                {
                    // The bool returned by LoadToFormBeforeAdd goes straight to SetBubbleEvent, so
                    // a false result cancels the add.
                    base.SetBubbleEvent(((UIUDOBean)udoBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // An exception from the check is not rethrown; it becomes a translated status
                    // bar error with the exception text appended.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {

                throw;
            }
        }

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
                var form = businessObjectInfo.CurrentForm;
                var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udt_LicensePlateGroup) as ILicencePlateGroup;
                ((UIUDOBean)udoBean).LoadFromForm(form);
                try
                {
                    // Updates are checked by the same LoadToFormBeforeAdd routine as adds; only
                    // the translation key of the error message differs.
                    base.SetBubbleEvent(((UIUDOBean)udoBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);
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
                var form = businessObjectInfo.CurrentForm;
                var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udt_LicensePlateGroup) as ILicencePlateGroup;
                ((UIUDOBean)udoBean).LoadFromForm(form);
                ((UIUDOBean)udoBean).LoadToForm(form);

                // Writing the values back can mark the form as edited, so it is reset to OK mode
                // to show the loaded record as unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other form type returns
                // false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
            }
            catch (System.Exception)
            {

                throw;
            }
        }
    }
}
