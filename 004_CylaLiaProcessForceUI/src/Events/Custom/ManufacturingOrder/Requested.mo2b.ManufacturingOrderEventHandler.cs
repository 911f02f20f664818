using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        // As the first commit's other pieces of this class (.9, .4.3) have it; the built pieces call it (.8).
        /// <summary>
        /// Returns the codes of test protocol templates used for a retest of the item, evaluated at
        /// the company date; an empty item code gives an empty list without querying.
        /// </summary>
        private List<string> GetTestProtocols(string itemCode, string revCode)
        {
            List<string> retValue = new List<string>();
            if (string.IsNullOrEmpty(itemCode)) return retValue;
            DateTime CompanyDate = ConnectionHolder.GetCompanyDate();
            // With no revision given, the item's default revision is looked up so the template
            // query always receives a revision.
            if (string.IsNullOrEmpty(revCode))
            {
                revCode = Query.ItemDetailsQueries.GetDefaultRevision(string.Empty,itemCode).Fields.Item(0).Value;
            }
            using (var dr = Query.QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetestForMOR(string.Empty, CompanyDate, itemCode, revCode))
            {
                while (!dr.EoF)
                {
                    retValue.Add(dr.Fields.Item("Code").Value);
                    dr.MoveNext();
                }
            }
            return retValue;
        }
    }
}
