/*
 * When a form of type 65053 finishes loading its data, reads the batch's item code and system
 * number from the first row of its OBTN data source. It then looks up the matching Code in the
 * @DORBEFEN_OABT table and opens that record's master data form, or reports on the status bar that
 * none exists. The original form is closed from a background task after a one-second wait.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchDetails
{
	using CylaLia.Core.Connection;
	using CylaLia.Core.DI.Database;
	using CylaLia.Core.UI.Events;
	using CylaLia.ProcessForce.API.Core;
	using CylaLia.Core.UI.Attributes;
	using CylaLia.ProcessForce.API.BatchDetails;
	using SAPbouiCOM;
	using System;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Threading.Tasks;
	using CylaLia.ProcessForce.API.UI;
	using CylaLia.Core.Translations;
	using System.Resources;
	using CylaLia.Core.UI;
	using PostSharp.Patterns.Diagnostics;

	[EnableEvent("65053")]
	internal class batchDetailsDataEventhandler : ApplicationDataEvent
	{
		/// <summary>Called when [form data load after].</summary>
		/// <param name="businessObjectInfo">The business object information.</param>
		[Log]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			string itemCode;
			int sysNumber;
			string adtCode;

			Form frm = businessObjectInfo.CurrentForm;

			try
			{
				DBDataSource SourceTable = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OBTN");

				itemCode = SourceTable.GetValue("ItemCode", 0).Trim();
				// Convert.ToInt32 throws on non-numeric text, and the catch below rethrows it
				// unchanged.
				sysNumber = Convert.ToInt32(SourceTable.GetValue("SysNumber", 0));

				adtCode = GetAdtCode(itemCode, sysNumber);
				if (String.IsNullOrEmpty(adtCode))
					ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AddtBatchNotCreated"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				else
					FormOpener.OpenMasterDataForm("DORBEFEN_85", adtCode, ObjectTypes.AdditionalBatchDetails, false);

				SetBubbleEvent(false);

				// The close runs off the event's thread after the delay, and any exception from
				// Close is swallowed.
				new Task(() => {
					try
					{
						Thread.Sleep(1000);
						frm.Close();
					}
					catch { }
				}).Start();
			}
			catch (Exception)
			{
				throw;
			}
		}
		[Log]
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Accepts only form type 65053, the same type given in the EnableEvent attribute.
			return businessObjectInfo.FormTypeEx == "65053";
		}

		/// <summary>Gets the adt code.</summary>
		/// <param name="ic">The ic.</param>
		/// <param name="sys">The sys.</param>
		/// <returns></returns>
		private string GetAdtCode(string ic, int sys)
		{
			var manager = new QueryManager();
			manager.SimpleTableName = "@DORBEFEN_OABT";

			manager.SetSimpleResultFields(new[] { "Code" });
			// The two where fields pair, in order, with the ic and sys values passed to
			// ExecuteSimpleParameters below.
			manager.SetSimpleWhereFields(new[] { "U_ItemCode", "U_SysNumber" });
			using (var recordset = manager.ExecuteSimpleParameters("", ic, sys))
			{
				// The recordset is disposed when the using block is left, after Code has been
				// read.
				return recordset.Fields.Item("Code").Value;
			}
		}
	}
}
