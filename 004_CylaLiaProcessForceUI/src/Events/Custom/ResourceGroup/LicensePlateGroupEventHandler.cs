/*
 * Validates and syncs license plate group forms. Before an add or an update, a new license plate
 * group document is created from the factory, filled from the form, and its LoadToFormBeforeAdd
 * result decides whether the event goes on; any exception is reported on the status bar and
 * cancels it. After a load, the document is filled from the form and written back, then the form
 * is set to OK mode. No state is shared between calls, since each handler builds its own document.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Core;

    /// <summary>
    /// HandleEvent checks this same form type id.
    /// </summary>
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created empty and only gets its data from LoadFromForm, so the form
            // is the sole source of values.
            ILicencePlateGroup doc =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OLICENCEPLATEGROUP) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag follows the returned value, so false cancels the add.
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // An exception here writes to the status bar and stops bubbling, so the add does
                // not go ahead.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);

            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Uses the same LoadToFormBeforeAdd check as the add path; only the error message key
        /// differs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup doc =
               UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OLICENCEPLATEGROUP) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);

            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup doc =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OLICENCEPLATEGROUP) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            (doc as UIUDOBean).LoadToForm(form);
            // Set after LoadToForm, so the values it writes leave the form marked as unchanged.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so every other form is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }

}
