/*
 * After a batch details form (type 65053) loads its data, the handler reads the item code and
 * system number from the OBTN data source and finds the matching additional batch table code. It
 * opens that record in form DORBEFEN_85, or shows a translated error when none exists. It then
 * cancels bubbling and closes the batch details form from a background task about a second later.
 */
using System;
using System.Threading.Tasks;

using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventArgs;
using CylaLia.Core.DI.UI;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.XML;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using System.Threading;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchDetails
{
    [EnableEvent("65053")]
    class batchDetailsDataEventhandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var DBDS = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OBTN");
            var itemCode = DBDS.GetValue("ItemCode", 0).Trim();
            var sysNumber = Convert.ToInt32(DBDS.GetValue("SysNumber", 0));
            string tmpAdditionalTableCode = GetAdtCode(itemCode, sysNumber);

            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

            if (string.IsNullOrEmpty(tmpAdditionalTableCode))
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddtBatchNotCreated"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            else            
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", tmpAdditionalTableCode, ObjectTypes.BatchAdditionalTable, false);
            
            // Bubbling is cancelled whether or not a record was found.
            this.SetBubbleEvent(false);

            // The task waits about a second before closing the form and discards any exception
            // thrown by Close.
            Task t = new Task(() => {
                try
                {
                    Thread.Sleep(1000);
                    frm.Close();
                }
                catch { }

            });
            t.Start();

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "65053";
        }

        private String GetAdtCode(String ic, int sys)
        {
            QueryManager qM = new QueryManager();
            qM.SimpleTableName = "@DORBEFEN_OABT";
            qM.SetSimpleResultFields(new string[] { "Code" });
            qM.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_SysNumber" });
            using (var recordset = qM.ExecuteSimpleParameters("", ic, sys))
            {
                return recordset.Fields.Item("Code").Value;
            }
        }
    }
}
