using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    // No file of the first commit holds the order screen's data handler. As the template screen's
    // (MaintenanceOrderTemplateDataEventHandler.7): after an add and a load the route grids and the route
    // template picker are emptied, so the next or found order shows none of the previous order's route lines.
    // Before an add or an update the order drops the lines it does not save (MaintenanceOrder.Validate), as the
    // template screen's handler (MaintenanceOrderTemplateDataEventHandler.2) has its template do.
    [EnableEvent("DORBEFEN_MainOrd")]
    internal class MaintenanceOrderDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IMaintenanceOrder udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            udo.LoadFromForm(businessObjectInfo.CurrentForm, true);
            if (!udo.LoadToFormBeforeAdd(businessObjectInfo.CurrentForm))
                SetBubbleEvent(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IMaintenanceOrder udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            udo.LoadFromForm(businessObjectInfo.CurrentForm, true);
            if (!udo.LoadToFormBeforeUpdate(businessObjectInfo.CurrentForm))
                SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            MaintenanceOrderEventHandler.ClearMaterialListDataSourcess(businessObjectInfo.CurrentForm);
            MaintenanceOrderEventHandler.ClearCurrentTablesAndMatrixes(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IMaintenanceOrder udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            udo.LoadFromForm(form);
            MaintenanceOrderEventHandler.LoadMaterialTemplatesComboValues(form, udo);
            MaintenanceOrderEventHandler.ClearMaterialListDataSourcess(form);
            MaintenanceOrderEventHandler.ClearCurrentTablesAndMatrixes(form);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrd";
        }
    }
}
