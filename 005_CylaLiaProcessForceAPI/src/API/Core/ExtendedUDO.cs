namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A UDO with computed fields: any field set (header or line) marks its formulas for
    /// recalculation; RecalcFormulasNew recomputes them through RecalcFormulas.
    /// </summary>
    public abstract partial class ExtendedUDO : UDOBean, IExtendedUDO
    {
        private bool recalcRequired;

        protected ExtendedUDO(string token) : base(token)
        {
        }

        protected override void FieldChanged()
        {
            recalcRequired = true;
        }

        public bool RecalcRequired()
        {
            return recalcRequired;
        }

        /// <summary>
        /// Whether a change of the field bound to a form item (its table as the form binds it, with
        /// or without '@', its alias and line) calls for recalculation: as any field set marks the
        /// formulas, a field of the object's header or lines does.
        /// </summary>
        public bool RecalcRequired(string tableName, string alias, int line)
        {
            string table = tableName.TrimStart('@');
            return table == TableName || Childs.ContainsKey(table);
        }

        public void RecalcFormulasNew()
        {
            RecalcFormulas();
            recalcRequired = false;
        }

        /// <summary>Recomputes the object's formula fields; an object without formulas has nothing to do.</summary>
        public virtual void RecalcFormulas()
        {
        }
    }
}
