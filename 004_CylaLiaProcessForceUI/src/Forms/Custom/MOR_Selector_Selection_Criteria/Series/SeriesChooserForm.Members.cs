using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MOR_Selector_Selection_Criteria.Series
{
    internal partial class SeriesChooserForm
    {
        /// <summary>The scratch files the series' record set is written to and transformed into (set by the constructor).</summary>
        private static string inputFilePath;
        private static string outputFilePath;

        /// <summary>The transform from the series' record set to the rows of the chooser's grid, shipped beside its form XML.</summary>
        private static readonly string xslFilePath = AbstractFormInitializer.FullPath("UI/Forms/Custom/MOR Selector Selection Criteria/Series/SeriesChooser.xsl");
    }
}
