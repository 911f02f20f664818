namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface IUDOField
    {
        string GetName();
        string GetDescription();
    }

    public partial class UDOTableField
    {
        public string GetName() { return Name; }

        public string GetDescription() { return Description; }
    }
}
