namespace CylaLia.ProcessForce.API.Enumerators
{
    public enum YesNoType
    {
        [DatabaseValue("Y")]
        Yes,
        [DatabaseValue("N")]
        No,
    }
}
