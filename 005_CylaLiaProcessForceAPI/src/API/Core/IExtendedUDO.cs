namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A UDO whose computed fields (formulas) follow the fields they are computed from.
    /// </summary>
    public interface IExtendedUDO
    {
        bool RecalcRequired();
        bool RecalcRequired(string tableName, string alias, int line);
        void RecalcFormulasNew();
    }
}
