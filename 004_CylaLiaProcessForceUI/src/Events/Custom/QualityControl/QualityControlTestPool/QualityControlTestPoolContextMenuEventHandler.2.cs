/*
 * Reacts to context-menu clicks on the QC test pool form once the click has been processed,
 * choosing an action by the menu UID. The three actions are duplicating the document, opening the
 * opening/closing remarks form and opening the pool batch report. Both helper forms get their
 * input through static properties. Those properties are filled from a fresh pool document object
 * that reads the current form, and they are set before the helper form is loaded.
 */
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core.GUIDs;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool.PoolBatchReport;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    class QualityControlTestPoolContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;

            // These are separate if checks rather than else-if, but the three UIDs differ, so a
            // click runs at most one action.
            if (menuEvent.MenuUID == "DORBEFEN_CQTCloneMenu")
            {
                API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool.DuplicateDocument(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_OpClRemarks"))
            {
                OpeningAndClosingRemarks(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_QCTBatchRpt"))
            {
                OpenBatchReport(menuEvent.CurrentForm);
            }
        }
        private void OpeningAndClosingRemarks(SAPbouiCOM.Form form)
        {
            IQualityControlTestPool udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
            udo.LoadFromForm(form);
            // The static properties are set before LoadForm, so whatever the remarks form reads
            // from them while loading already holds this pool's header and footer.
            OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
            OpeningAndClosingRemarksForm.Header = udo.U_Header;
            OpeningAndClosingRemarksForm.Footer = udo.U_Footer;
            Form openingAndClosingRemarksForm = FormDispatcher.Dispatch("DORBEFEN_OpnAndClsRemarks").LoadForm();
            // Add fails when this form already has a ChildUID source, for example when remarks are
            // opened a second time; the empty catch lets the next step reuse the existing source.
            try
            {
                (form.DataSources.UserDataSources as SAPbouiCOM.IUserDataSources).Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            }
            catch (Exception)
            {
            }
            // Paired with ParentFormUID above, this stores the child's UniqueID on the parent so
            // each form can locate the other.
            form.DataSources.UserDataSources.Item("ChildUID").Value = openingAndClosingRemarksForm.UniqueID;
        }
        private void OpenBatchReport(SAPbouiCOM.Form form)
        {
            IQualityControlTestPool udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
            udo.LoadFromForm(form);
            // Only the pool number is passed to the batch report form.
            BatchReportForm.QcPoolNo = udo.U_QcTestPoolNo;
            FormDispatcher.Dispatch("DORBEFEN_QCPoolBatchRpt").LoadForm();
        }
    }
}
