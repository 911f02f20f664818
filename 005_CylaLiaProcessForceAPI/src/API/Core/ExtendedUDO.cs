namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A UDO with computed fields: any field set (header or line) marks its formulas for
    /// recalculation; RecalcFormulasNew recomputes them through RecalcFormulas.
    /// </summary>
    public abstract class ExtendedUDO : UDOBean, IExtendedUDO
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

        public void RecalcFormulasNew()
        {
            RecalcFormulas();
            recalcRequired = false;
        }

        /// <summary>Recomputes the object's formula fields; an object without formulas has nothing to do.</summary>
        protected virtual void RecalcFormulas()
        {
        }
    }
}
