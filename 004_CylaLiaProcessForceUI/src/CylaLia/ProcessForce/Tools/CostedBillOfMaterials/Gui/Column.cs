// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using System.Diagnostics.CodeAnalysis;

	using CylaLia.ProcessForce.Tools.ColumnConfiguration;

#pragma warning disable SA1401
#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents costed bill of materials' form matrix columns configuration.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1716:Identifiers should not match keywords", Justification = "Reviewed.")]
	internal class Column
	{
		/// <summary>
		/// No constructor sets anything, so until assigned the strings are null, Width is 0 and
		/// every flag is false, unlike ColumnConfiguration's defaults.
		/// </summary>
		public string DataTableId { get; set; }

		public string MatrixId { get; set; }

		/// <summary>
		/// SAP Business One UI field type for the data table column, while MatrixDataType is the
		/// form item type used for the matrix column.
		/// </summary>
		public SAPbouiCOM.BoFieldsType DataType { get; set; }

		public SAPbouiCOM.BoFormItemTypes MatrixDataType { get; set; }

		public bool DisplayDescription { get; set; }

		public bool IsEditable { get; set; }

		public bool IsRightJustified { get; set; }

		public bool IsVisible { get; set; }

		public string Title { get; set; }

		public int Width { get; set; }
	}
}
