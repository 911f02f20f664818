namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDOChildBean
    {
        ChildBeans CurrentChild { get; }
    }
}
