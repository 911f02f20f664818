/*
 * Sets up the quality-control test event handler by clearing its data selector, filling
 * validatingControls with nine control identifiers, then preparing form resize info and a
 * restore-adjust helper.
 */
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    partial class QualityControlTestEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public QualityControlTestEventHandler() : base()
        {
            DataSelectorType = "";
            // Together with the empty type, -1 leaves the selector pointing at no row until one is
            // chosen.
            DataSelectorRowNo = -1;
            // A fresh list per instance, so every handler starts with exactly these nine
            // identifiers.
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
