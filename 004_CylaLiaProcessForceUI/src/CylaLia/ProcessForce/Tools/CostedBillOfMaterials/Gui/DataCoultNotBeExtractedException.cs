// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using System;

#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents errors that occur because no data could be extracted from a form.
	/// </summary>
	internal class DataCoultNotBeExtractedException : Exception
	{
		/// <summary>
		/// Carries no message and no inner exception, so callers learn only the type of failure,
		/// not which form or field failed.
		/// </summary>
		public DataCoultNotBeExtractedException()
		{
			// no-op
		}
	}
}
