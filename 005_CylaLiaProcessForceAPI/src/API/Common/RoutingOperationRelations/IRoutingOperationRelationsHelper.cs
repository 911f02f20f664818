using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Common.RoutingOperationRelations
{
    /// <summary>
    /// The relation lines of a routing (operation U_BaseLine after operation U_POprLine), written from the
    /// relation manager of 004, which reads and edits them; as a collection, the current line.
    /// </summary>
    public interface IRoutingOperationRelationsHelper : IUDOChildBean, IEnumerable<IRoutingOperationRelationsHelper>
    {
        int U_LineNum { get; set; }
        int U_BaseLine { get; set; }
        int U_POprLine { get; set; }
        /// <summary>The code of the operation the line names (U_POprLine), as the relation grid shows it.</summary>
        string OprCode { get; }
        void FillLinesForOperation(int operationLineNum);
    }
}
