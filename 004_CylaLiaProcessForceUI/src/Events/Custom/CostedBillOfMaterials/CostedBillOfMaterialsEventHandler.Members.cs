namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsEventHandler
    {
        /// <summary>The expanded marker at the start of a row's code (set by the constructor).</summary>
        private string _pattern;
        /// <summary>The first character of a collapsed ('+') and an expanded ('-') row's code.</summary>
        private char _collapsed;
        private char _expanded;
        /// <summary>The translated time labels written into the revTime column of the resource time rows.</summary>
        private string _queueTime;
        private string _setupTime;
        private string _runTime;
        private string _stockTime;
    }
}
