/*
 * After adds and updates on the filtered forms, the handler runs CostAccounting for the affected
 * business objects. Every exception is caught and ignored, so these handlers never interrupt the
 * add or update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.CostAccounting;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalJournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent]
    [CylaLia.Core.UI.Attributes.ApplyFilter(new string[]
{
"10000005",
"10000003",
"720",
"721",
"940",
"700001",
"65214",
"65213",
"142",
"143",
"182",
"141",
"181",
"60092",
"139",
"140",
"180",
"133",
"179",
"6091",
"392",
"170",
"171",
"172",
"426",
"427",
})]
    public class AdditionalJournalEntriesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool InPF = false;
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // The constructor does the work, and it runs only after a successful add.
                    new CostAccounting.CostAccounting(businessObjectInfo, ref InPF);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool InPF = false;
            try
            {
                // This case returns early and does not check ActionSuccess.
                if (businessObjectInfo.FormTypeEx == "10000005" && businessObjectInfo.Type == "10000003")

                {
                    // Each returned row supplies a PmntID entry and an ObjCrtType, and
                    // CostAccounting runs once per row. The record set is disposed after the loop.
                    using (var rs = Query.SystemQueries.GetAdtJeForCompicatedTypes(""))
                    {
                        if(rs.RecordCount > 0 )
                        {
                            rs.MoveFirst();
                            while (!rs.EoF)
                            {
                                // The cast throws if the value is not an int. The catch then skips
                                // all remaining rows.
                                int DocEntry = (int)rs.Fields.Item("PmntID").Value;
                                string ObjType = Convert.ToString(rs.Fields.Item("ObjCrtType").Value);
                                new CostAccounting.CostAccounting("", DocEntry, ObjType, ref InPF);
                                rs.MoveNext();
                            }
                        }
                    }
                    
                    return;
                }

                // Type "30" is excluded. For any type other than "46" or "24", an update does
                // nothing.
                if(businessObjectInfo.ActionSuccess && businessObjectInfo.Type != "30")
                {
                    if(businessObjectInfo.Type == "46" || businessObjectInfo.Type == "24")
                    {
                        var ccObject = new CostAccounting.CostAccounting(ref InPF);
                        var _xmlString = businessObjectInfo.ObjectKey;
                        int objType = Convert.ToInt32(businessObjectInfo.Type);
                        // The document entry is read from the ObjectKey XML. CostAccounting runs
                        // again only when the update method returns true.
                        int objEntry = ccObject.GetDocEntryFromXML(_xmlString);
                        if(ccObject.UpdatePaymentDocumentAdditionalJournalEntries(objType, objEntry))
                        {
                            new CostAccounting.CostAccounting(businessObjectInfo, ref InPF);
                        }
                    }
                }
            }
            catch{
                //Do nothing 
            }
        }

        // The filter above already names the forms whose data events this handler takes.
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return true;
        }
    }
}
