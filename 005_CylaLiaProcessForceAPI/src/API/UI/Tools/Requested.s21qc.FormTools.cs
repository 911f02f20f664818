using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the QC test tools (QualityControlTestTools.3), which recolour a test
    // result or item property line after its result status is set ("so the colour reflects the new
    // result"), and the QC test's context menu handler, which recolours every line (row 0) after a line
    // is added or deleted.
    public static partial class FormTools
    {
        // A judgement (no file gives the colours): failed lines in red, passed lines in green, the others
        // in the default colour (-1, no colour set). The client's colours are BGR numbers.
        private const int FailedFontColor = 0x0000FF, PassedFontColor = 0x008000, DefaultFontColor = -1;

        /// <summary>
        /// Colours the font of the 1-based matrix row (every row when 0) of the lines of that kind by the
        /// line's result status (U_PassFail: F failed, P passed); the matrix is the one whose columns are
        /// bound to the lines' table. Lines without a result status keep the default colour.
        /// </summary>
        public static void SetFontColorInMatrix(Form form, IUDOBean udo, QCMatrixKind kind, int row)
        {
            ChildBeans lines = ((UDOBean)udo).Childs[kind == QCMatrixKind.TestResult ? "TestResults" : kind == QCMatrixKind.ItemProperties ? "ItemProperties" : "Properties"];
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                    continue;
                Matrix matrix = (Matrix)item.Specific;
                bool bound = false;
                for (int c = 0; c < matrix.Columns.Count; c++)
                    bound |= matrix.Columns.Item(c).DataBind.TableName == "@" + lines.TableName;
                if (!bound)
                    continue;
                for (int line = 0; line < lines.Count; line++)
                {
                    if (row > 0 && line != row - 1)
                        continue;
                    lines.SetCurrentLine(line);
                    string status = lines.FieldDictionary.ContainsKey("U_PassFail") ? lines.FieldDictionary["U_PassFail"].Value as string : null;
                    matrix.CommonSetting.SetRowFontColor(line + 1, status == "F" ? FailedFontColor : status == "P" ? PassedFontColor : DefaultFontColor);
                }
            }
        }
    }
}
