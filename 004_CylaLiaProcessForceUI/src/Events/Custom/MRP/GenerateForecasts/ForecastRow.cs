/*
 * Defines ForecastRow, an immutable set of item, revision and warehouse codes and names for one
 * row.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts
{
    internal class ForecastRow
    {
        #region Members

        /// <summary>
        /// All properties are get-only and are set only by the constructors, so a row cannot change
        /// after it is built.
        /// </summary>
        public string  ItemCode    { get; }
        public string  ItemName    { get; }
        public string  ItemGroup   { get; }
        public string  RevisionCode  { get; }
        public string  RevisionName  { get; }
        public string  WarehouseCode { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// The parameterless form gives every field an empty string rather than null.
        /// </summary>
        public ForecastRow()
        {
            ItemCode = "";
            ItemName = "";
            ItemGroup = "";
            RevisionCode = "";
            RevisionName = "";
            WarehouseCode = "";
        }

        /// <summary>
        /// Copies each argument into the matching property unchanged, so a null argument stays
        /// null.
        /// </summary>
        public ForecastRow(string itemCode,
                           string itemName,
                           string itemGroup,
                           string revCode,
                           string revName,
                           string whsCode
                          )
        {
            ItemCode = itemCode;
            ItemName = itemName;
            ItemGroup = itemGroup;
            RevisionCode = revCode;
            RevisionName = revName;
            WarehouseCode = whsCode;
        }
    }

    #endregion
}
