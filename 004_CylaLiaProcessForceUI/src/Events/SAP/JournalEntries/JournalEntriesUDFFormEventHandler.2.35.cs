/*
 * Relabels the grid columns of a journal-entries UDF form once its data source has loaded. The
 * caption of each matching grid column is set from the names that SystemUDFFieldsHelper returns.
 * The drag and combo-select overrides add nothing of their own.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.References;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Like the other drag and combo overrides, this only passes the event to the base handler.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragBefore(FormUID, ref itemEvent);
        }

    public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

    public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
            // Each returned row supplies a UID, matched against grid column IDs, and a Name, used
            // as the new caption.
            var validColumns = SystemUDFFieldsHelper.GetValidColumns(ObjectsTypes.CylaLia_ProcessForce_API_JournalEntry, FormTypes.UDFForm);

            var oForm = SBOApplication.Forms.Item(FormUID);

            // The form needs an item with ID "Grid" holding a Grid; otherwise the "as" cast gives
            // null.
            var oItem = (oForm.Items.Item("Grid")).Specific as SAPbouiCOM.Grid;
            var oGridTable = oItem.DataTable;

            // Grid columns whose UID matches no row keep their caption; if several rows share a
            // UID, the last one's Name is kept.
            foreach (IRow item in validColumns)
            {
                for (int iCol = 0; iCol < oGridTable.Columns.Count; iCol++)
                {
                    var gridCol = oGridTable.Columns.Item(iCol);

                    if (gridCol.UniqueID == item.UID)
                    {
                        oGridTable.Columns.Item(iCol).TitleObject.Caption = item.Name;
                    }
                }
            }
        }
    }
}
