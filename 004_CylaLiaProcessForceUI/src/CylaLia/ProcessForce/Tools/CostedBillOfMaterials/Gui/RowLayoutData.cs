// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using SAPbouiCOM;

#pragma warning disable SA1401
#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents row layout information.
	/// </summary>
	internal class RowLayoutData
	{
		public int RowNo { get; set; }

		public BoFontStyle FontStyle { get; set; }

		// R For -1 -> default
		public int BackgroundColor { get; set; }

		// R For -1 -> default
		public int FontColor { get; set; }

		public RowLayoutData()
		{
			// A default instance is row 0 with a plain font and -1 for both colors, so both colors
			// are left at their defaults.
			this.RowNo = 0;
			this.FontStyle = BoFontStyle.fs_Plain;
			this.BackgroundColor = -1;
			this.FontColor = -1;
		}

		public RowLayoutData(int rowNo, BoFontStyle fontStyle)
		{
			this.RowNo = rowNo;
			this.FontStyle = fontStyle;
			// Unlike the parameterless constructor, both colors become 0 here rather than -1, so
			// this row does not keep the default colors.
			this.BackgroundColor = 0;
			this.FontColor = 0;
		}

		/// <summary>
		/// Colors are stored as given, so pass -1 for either one to keep its default.
		/// </summary>
		public RowLayoutData(int rowNo, BoFontStyle fontStyle, int backColor, int fontColor)
		{
			this.RowNo = rowNo;
			this.FontStyle = fontStyle;
			this.BackgroundColor = backColor;
			this.FontColor = fontColor;
		}
	}
}
