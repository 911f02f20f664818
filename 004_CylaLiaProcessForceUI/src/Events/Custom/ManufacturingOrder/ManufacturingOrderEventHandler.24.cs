/*
 * Sets the handler's shared static state once and fills each DataTable row's WordName from that
 * row's U_WordCode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs once before the type is first used, so these statics start with no column indexes,
        /// an empty form UID and a row number of -1.
        /// </summary>
        static ManufacturingOrderEventHandler()
        {
            _resourceColumnsIndexes = null;
            formUid = string.Empty;
            SalesOrderCFLRowNo = -1;
            itemsthatThrowsTReschedulingMsgBox = new string[]
            {
                "RtgCodeET", "Factor", "Quantity", "OprRscGrd", "23", "23_t", "24", "24_t", "Operation", "24_rsd", "24_rst", "24_red", "24_ret"
            };
        }

        public static void FillWordCodesNamesResources(DataTable DT)
        {
            for (int r = 0; r < DT.Rows.Count; r++)
            {
                string uWordCode = DT.GetValue("U_WordCode", r);

                // Rows with a null or empty U_WordCode are skipped, so their WordName keeps
                // whatever value it already held.
                if (!string.IsNullOrEmpty(uWordCode))
                {
                    string name = ItemUtils.Technology.GetWordName("", uWordCode);
                    DT.SetValue("WordName", r, name);
                }
            }
        }
    }
}
