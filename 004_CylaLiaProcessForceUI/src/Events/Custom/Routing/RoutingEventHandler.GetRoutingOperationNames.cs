/*
 * Maps each distinct operation code used by the given routing operations to its description,
 * fetched in one query. An empty input returns an empty dictionary without running the query.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Queries;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        private Dictionary<string, string> GetRoutingOperationNames(IEnumerable<IRoutingOperations> routingOperations)
        {
            // Duplicate codes are dropped here, so each code is sent to the query only once.
            var codes = routingOperations.Select(k => k.U_OprCode).Distinct();
            if (!codes.Any())
            {
                return new Dictionary<string, string>();
            }

            var oprCodeDictionary = new Dictionary<string, string>();

            using (var recordSet = Query.TechnologyQueries.GetRoutingOperationNames("", codes))
            {
                var fields = recordSet.Fields;
                // Column 0 is read as the code and column 1 as the description.
                var itemCode = fields.Item(0);
                var itemDescription = fields.Item(1);

                // MoveNext advances one row each pass, so RecordCount rows are read; a code
                // returned twice would make Add throw.
                for (var i = 0; i < recordSet.RecordCount; i++)
                {
                    // Keys are codes and values are descriptions, so operations may share a
                    // description.
                    oprCodeDictionary.Add(itemCode.Value, itemDescription.Value);
                    recordSet.MoveNext();
                }
            }

            return oprCodeDictionary;
        }
    }
}
