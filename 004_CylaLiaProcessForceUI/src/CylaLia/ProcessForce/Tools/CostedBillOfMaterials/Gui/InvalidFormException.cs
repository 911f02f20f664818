// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using System;

#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents errors that occur because a form is invalid for the purpose needed.
	/// </summary>
	internal class InvalidFormException : Exception
	{
		/// <summary>
		/// Parameterless: the exception type alone tells callers the form is unsuitable, with no
		/// further detail.
		/// </summary>
		public InvalidFormException()
		{
			// no-op
		}
	}
}
