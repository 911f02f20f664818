namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Whether the bean keeps its fields in field dictionaries (set by field name) rather than in
        /// properties of its own: every bean here does.
        /// </summary>
        public bool NewMechanism
        {
            get { return true; }
        }
    }
}
