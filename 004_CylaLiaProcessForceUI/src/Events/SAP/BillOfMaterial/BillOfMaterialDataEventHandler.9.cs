/*
 * Handles the data-load event of SAP forms of type "672" and redirects it to a ProcessForce
 * master-data form. HandleEvent limits the handler to that form type. OnFormDataLoadAfter acts
 * only when standard production is not enabled and the user is not denied the "DORBEFEN_2" UI. In
 * that case OpenBOMFORM looks up a BOM code for the loaded item and opens it. It then closes the
 * original form on a background task.
 */
using System;
using System.Threading.Tasks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Catalog.BillOfMaterial;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        //Following delegate allows to override user defined logic of opening the form matching user authorization.
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //YOUR CODE STARTS HERE
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
                {
                    // Any result other than NotAllowdForUSer lets the redirect go ahead, including
                    // other missing-license kinds.
                    var result = CylaLia.Core.Licencing.PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2");
                    if (result != CylaLia.Core.Licencing.MissingLicenseType.NotAllowdForUSer)
                    {
                        OpenBOMFORM(businessObjectInfo);
                        // Bubbling is cleared again here after OpenBOMFORM has already cleared it.
                        base.SetBubbleEvent(false);
                    }

                }

                //YOUR CODE FINISHES HERE
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // The item code comes from the first row of the form's OITT data source and is
                // trimmed before the lookup.
                string itemCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
                string bomCode = String.Empty;
                using (var rc = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, itemCode))
                {
                    if (rc.RecordCount != 0)
                    {
                        // Only the first field of the first returned record is used; with no
                        // records, bomCode stays empty.
                        bomCode = rc.Fields.Item(0).Value;
                    }
                }
                // With an empty code, no form is opened, but bubbling is still stopped and the
                // original form is still closed below.
                if (!string.IsNullOrEmpty(bomCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_2", (string)bomCode);
                }

                base.SetBubbleEvent(false);

                // The form is captured before the task starts so that the closure refers to this
                // form object.
                Form frm = binfo.CurrentForm;
                new Task(() =>
                {
                    try
                    {
                        // The close runs on a separate task after a one-second pause, rather than
                        // inside this handler; any exception from Close is swallowed.
                        System.Threading.Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch 
                    {
                      
                    }
                    return;
                }).Start();
            }
            catch (Exception e)
            {
                throw;
            }

    
}
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events whose FormTypeEx is "672" are handled.
                return businessObjectInfo.FormTypeEx == "672";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
