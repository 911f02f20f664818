// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools.Converters
{
    public partial class DoubleConverter
    {
        /// <summary>A number as a data table's text cell takes it (dot as separator), as the pick receipt's batch selector writes a bin quantity.</summary>
        public string Convert(double value)
        {
            return ConvertToUIDot(value);
        }
    }
}
