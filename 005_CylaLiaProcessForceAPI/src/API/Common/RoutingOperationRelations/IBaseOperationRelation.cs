using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Common.RoutingOperationRelations
{
    /// <summary>
    /// A routing operation as the operation relations screen edits it (its relation settings), written
    /// from the relation manager of 004, which reads and sets these members.
    /// </summary>
    public interface IBaseOperationRelation
    {
        int U_LineNum { get; set; }
        string U_OprCode { get; set; }
        int U_OprSequence { get; set; }
        YesNoType U_HasRelations { get; set; }
        OperationRelationType U_RelationType { get; set; }
        double U_OprOverlayQty { get; set; }
        string U_OprOverlayCode { get; set; }
        int U_OprOverlayId { get; set; }
    }
}
