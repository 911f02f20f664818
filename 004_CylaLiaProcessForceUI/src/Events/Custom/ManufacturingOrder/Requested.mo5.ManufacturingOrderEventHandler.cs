using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Empties a status combo box before its allowed values are added again.</summary>
        private static void ClearComboBox(ComboBox comboBox)
        {
            UITools.ClearComboBox(comboBox);
        }
    }
}
