using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport.QctResult
{
    partial class QctResultForm
    {
        // The translation message of each result column's title, by column id (set by the static constructor).
        private static Dictionary<string, string> columnNameToTranslationMessageMapping;
    }
}
