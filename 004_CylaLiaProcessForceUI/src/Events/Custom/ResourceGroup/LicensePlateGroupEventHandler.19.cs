/*
 * Handles data events for forms of type "DORBEFEN_LicPlateGroup". Before an add or an update, a
 * fresh licence plate group document is created, filled from the form, and its LoadToFormBeforeAdd
 * result decides whether the operation proceeds. Any exception blocks the operation and shows a
 * translated error on the status bar. After a load, the document is read from the form and written
 * back, and the form is put in OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Each event builds a new document from the factory rather than reusing one, so no
            // state carries over between events.
            var object_ = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup)) as ILicencePlateGroup;
            (object_ as UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of LoadToFormBeforeAdd decides whether the add goes ahead. If it
                // throws, the add is blocked and the status bar shows the error.
                SetBubbleEvent((object_ as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
            var form = businessObjectInfo.CurrentForm;
            var object_ = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup)) as ILicencePlateGroup;
            (object_ as UIUDOBean).LoadFromForm(form);
            try
            {
                // Updates go through the same LoadToFormBeforeAdd check as adds. Only the
                // translated message key in the error branch differs.
                SetBubbleEvent((object_ as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception exc)
            {
                // Forcing false means an update that throws is always cancelled, not left to a
                // default.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var object_ = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup)) as ILicencePlateGroup;
            (object_ as UIUDOBean).LoadFromForm(form);
            (object_ as UIUDOBean).LoadToForm(form);
            // LoadToForm writes into the form, so the mode is reset afterwards and the load ends
            // in OK mode.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }


        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_LicPlateGroup" are handled, matching the
        /// EnableEvent registration; events from any other form type are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            bool bubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";

            return bubbleEvent;

        }
    }
}
