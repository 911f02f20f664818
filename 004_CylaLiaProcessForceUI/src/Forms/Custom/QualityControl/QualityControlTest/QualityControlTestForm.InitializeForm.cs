namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UI.Tools;
    using SAPbouiCOM;

    internal partial class QualityControlTestForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
    }
}
