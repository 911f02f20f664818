/*
 * Gives a new partial item-event handler, enabled through the EnableEvent attribute, its starting
 * state: empty data selector values, ascending sort for both property grids, and nine item IDs in
 * validatingControls. It then sets up resize info and a form restore helper.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        public QualityControlTestEventHandler() : base()
        {
            DataSelectorType = "";
            // Starts at -1, below any row index, alongside the empty selector type.
            DataSelectorRowNo = -1;
            TestPropertiesSortType = BoGridSortType.gst_Ascending;
            ItemPropertiesSortType = BoGridSortType.gst_Ascending;
            // Each instance builds its own list.
            validatingControls = new List<string>();
            validatingControls.Add("TstPrNTbx");
            validatingControls.Add("QctTsRMtx");
            validatingControls.Add("QctDefMtx");
            validatingControls.Add("QctBnMtx");
            validatingControls.Add("QctSnMtx");
            validatingControls.Add("QctRscMtx");
            validatingControls.Add("QctItmMtx");
            validatingControls.Add("QctAttMtx");
            validatingControls.Add("QctIPrMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
    }
}
