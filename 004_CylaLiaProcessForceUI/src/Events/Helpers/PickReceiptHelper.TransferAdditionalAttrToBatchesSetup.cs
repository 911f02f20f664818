/*
 * Copies extra batch attributes from the first row of one SAP Business One form data table into a
 * chosen row of a batches data table. Four fixed fields are copied first, two of them under new
 * column names. User-defined fields then follow a column mapping stored per form in FormDataHolder
 * under the key UDFGenBatch.
 */
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickReceiptHelper
    {
        /// <summary>
        /// pos is the target row in dtBatches; dtAdditionalAttr may be null, and then no value is
        /// written to the batch row.
        /// </summary>
        private static void TransferAdditionalAttrToBatchesSetup(SAPbouiCOM.Form genFrm, SAPbouiCOM.DataTable dtBatches, int pos, SAPbouiCOM.DataTable dtAdditionalAttr)
        {
            DateTime? rec = null;
            DateTime? man = null;
            string loc = null;
            string detail = null;
            // Only row 0 of dtAdditionalAttr is read; AdmDate lands in RecDate and MnfDate in
            // ManDate below.
            if (dtAdditionalAttr != null && dtAdditionalAttr.GetValue("AdmDate", 0) != null)
                rec = (DateTime?)(dtAdditionalAttr.GetValue("AdmDate", 0));
            if (dtAdditionalAttr != null && dtAdditionalAttr.GetValue("MnfDate", 0) != null)
                man = (DateTime?)(dtAdditionalAttr.GetValue("MnfDate", 0));

            if (dtAdditionalAttr != null && dtAdditionalAttr.GetValue("Location", 0) != null)
                loc = (string)(dtAdditionalAttr.GetValue("Location", 0));

            if (dtAdditionalAttr != null && dtAdditionalAttr.GetValue("Details", 0) != null)
                detail = (string)(dtAdditionalAttr.GetValue("Details", 0));

            // Values found null are skipped, so whatever the batch row already holds survives.
            if (rec != null)
                dtBatches.SetValue("RecDate", pos, rec);
            if (man != null)
                dtBatches.SetValue("ManDate", pos, man);
            if (detail != null)
                dtBatches.SetValue("Details", pos, detail);
            if (loc != null)
                dtBatches.SetValue("Location", pos, loc);

            // Each pair maps a batch column (Item1) to a source column (Item2) in
            // dtAdditionalAttr. User-defined values are copied as strings, dates and numbers
            // included; a null value leaves the batch column as it is, like the fields above.
            List<Tuple<string, string>> lst = FormDataHolder.GetResource(genFrm.UniqueID, "UDFGenBatch");
            if (dtAdditionalAttr == null)
                return;
            foreach (var user in lst)
            {
                if (dtAdditionalAttr.GetValue(user.Item2, 0) != null)
                    dtBatches.SetValue(user.Item1, pos, dtAdditionalAttr.GetValue(user.Item2, 0).ToString());
            }
        }
    }
}
