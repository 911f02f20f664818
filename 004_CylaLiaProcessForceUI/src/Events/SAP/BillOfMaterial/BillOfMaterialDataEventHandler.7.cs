/*
 * When a form of type "672" has loaded its data, the standard-production setting is off and the
 * current user holds any licence for "DORBEFEN_2", this handler redirects to another form. It
 * reads the loaded code, looks up the matching record to open, and opens it as a master-data form.
 * It then stops the event from bubbling and closes the original form about a second later on a
 * background task.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.Licencing;
using CylaLia.Core.Service;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System.Threading.Tasks;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    [ExtremeDiagnostics(MinimalLevel = LogLevel.Debug) ] 
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The setting is looked up with an empty first argument and the signature of the
            // current company's user.
            if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("",Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
            {
                // Any result except NoLicense lets the redirect go ahead.
                if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.NoLicense)
                {
                    OpenBOMFORM(businessObjectInfo);
                    SetBubbleEvent(false);
                }
            }
        }

        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            // The code comes from row 0 of the "OITT" data source, with surrounding whitespace
            // trimmed.
            var code = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
            string progCode = string.Empty;

            using (var recordSet = Query.SystemQueries.GetFirstBOMToOpen(string.Empty, code))
            {
                // Only the first field of the first row is used. An empty result leaves progCode
                // empty, so no form is opened.
                if (recordSet.RecordCount > 0)
                {
                    progCode = recordSet.Fields.Item(0).Value;
                }
            }

            if (!string.IsNullOrEmpty(progCode))
            {
                FormOpener.OpenMasterDataForm("DORBEFEN_2", progCode, ObjectTypes.BOMProductionProduct, false);
            }

            SetBubbleEvent(false);
            var frm = binfo.CurrentForm;
            // The close waits 1000 ms on a separate task, and any exception it throws is
            // swallowed.
            Task task = new Task(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    frm.Close();
                }
                catch { }

            });
            task.Start();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for form type "672" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "672";
        }
    }
}
