/*
 * Holds one column's settings: an id plus width, visibility and editability. The one-argument
 * constructor defaults these to 50, visible and editable.
 */
namespace CylaLia.ProcessForce.Tools.ColumnConfiguration
{
#pragma warning disable SA1401
#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents column configuration values.
	/// </summary>
	internal class ColumnConfiguration
	{
		public ColumnConfiguration(string id)
		{
			this.Id = id;
			this.Width = 50;
			this.IsVisible = true;
			this.IsEditable = true;
		}

		/// <summary>
		/// Stores every value exactly as passed, so a null id or a negative width is kept
		/// unchanged.
		/// </summary>
		public ColumnConfiguration(string id, int width, bool isVisible, bool isEditable)
		{
			this.Id = id;
			this.Width = width;
			this.IsVisible = isVisible;
			this.IsEditable = isEditable;
		}

		public string Id { get; set; }

		public int Width { get; set; }

		public bool IsVisible { get; set; }

		public bool IsEditable { get; set; }
	}
}
