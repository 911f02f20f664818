/*
 * Keeps the route materials of one route order line on the maintenance order form in step with the
 * material list chosen for it. Each method reads that line number from the form's user data source
 * RTempMO and does nothing unless it parses to zero or more. It then fills a maintenance order
 * object from the form and drops that line's route materials with
 * MaintenanceOrderTools.DeleteRouteMaterialsFromUdo. It changes what it must and writes the object
 * back to the form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Clears the chosen material list (code and description) of the route order line and
        /// removes its route materials. RMLClass is fetched but its value is left as it is.
        /// </summary>
        internal static void SetRouteMaterialListAccess(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.UserDataSources dataSources = form.DataSources.UserDataSources;
            SAPbouiCOM.UserDataSource routeMaterialListCode = dataSources.Item("RMLCode");
            SAPbouiCOM.UserDataSource routeMaterialListName = dataSources.Item("RMLDesc");
            SAPbouiCOM.UserDataSource routeMaterialListClass = dataSources.Item("RMLClass");
            SAPbouiCOM.UserDataSource tempMaintanceOrderKey = dataSources.Item("RTempMO");

            try
            {
                int mainOrderLineNo = -1;
                if (string.IsNullOrEmpty(tempMaintanceOrderKey.ValueEx) || !int.TryParse(tempMaintanceOrderKey.ValueEx, out mainOrderLineNo))
                {
                    mainOrderLineNo = -1;
                }

                if (mainOrderLineNo < 0)
                    return;

                routeMaterialListCode.ValueEx = "";
                routeMaterialListName.ValueEx = "";
                IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                // The order is filled from the form rather than read by key. LoadToForm below
                // writes the changed object back to the same form.
                maintenanceOrder.LoadFromForm(form);

                MaintenanceOrderTools.DeleteRouteMaterialsFromUdo(maintenanceOrder, mainOrderLineNo);

                maintenanceOrder.LoadToForm(form);
            }
            finally
            {
                // Released in reverse order of fetching. The finally block also runs on the early
                // return above.
                Memory.ReleaseComObject(tempMaintanceOrderKey);
                Memory.ReleaseComObject(routeMaterialListClass);
                Memory.ReleaseComObject(routeMaterialListName);
                Memory.ReleaseComObject(routeMaterialListCode);
                Memory.ReleaseComObject(dataSources);
            }

        }

        /// <summary>
        /// Replaces the route materials of the route order line with the materials of the list
        /// materialListCode. Each new line is tagged with the line number and the list's code, name
        /// and class. Unlike the other two methods, it leaves RMLCode, RMLDesc and RMLClass
        /// untouched.
        /// </summary>
        internal static void SetRouteMaterialsList(SAPbouiCOM.Form form, string materialListCode, string materialListName, string materialListClass)
        {
            SAPbouiCOM.UserDataSources dataSources = form.DataSources.UserDataSources;
            SAPbouiCOM.UserDataSource tempMaintanceOrderKey = dataSources.Item("RTempMO");

            try
            {
                int mainOrderLineNo = -1;
                if (string.IsNullOrEmpty(tempMaintanceOrderKey.ValueEx) || !int.TryParse(tempMaintanceOrderKey.ValueEx, out mainOrderLineNo))
                {
                    mainOrderLineNo = -1;
                }

                if (mainOrderLineNo < 0)
                    return;

                IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                maintenanceOrder.LoadFromForm(form);

                // The line's old materials are removed first, so choosing the same list twice does
                // not add its materials twice.
                MaintenanceOrderTools.DeleteRouteMaterialsFromUdo(maintenanceOrder, mainOrderLineNo);

                List<MaterialData> materialsData = PlantMaintenanceTools.GetMaterialData(materialListCode);

                // When the current line's U_MainOrderLineNo is above zero, a new line is appended
                // and made current. Otherwise the current line is filled first.
                if (maintenanceOrder.RouteMaterials.U_MainOrderLineNo > 0)
                {       //create new line only if some data was filled in line (MO),
                    maintenanceOrder.RouteMaterials.Add(); // go to next line 
                    maintenanceOrder.RouteMaterials.SetCurrentLine(maintenanceOrder.RouteMaterials.Count - 1);
                }


                // Each pass fills the last line and then appends a new one. Two materials give two
                // filled lines followed by one unfilled line. With no materials, only the removal
                // and the step above take effect.
                foreach (MaterialData materialData in materialsData)
                {
                    maintenanceOrder.RouteMaterials.SetCurrentLine(maintenanceOrder.RouteMaterials.Count - 1);

                    maintenanceOrder.RouteMaterials.U_MainOrderLineNo = mainOrderLineNo;
                    maintenanceOrder.RouteMaterials.U_MaterialListCode = materialListCode;
                    maintenanceOrder.RouteMaterials.U_MaterialListDesc = materialListName;
                    maintenanceOrder.RouteMaterials.U_MaterialListClass = materialListClass;

                    maintenanceOrder.RouteMaterials.U_ItemCode = materialData.ItemCode;
                    maintenanceOrder.RouteMaterials.U_ItemName = materialData.ItemName;
                    maintenanceOrder.RouteMaterials.U_RevisionCode = materialData.RevisionCode;
                    maintenanceOrder.RouteMaterials.U_Quantity = materialData.Quantity;
                    maintenanceOrder.RouteMaterials.U_UoM = materialData.UnitOfMeasure;
                    maintenanceOrder.RouteMaterials.U_WhsCode = materialData.WarehouseCode;
                    maintenanceOrder.RouteMaterials.U_IssueType = materialData.IssueType;

                    maintenanceOrder.RouteMaterials.Add();
                }

                // Written back once, after all lines are set.
                maintenanceOrder.LoadToForm(form);
            }
            finally
            {
                Memory.ReleaseComObject(tempMaintanceOrderKey);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Sets the route order line's material list class to classCode and clears the chosen list
        /// code and description. It then removes the line's route materials, so the line holds none
        /// until a list is chosen again.
        /// </summary>
        internal static void SetRouteMaterialsClassCode(SAPbouiCOM.Form form, string classCode)
        {
            SAPbouiCOM.UserDataSources dataSources = form.DataSources.UserDataSources;
            SAPbouiCOM.UserDataSource routeMaterialListCode = dataSources.Item("RMLCode");
            SAPbouiCOM.UserDataSource routeMaterialListName = dataSources.Item("RMLDesc");
            SAPbouiCOM.UserDataSource routeMaterialListClass = dataSources.Item("RMLClass");
            SAPbouiCOM.UserDataSource tempMaintanceOrderKey = dataSources.Item("RTempMO");

            try
            {
                int mainOrderLineNo = -1;
                if (string.IsNullOrEmpty(tempMaintanceOrderKey.ValueEx) || !int.TryParse(tempMaintanceOrderKey.ValueEx, out mainOrderLineNo))
                {
                    mainOrderLineNo = -1;
                }

                if (mainOrderLineNo < 0)
                    return;

                // Set only after a valid line number is found. Without one, RMLClass keeps its old
                // value.
                routeMaterialListClass.ValueEx = classCode;
                routeMaterialListCode.ValueEx = "";
                routeMaterialListName.ValueEx = "";
                IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                maintenanceOrder.LoadFromForm(form);

                MaintenanceOrderTools.DeleteRouteMaterialsFromUdo(maintenanceOrder, mainOrderLineNo);

                maintenanceOrder.LoadToForm(form);
            }
            finally
            {
                Memory.ReleaseComObject(tempMaintanceOrderKey);
                Memory.ReleaseComObject(routeMaterialListClass);
                Memory.ReleaseComObject(routeMaterialListName);
                Memory.ReleaseComObject(routeMaterialListCode);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
