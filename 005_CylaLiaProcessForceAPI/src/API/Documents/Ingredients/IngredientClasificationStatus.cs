using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>
    /// Status of an ingredient's certificate (U_Status, two characters): the screens show and take
    /// "NA", "P" and "A"; NotSet and NA are the same status.
    /// </summary>
    public enum IngredientClasificationStatus
    {
        [DatabaseValue("NA")]
        NotSet,
        [DatabaseValue("NA")]
        NA = NotSet,
        [DatabaseValue("P")]
        Pending,
        [DatabaseValue("A")]
        Approved,
    }
}
