using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the test protocol screen's item handler (TestProtocolEventHandler.4), which
    // resets a property line's upper value when its expression changes and then lets that value be typed
    // only where the expression uses it: "between" (BT), the one expression the QC results compare with
    // the upper value too (MultipleTestResultsEventHandler.5, .7).
    public static partial class FormTools
    {
        /// <summary>The property lines a call means: the test properties or the item properties.</summary>
        public enum QCMatrixKind
        {
            Properties,
            QualityControl = Properties,
            ItemProperties,
            // The QC test's test result and item property lines (QualityControlTestTools.3).
            TestResult,
            ItemProperty = ItemProperties,
            // The QC test's choose-from-list handler's names: its testing stage (test result) and
            // property tests (item property) lines.
            qmkTestingStage = TestResult,
            qmkPropertyTests = ItemProperties,
        }

        /// <summary>
        /// Makes the "value to" cell (the matrix column bound to U_RangeValueTo of the lines' table) of the
        /// 1-based matrix row editable when the object's current line of that kind has the expression BT.
        /// </summary>
        public static void Set_ValueTo_ColumnAsEditable(Form form, IUDOBean udo, QCMatrixKind kind, int row)
        {
            ChildBeans lines = ((UDOBean)udo).Childs[kind == QCMatrixKind.ItemProperties ? "ItemProperties" : "Properties"];
            bool between = (lines.FieldDictionary["U_Expression"].Value as string) == (string)FieldValueConverter.ToDatabase(ConditionType.ctBetween);
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                    continue;
                Matrix matrix = (Matrix)item.Specific;
                for (int c = 0; c < matrix.Columns.Count; c++)
                {
                    DataBind bind = matrix.Columns.Item(c).DataBind;
                    if (bind.TableName == "@" + lines.TableName && bind.Alias == "U_RangeValueTo")
                        matrix.CommonSetting.SetCellEditable(row, c, between);
                }
            }
        }
    }
}
