using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The handler's state that its pieces .33 and .5.3 read and write, and the object factory .4.3 calls, which no file of the first commit declares.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Set while the attachments' display button clicks the attachment cell, so that press is let through.</summary>
        private bool isDisplayAttachment;
        /// <summary>The form's mode and the order's stored status when its OK/Add/Update button was pressed.</summary>
        private BoFormMode previousFormMode;
        private ManufacturingOrderStatus prevoiusMorStatus;
        /// <summary>The order's status before the status combo box changes it.</summary>
        private ManufacturingOrderStatus previousStatus;
        /// <summary>The co-product/scrap issue type cell last read (row, matrix, value) and whether it was read.</summary>
        private int rowNumber;
        private bool changed;
        private string previousItemUID;
        private string comboValue;
        /// <summary>The form's mode before a key in the remarks or journal entry field.</summary>
        private BoFormMode modeBeforeKeyPassedAtRemarks;

        /// <summary>The handler's object factory: a new manufacturing order (the object of the handler's screen).</summary>
        private static class UDOFactory
        {
            internal static object CreateDocument()
            {
                return UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            }
        }
    }
}
