/*
 * Handles context menu clicks, after the click, for forms tied to "DORBEFEN_QCPool", choosing the
 * action by the menu's UID. Clone, remarks and batch report each pass the current form to their
 * own routine. The remarks and batch report routines load a QC test pool document from the form,
 * then pass values to the next form through static fields before loading it. Menu "1282" resets
 * the header with the add-mode series, default series, document number and first transaction type.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool.PoolBatchReport;
using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    class QualityControlTestPoolContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each UID is tested in a separate if, but the literals all differ, so at most one branch
        /// runs per click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                if (menuEvent.MenuUID == "DORBEFEN_CQTCloneMenu")
                {
                    CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool.DuplicateDocument(menuEvent.CurrentForm);
                }
                if(menuEvent.MenuUID.Equals("DORBEFEN_OpClRemarks"))
                {
                    OpeningAndClosingRemarks(menuEvent.CurrentForm);
                }
                if(menuEvent.MenuUID.Equals("DORBEFEN_QCTBatchRpt"))
                {
                    OpenBatchReport(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID == "1282")
                {

					// The form stays frozen while several fields change, and the finally block
					// unfreezes it even when a step throws.
					form.Freeze(true);
					dynamic specific;
					var ds = form.DataSources;
                    var dbDS = ds.DBDataSources;
                    var dDs = dbDS.Item("@DORBEFEN_OQCP");
                    var items = form.Items;
                    var SeriesCmb = items.Item("SeriesCmb");
                    specific = SeriesCmb.Specific;

                    var MnfSerCmb = items.Item("MnfSerCmb");
                    var mnfSerSpecific = MnfSerCmb.Specific;

                    try
                    {
                        ((dynamic)specific).ValidValues.LoadSeries("DORBEFEN_QCPool", SAPbouiCOM.BoSeriesMode.sf_Add);
                        // docNum starts at 0 and is passed by ref, so whatever the helper leaves
                        // in it is what gets written to DocNum.
                        int docNum = 0, series;
                        series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_QCPool", ref docNum);
                        // Series and DocNum are written to row 0 of the header data source as
                        // strings.
                        dDs.SetValue("Series", 0, series.ToString());
                        dDs.SetValue("DocNum", 0, docNum.ToString());
                        (form.Items.Item("TrsTypCmb").Specific as ComboBox).Select(0, BoSearchKey.psk_Index);
                        QualityControlTestPoolEventHandler.TransactionTypeComboBoxSelectedAfter(form, true);
                    }
                    finally
                    {	
						// Releases the COM objects taken in this block; form is not in the list.
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dDs, dbDS, ds, mnfSerSpecific, MnfSerCmb, specific, SeriesCmb, items);
						form.Freeze(false);
					}
                }

            }
            catch
            {
                throw;
            }
        }
        private void OpeningAndClosingRemarks(Form form)
        {
            
                // Creates an empty document and fills it from the form so that its header and
                // footer can be read.
                IQualityControlTestPool qualityControlTestPool = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool);
                ((UIUDOBean)qualityControlTestPool).LoadFromForm(form);
                // These static fields must be set before LoadForm, because the remarks form is
                // created from them.
                OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
                OpeningAndClosingRemarksForm.Header = qualityControlTestPool.U_Header;
                OpeningAndClosingRemarksForm.Footer = qualityControlTestPool.U_Footer;
                var childForm = FormDispatcher.Dispatch("DORBEFEN_OpnAndClsRemarks").LoadForm();
                try
                {
                    // Any exception from Add, such as ChildUID already existing from an earlier
                    // open, is ignored, and Item below then sets the value either way.
                    form.DataSources.UserDataSources.Add("ChildUID",BoDataType.dt_SHORT_TEXT,120);
                }
                catch (Exception)
                {
                }
                form.DataSources.UserDataSources.Item("ChildUID").Value = childForm.UniqueID;
        }
        private void OpenBatchReport(Form form)
        {
            IQualityControlTestPool qualityControlTestPool = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool);
            ((UIUDOBean)qualityControlTestPool).LoadFromForm(form);
            // As with remarks, the pool number is handed over through a static field before the
            // form is loaded.
            BatchReportForm.QcPoolNo = qualityControlTestPool.U_QcTestPoolNo;
            FormDispatcher.Dispatch("DORBEFEN_QCPoolBatchRpt").LoadForm();
        }
    }
}
