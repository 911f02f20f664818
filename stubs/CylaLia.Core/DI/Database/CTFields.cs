// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GantDataPreparer.DataTypes.cs: rows built from a record set's fields).

namespace CylaLia.Core.DI.Database
{
    /// <summary>The fields of a record set's current row.</summary>
    public interface ICTFields
    {
        int Count { get; }

        CTField Item(object index);
    }

    public partial class CTFields : ICTFields
    {
    }
}
