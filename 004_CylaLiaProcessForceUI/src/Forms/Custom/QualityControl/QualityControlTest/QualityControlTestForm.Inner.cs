using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {

    }
}
