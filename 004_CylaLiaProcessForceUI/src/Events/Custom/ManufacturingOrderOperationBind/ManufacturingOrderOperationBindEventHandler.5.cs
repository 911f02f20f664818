/*
 * Copies a manufacturing order's routing-operation input/output properties into a UI DataTable and
 * writes edited rows back to the order. SetValuesToDataTable filters the order's properties by two
 * operation codes and appends one table row per match. SetValuesToProperties matches each table
 * row to a property by line number and overwrites its editable fields. The two GetConditionType
 * overloads convert between ConditionType and the two-letter codes kept in the table. Both data
 * methods read the order from FormDataHolder under the form UID with key "udo", so it must be
 * stored there first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.CommonUI;
using CylaLia.ProcessForce.UI.Events.CommonUI.IODetailedForms.ManufacturingOrderOperation;
using CylaLia.ProcessForce.UI.Forms.ProcessForce.ManufacturingOrderOperation;
using NLog;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
	[EnableEvent("DORBEFEN_MOROpBind")]
	internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
	{
		private void SetValuesToDataTable(DataTable dt, string FormUID, string IO, string ioopr)
		{
			IManufacturingOrder mo = FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
			(mo as ManufacturingOrder).AddEmptyRowToIOProperties();
			// Codes are compared as strings: U_IOOprCode against IO and U_RtgOprCode against
			// ioopr; the query runs lazily when the loop enumerates it.
			var resolvedData = mo.RoutingOperationInputOutputProperties.Where(p => p.U_IOOprCode.ToString() == IO &&
					  p.U_RtgOprCode.ToString() == ioopr);

			// Row indices start at 0, so values land in the appended rows only when the table
			// starts empty.
			int counter = 0;
			foreach (var prop in resolvedData)
			{
				dt.Rows.Add(1);

				dt.SetValue("U_RtgCode", counter, prop.U_RtgCode);
				dt.SetValue("U_OprCode", counter, prop.U_OprCode);
				dt.SetValue("U_RtgOprCode", counter, prop.U_RtgOprCode);
				dt.SetValue("U_IOOprCode", counter, prop.U_IOOprCode);
				dt.SetValue("U_PrpCode", counter, prop.U_PrpCode);
				dt.SetValue("U_LineNum", counter, prop.U_LineNum);
				// The enum is stored as text, e.g. GreaterOrEqual is written as "GE".
				dt.SetValue("U_PrpConType", counter, GetConditionType(prop.U_PrpConType));
				dt.SetValue("U_PrpConValue", counter, prop.U_PrpConValue);
				dt.SetValue("U_PrpConValueTo", counter, prop.U_PrpConValueTo);
				dt.SetValue("U_UnitOfMeasure", counter, prop.U_UnitOfMeasure);
				dt.SetValue("U_WordCode", counter, prop.U_WordCode);
				dt.SetValue("U_Remarks", counter, prop.U_Remarks);

				counter++;
			}
		}

		private void SetValuesToProperties(DataTable dt, string FormUID)
		{
			IManufacturingOrder mo = FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				string U_RtgCode = dt.GetValue("U_RtgCode", i);
				string U_OprCode = dt.GetValue("U_OprCode", i);
				int U_RtgOprCode = dt.GetValue("U_RtgOprCode", i);
				int U_IOOprCode = dt.GetValue("U_IOOprCode", i);
				string U_PrpCode = dt.GetValue("U_PrpCode", i);
				int U_LineNum = dt.GetValue("U_LineNum", i);
				string U_PrpConType = dt.GetValue("U_PrpConType", i);
				double U_PrpConValue = dt.GetValue("U_PrpConValue", i);
				double U_PrpConValueTo = dt.GetValue("U_PrpConValueTo", i);
				string U_UnitOfMeasure = dt.GetValue("U_UnitOfMeasure", i);
				string U_WordCode = dt.GetValue("U_WordCode", i);
				string U_Remarks = dt.GetValue("U_Remarks", i);

				// The first property with the same line number is updated; table rows whose line
				// number has no match are skipped.
				var resolvedProperty = mo.RoutingOperationInputOutputProperties.FirstOrDefault(p => p.U_LineNum == U_LineNum);
				if (resolvedProperty != null)
				{
					// The property code is assigned only when it differs, while the fields after
					// it are assigned every time.
					if (resolvedProperty.U_PrpCode != U_PrpCode)
					{
						resolvedProperty.U_PrpCode = U_PrpCode;
					}
					// The text code is turned back into the enum, so an empty or unknown code
					// becomes MatchBetween.
					resolvedProperty.U_PrpConType = GetConditionType(U_PrpConType);
					resolvedProperty.U_PrpConValue = U_PrpConValue;
					resolvedProperty.U_PrpConValueTo = U_PrpConValueTo;
					resolvedProperty.U_UnitOfMeasure = U_UnitOfMeasure;
					resolvedProperty.U_WordCode = U_WordCode;
					resolvedProperty.U_Remarks = U_Remarks;
				}
			}
		}

		/// <summary>
		/// "BT" and any unlisted text, including an empty string, both give MatchBetween.
		/// </summary>
		private ConditionType GetConditionType(string type)
		{
			switch (type)
			{
				case "EQ":
					return ConditionType.Equal;

				case "NE":
					return ConditionType.NotEqual;

				case "GT":
					return ConditionType.GreaterThan;

				case "GE":
					return ConditionType.GreaterOrEqual;

				case "LT":
					return ConditionType.LessThan;

				case "LE":
					return ConditionType.LessOrEqual;

				case "BT":
					return ConditionType.MatchBetween;

				default:
					return ConditionType.MatchBetween;
			}
		}

		/// <summary>
		/// An enum value outside the seven listed gives an empty string, which the other overload
		/// maps back to MatchBetween.
		/// </summary>
		private string GetConditionType(ConditionType type)
		{
			switch (type)
			{
				case ConditionType.Equal:
					return "EQ";

				case ConditionType.NotEqual:
					return "NE";

				case ConditionType.GreaterThan:
					return "GT";

				case ConditionType.GreaterOrEqual:
					return "GE";

				case ConditionType.LessThan:
					return "LT";

				case ConditionType.LessOrEqual:
					return "LE";

				case ConditionType.MatchBetween:
					return "BT";

				default:
					return "";
			}
		}
	}
}
