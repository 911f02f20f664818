/*
 * Handles item events for "DORBEFEN_OpAttr" dialogs. Pressing "add" flushes the matrix, finds the
 * parent form whose UID sits in the "FatherUID" user data source, and copies matching
 * "@DORBEFEN_OPE3" rows into the parent's data source before the dialog closes itself. Closing the
 * dialog shifts the modal form UIDs kept in ApplicationItemEventRegister down one level.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
	[EnableEvent("DORBEFEN_OpAttr")]
	public class OperationAttributesEventHandler : ApplicationItemEvent
	{
		[ExtremeLogging]
		public OperationAttributesEventHandler()
		{
			
		}

		[ExtremeLogging]
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "add")
				{
					// The matrix is flushed first so edits still in its cells reach the data
					// source the copy reads.
					Form form = itemEvent.CurrentForm;
					(form.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();

					UserDataSource fatherUIDDS = form.DataSources.UserDataSources.Item("FatherUID");

					Form fatherForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(fatherUIDDS.Value.Trim());

					DBDataSource childDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
					DBDataSource fatherDataSource = fatherForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");

					CopyDatasources(childDataSource, ref fatherDataSource);

					SetBubbleEvent(false);
					form.Close();
				}
			}
			catch(Exception)
			{
				throw;
			}
		}

		private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
		{
			Dictionary<Int32, String> d = new Dictionary<Int32, String>();
			for(Int32 i = 0; i < inds.Size; i++)
			{
				// Builds a row key from the trimmed codes, e.g. "R1 " and "P2" give "R1:P2", so
				// padding does not spoil matches.
				String s = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
				d.Add(i, s);
			}
			for(Int32 i = 0; i < outds.Size; i++)
			{
				String s = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();
				foreach(KeyValuePair<Int32, String> k in d)
				{
					// The first dialog row with the parent row's key wins. Parent rows with no
					// match stay unchanged, and dialog rows with no match are not added.
					if(k.Value.Equals(s))
					{
						for(Int32 z = 0; z < outds.Fields.Count; z++)
						{
							// Copies by field index from the dialog row into the parent row, so
							// both "@DORBEFEN_OPE3" data sources must list fields in the same order
							// and the dialog's must have at least as many fields.
							String v = inds.GetValue(z, k.Key).Trim();
							outds.SetValue(z, i, v);
						}
						break;
					}
				}
			}
		}

		[ExtremeLogging]
		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if(!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
				{
					// With ModalFORMUID "A" and SecoudModalFormUID "B", closing leaves "B" as
					// ModalFORMUID and clears the second. With no second UID, ModalFORMUID is
					// cleared.
					if(string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
						ApplicationItemEventRegister.ModalFORMUID = string.Empty;
					else
					{
						ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
						ApplicationItemEventRegister.SecoudModalFormUID = string.Empty;
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		[ExtremeLogging]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Only forms of this type are routed to the handlers above.
				return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
			}
			catch (Exception)
			{
				throw;
			}
		}

		[ExtremeLogging]
		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{

			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
