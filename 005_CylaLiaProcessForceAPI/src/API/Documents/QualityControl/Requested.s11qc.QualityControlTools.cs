using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>
        /// Fills the operation combo box of a test protocol with the operations of the bill of
        /// materials of the item revision (code, name), after an empty entry that leaves the
        /// operation unset; the callers clear the operation first, as it belongs to the item and
        /// revision before.
        /// </summary>
        public static void SetOperationComboBox(Form form, string comboBoxUid, string itemCode, string revCode)
        {
            ComboBox comboBox = form.Items.Item(comboBoxUid).Specific;
            UITools.ClearComboBox(comboBox, "", "");
            using (var recordSet = Query.TechnologyQueries.GetItemRevisionOperations("", itemCode, revCode))
            {
                for (var i = 0; i < recordSet.RecordCount; i++)
                {
                    comboBox.ValidValues.Add(recordSet.Fields.Item(0).Value, recordSet.Fields.Item(1).Value);
                    recordSet.MoveNext();
                }
            }
        }
    }
}
