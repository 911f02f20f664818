namespace CylaLia.Core.UI.Tools.Converters
{
    public partial class DoubleConverter
    {
        /// <summary>A number as a data source takes it (dot as separator).</summary>
        public string Convert(double value)
        {
            return ConvertToUIDot(value);
        }
    }
}
