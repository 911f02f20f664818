using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller: the QC test screen's choose-from-list handler (QualityControlTestEventHandler.10),
    // which gives each property line it adds the default status.
    public partial interface IQualityControlTest2
    {
        /// <summary>The general settings' default status of a new property line (U_DefaultPropertyTestStatus).</summary>
        string DefaultPropertyTestStatus { get; }
    }

    public partial class QualityControlTest2
    {
        public string DefaultPropertyTestStatus
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_CONFIG", "U_DefaultPropertyTestStatus", "Code", "1") ?? string.Empty; }
        }
    }
}
