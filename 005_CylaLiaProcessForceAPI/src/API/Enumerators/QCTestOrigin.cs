namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>How a quality control test came to be: made by the program or by a user.</summary>
    public enum QCTestOrigin
    {
        [DatabaseValue("A")]
        Automatically,
        [DatabaseValue("M")]
        Manually,
    }
}
