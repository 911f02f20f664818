/*
 * After a data update on a form of type "136", makes sure a VersionModel record exists and writes
 * the running assembly's four-part version into it whenever the settings master data holds a
 * different database version; HandleEvent limits the handling to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Managers;
using CylaLia.ProcessForce.Models.Utils;
namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{

    [EnableEvent("136")]
    internal class CompanyDetailsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            ModelDataManager<VersionModel> manager = ModelDataManager<VersionModel>.GetInstance();
            VersionModel version = manager.DataModel;
            // With no version record loaded, one is created first so the later update has a record
            // to write to.
            if (version == null)
            {
                manager.Create(new VersionModel());
                version = manager.DataModel;
            }  
            ModelDataManager<SettingsModel> settingsManager = ModelDataManager<SettingsModel>.GetInstance();
            SettingsModel settings = settingsManager.GetMasterData();
            // Record 0 is reloaded and overwritten only when the stored database version differs
            // from the assembly's four-part version.
            if (settings.DBVersion.isNOTEqual(AssemblyVersionGetter.Version._4Parts))
            {
                version.GetByKey(0);
                version.Version = AssemblyVersionGetter.Version._4Parts;
                version.Update();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "136";
        }
    }
}
