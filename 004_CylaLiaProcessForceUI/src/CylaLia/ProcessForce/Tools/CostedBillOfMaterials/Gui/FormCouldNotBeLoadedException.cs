// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using System;
	using System.Diagnostics.CodeAnalysis;

#pragma warning disable SA1649
#pragma warning disable CS1591

	/// <summary>
	/// Represents errors that occur because a form could not be loaded.
	/// </summary>
	internal class FormCouldNotBeLoadedException : Exception
	{
		/// <summary>
		/// Takes no arguments, so the exception says nothing about which form failed to load or
		/// why.
		/// </summary>
		public FormCouldNotBeLoadedException()
		{
			// no-op
		}
	}
}
