/*
 * When a form of type "672" finishes loading data, this handler can replace it with another form.
 * HandleEvent limits handling to that form type. OnFormDataLoadAfter then checks the three-level
 * settings query and the user's permission for "DORBEFEN_2", and calls OpenBOMFORM. OpenBOMFORM
 * reads the loaded OITT code, looks up the bill of materials to open, and opens it in the
 * "DORBEFEN_2" master data form. It then closes the original form after a delay.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Queries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The check passes an empty string and the current company's user signature. Only
                // a false result moves on to the permission check.
                if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    // Any permission result other than Missing lets the replacement go ahead.
                    if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.Missing)
                    {
                        OpenBOMFORM(businessObjectInfo);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
               throw;
            }
        }
        [Log]
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // Row 0 of the OITT data source holds the loaded record's Code. It is trimmed so
                // that padding does not affect the lookup.
                var code = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
                string bomType = string.Empty;
                using (var rec = API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, code))
                {
                    if (rec.RecordCount != 0)
                    {
                        // The first field of the first row becomes the key to open. An empty
                        // result leaves bomType empty.
                        bomType = rec.Fields.Item(0).Value;
                    }
                }
                // If no bill of materials is found, no form opens, but the original form is still
                // closed below.
                if (!string.IsNullOrEmpty(bomType))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_2", bomType, API.Core.ObjectTypes.BillOfMaterials);
                }
                SetBubbleEvent(false);
                var frm = binfo.CurrentForm;
                // The captured form closes on a separate task after 1000 ms, so this handler
                // returns first. Any error while closing is ignored.
                new System.Threading.Tasks.Task(() => { try { System.Threading.Thread.Sleep(1000); frm.Close(); } catch { } }).Start();
            }
            catch (Exception)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "672";
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
