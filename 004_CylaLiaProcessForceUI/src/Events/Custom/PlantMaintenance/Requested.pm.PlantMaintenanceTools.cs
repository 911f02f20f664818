using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    partial class PlantMaintenanceTools
    {
        // The same look-up as in PlantMaintenanceTools.10.cs, which stays out of the build (its
        // inspection reading screen helpers need InspectionReading.UISetFormControls); this copy goes
        // once that piece builds.
        private static bool IsFixedAssetEnabled()
        {
            QueryManager qmOADM = new QueryManager();
            qmOADM.SimpleTableName = "OADM";
            qmOADM.SetSimpleResultFields(new string[] { "InstFixAst" });

            using (var recOADM = qmOADM.ExecuteSimpleParameters(""))
            {
                if (recOADM.RecordCount == 0) { return false; }
                return (recOADM.Fields.Item("InstFixAst").Value.Equals("Y"));
            }
        }
    }
}
