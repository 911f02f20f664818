namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>The child table whose line was made current last (SetCurrentLine); null before any.</summary>
        public ChildBeans CurrentChild { get; internal set; }
    }
}
