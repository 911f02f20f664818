/*
 * These methods keep a maintenance order template form's route material rows in step with a chosen
 * material list. Both read the "RTempMO" user data source as a template line number and stop
 * unless it parses to a non-negative integer. They then build a template document from the form,
 * delete the route materials tied to that line, and load the document back into the form.
 * SetRouteMaterialsList adds rows copied from the list's material data. SetRouteMaterialsClassCode
 * instead stores a new class code and blanks the list code and description.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        internal static void SetRouteMaterialListAccess(SAPbouiCOM.Form form)
        {
            
        }

        internal static void SetRouteMaterialsList(SAPbouiCOM.Form form, string materialListCode, string materialListName, string materialListClass)
        {
            var userDataSources = form.DataSources.UserDataSources;
            var mlCode = userDataSources.Item("RMLCode");
            var mlName= userDataSources.Item("RMLDesc");
            var ml = userDataSources.Item("RMLClass");
            var tmpMainOrderCode = userDataSources.Item("RTempMO");
            try
            {
                int tmpMOcode = -1;
                // A failed TryParse leaves tmpMOcode at 0, so it is forced back to -1. For
                // example, "abc" gives -1 and returns, while "5" gives 5 and continues.
                if (string.IsNullOrEmpty(tmpMainOrderCode.ValueEx) || !int.TryParse(tmpMainOrderCode.ValueEx, out tmpMOcode))
                    tmpMOcode = -1;
                // This return sits inside the try block, so the finally block still releases the
                // data sources.
                if (tmpMOcode < 0)
                    return;
                IMaintenanceOrderTemplate tmpMO = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ODN_TemplateMO);
                tmpMO.LoadFromForm(form);
                // Existing rows for this template line are removed first, so choosing another list
                // replaces the materials instead of adding to them.
                MaintenanceOrderTools.DeleteRouteMaterialsFromUdo(tmpMO, tmpMOcode);
                var routeMaterials = PlantMaintenanceTools.GetMaterialData(materialListCode);
                // If the current row already carries a template line number, an empty row is
                // appended and selected so the copied materials don't overwrite it.
                if (tmpMO.RouteMaterials.U_TemplateLineNo > 0)
                {
                    tmpMO.RouteMaterials.Add();
                    tmpMO.RouteMaterials.SetCurrentLine(tmpMO.RouteMaterials.Count - 1);
                }                    
                foreach (var route in routeMaterials)
                {
                    // On each pass, the last row is selected and filled through the RouteMaterial
                    // cast. Then Add appends the fresh row that the next pass selects.
                    tmpMO.RouteMaterials.SetCurrentLine(tmpMO.RouteMaterials.Count - 1);
                    RouteMaterial row = (tmpMO.RouteMaterials) as RouteMaterial;
                    row.U_TemplateLineNo = tmpMOcode;
                    row.U_MaterialListCode = materialListCode;
                    row.U_MaterialListDesc = materialListName;
                    row.U_MaterialListClass = materialListClass;
                    row.U_ItemCode = route.ItemCode;
                    row.U_ItemName = route.ItemName;
                    row.U_RevisionCode = route.RevisionCode;
                    row.U_Quantity = route.Quantity;
                    row.U_UoM = route.UnitOfMeasure;
                    row.U_WhsCode = route.WarehouseCode;
                    row.U_IssueType = route.IssueType;                    
                    row.Add();
                }
                // The edited rows reach the screen only when the document is written back to the
                // form.
                tmpMO.LoadToForm(form);
            }
            finally
            {
                // The data source items are released before the UserDataSources collection they
                // came from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpMainOrderCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ml);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mlName);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mlCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
            }
        }
   
        internal static void SetRouteMaterialsClassCode(SAPbouiCOM.Form form, string classCode)
        {
            var userDataSources = form.DataSources.UserDataSources;
            var mlCode = userDataSources.Item("RMLCode");
            var mlName= userDataSources.Item("RMLDesc");
            var ml = userDataSources.Item("RMLClass");
            var tmpMainOrderCode = userDataSources.Item("RTempMO");
            try
            {
                int tmpMOcode = -1;
                if (string.IsNullOrEmpty(tmpMainOrderCode.ValueEx) || !int.TryParse(tmpMainOrderCode.ValueEx, out tmpMOcode))
                    tmpMOcode = -1;
                if (tmpMOcode < 0)
                    return;
                // A new class code makes the previously chosen list code and name stale, so both
                // are cleared.
                ml.ValueEx = classCode;
                mlCode.ValueEx = "";
                mlName.ValueEx = "";
                IMaintenanceOrderTemplate tmpMO = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ODN_TemplateMO);
                tmpMO.LoadFromForm(form);
                // The old class's materials are removed from this template line, and no new rows
                // are added here.
                MaintenanceOrderTools.DeleteRouteMaterialsFromUdo(tmpMO, tmpMOcode);
                tmpMO.LoadToForm(form);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpMainOrderCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ml);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mlName);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mlCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
