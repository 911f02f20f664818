/*
 * Sets the user field U_RscType to "M" on the records of five General Services: DORBEFEN_Resource,
 * DORBEFEN_Operation, DORBEFEN_Routing, DORBEFEN_OBOMCode and DORBEFEN_ManufacOrd. Run calls one
 * private pass per service in a fixed order. Each pass reads the keys of a user table with a
 * Recordset, loads each record through its General Service, edits the record's XML with LINQ to
 * XML, and saves it back with Update. A failure on one record is caught, recorded in that pass's
 * Result and registered, and the loop goes on, so Run returns the errors of all five passes
 * together. The passes share only the pbar field, which Run sets before the first pass.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SAPbobsCOM;
	using CylaLia.Core.DI.Database;
	using CylaLia.Core.DI.Setup.Attributes;
	using CylaLia.Core.DI.Setup.Actions;
	using CylaLia.Core.DI.Tools;
	using CylaLia.Core.Exceptions;
	using CylaLia.Core.Translations;
	using CylaLia.Core.UI.ProgressBars;
	
	[ExecuteInstallAction(1.674, false)]
	public class ResourceTypeUpdate : SetupCustomAction
	{
		/// <summary>
		/// Progress bar shared by all five passes. It is set only in Run, and only when a bar is
		/// passed in; while it is null, every progress step in the passes is skipped.
		/// </summary>
		ProgressBarManager pbar = null;
		#region Override public Result Run()
		/// <summary>
		/// Returns a Result whose Errors list holds the per-record errors of all five passes in
		/// call order. A pass that finishes without errors adds nothing to it.
		/// </summary>
		public override Result Run(ProgressBarManager progressBar=null)
		{
            // On a HANA connection an empty Result comes back at once, so no query or update runs.
            if (CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA )
                return new CylaLia.Core.Exceptions.Result();
            
            Result result = new Result();
			Result resultResources, resultOperaions, resultRoutings, resultBOM, resultMOR;
            // The bar is stored in a field because the private passes take no parameter for it.
            if (progressBar != null) { int PBStart = progressBar.Posision; pbar = progressBar; }
			// The passes run strictly one after another. An exception raised outside a record's
			// try block, such as from GetGeneralService or DoQuery, leaves through the finally
			// blocks and out of Run, so the later passes do not run.
			resultResources = this.UpdateResources();
			resultOperaions = this.UpdateOperations();
			resultRoutings = this.UpdateRoutings();
			resultBOM = this.UpdateBOM();
			resultMOR = this.UpdateMOR();
			result.Errors.AddRange(resultResources.Errors);
			result.Errors.AddRange(resultOperaions.Errors);
			result.Errors.AddRange(resultRoutings.Errors);
			result.Errors.AddRange(resultBOM.Errors);
			result.Errors.AddRange(resultMOR.Errors);
			return result;
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Unlike the other passes, this one writes U_RscType on the record's own DORBEFEN_ORSC
		/// node, not on a collection of lines.
		/// </summary>
		private Result UpdateResources()
		{
			Result result = new Result();
			CompanyService oServ = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
			GeneralService oGenService = oServ.GetGeneralService("DORBEFEN_Resource");
			GeneralDataParams oParams = oGenService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
			Recordset oRS = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
			GeneralData oCompanyData = null;
			try
			{
				// Code is the key handed to GetByParams; U_RscCode is read only to name the record
				// in error messages.
				oRS.DoQuery("Select Code, U_RscCode from [@DORBEFEN_ORSC]");
                var pbarMessage = Translation.GetTranslatedMessage("DORBEFEN_UpdateingResourceType_Resource");
                if (pbar != null)
                        pbar.SetText(String.Format(pbarMessage, 0, oRS.RecordCount));
                // The bar is advanced every posInterval records, so a full pass moves it about
                // Max-1 steps. For example, 200 records and Max 11 give Floor(200/10) = 20, so it
                // advances at i = 0, 20, …, 180, ten steps. With 5 records the quotient floors to
                // 0 and Math.Max lifts it to 1, so it advances on every record. When Max is 1 the
                // divisor is forced to 1 rather than 0. The value 50 is never used, because every
                // use sits behind the same pbar null check.
                double posInterval = 50;
                if (pbar != null)
                       posInterval = Math.Max(1, Math.Floor((double)((double)oRS.RecordCount / (double)(pbar.Max-1 == 0? 1:pbar.Max-1))));
                // Declared outside the loop, so these keep the previous record's values until the
                // next assignment.
                var rscCode=string.Empty;
                var key=string.Empty;
                for (int i = 0; i < oRS.RecordCount; i++)
				{
					try
					{
						rscCode = oRS.Fields.Item(1).Value;
						key = oRS.Fields.Item(0).Value;

                        if (pbar != null)
                            {
                            // i is converted to double for the remainder. Since 0 % n is 0, the
                            // first record always advances the bar.
                            if( i % posInterval ==0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(String.Format(pbarMessage, i, oRS.RecordCount));
                        }

                        oParams.SetProperty("Code", key);
						// Releases the object fetched in the previous pass before it is replaced.
						// The last one fetched is released in the finally block.
						Memory.ReleaseComObject(oCompanyData);
						oCompanyData = null;
						oCompanyData = oGenService.GetByParams(oParams);
						string xml = oCompanyData.ToXMLString();
						var oXdoc = System.Xml.Linq.XDocument.Parse(xml);
						// First throws if the service XML has no DORBEFEN_ORSC node. The throw is
						// caught below, so the record is reported as an error and the loop goes
						// on.
						var ResourceNode = oXdoc.Descendants().First(p => p.Name == "DORBEFEN_ORSC");
						var RscTypeField = ResourceNode.Element("U_RscType");
						// The same rule applies in every pass: a missing U_RscType element is
						// created with "M", and an existing one is overwritten with "M" after any
						// attributes on it are removed.
						if (RscTypeField == null)
						{
							var NewElement = new System.Xml.Linq.XElement("U_RscType", "M");
							ResourceNode.Add(NewElement);
						}
						else
						{
							if (RscTypeField.HasAttributes)
								RscTypeField.RemoveAttributes();
							RscTypeField.Value = "M";
						}
						// Loads the edited XML back into the same GeneralData and saves it. If the
						// service rejects the data, the exception lands in the catch below like
						// any other per-record failure.
						oCompanyData.FromXMLString(oXdoc.ToString());
						oGenService.Update(oCompanyData);

					}
					catch (Exception ex)
					{
						// Each pass uses its own error number, 29000005 through 29000009 in pass
						// order. The record is named by the code read from the Recordset.
						result.Add(new Core.Exceptions.Error(29000005, Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Resource", rscCode)));
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Resource_Exception", rscCode, ex.Message), true, ex);
					}
					// Stays outside the try, so the cursor moves on even after a failure, and a
					// bad record cannot be processed twice or stall the loop.
					oRS.MoveNext();
				}
				return result;
			}
			finally
			{
				// Runs after the return inside try as well as on an escaping exception, so each
				// COM object created by this pass is released either way.
				Memory.ReleaseComObject(oRS);
				Memory.ReleaseComObject(oServ);
				Memory.ReleaseComObject(oCompanyData);
				Memory.ReleaseComObject(oParams);
				Memory.ReleaseComObject(oGenService);
			}
		}
		/// <summary>
		/// Sets U_RscType to "M" on every DORBEFEN_OPR2 line of each operation. An operation with no
		/// lines is saved back unchanged.
		/// </summary>
		private Result UpdateOperations()
		{
			Result result = new Result();
			CompanyService oServ = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
			GeneralData oCompanyData = null;
			GeneralService oGenService = oServ.GetGeneralService("DORBEFEN_Operation");
			GeneralDataParams oParams = oGenService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
			Recordset oRS = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
			try
			{
				// U_OprCode is used only for messages; Code is the lookup key.
				oRS.DoQuery("Select Code, U_OprCode from [@DORBEFEN_OOPR]");
                var pbarMessage = Translation.GetTranslatedMessage("DORBEFEN_UpdateingResourceType_Operation");
                if (pbar != null)
                    pbar.SetText(String.Format(pbarMessage, 0, oRS.RecordCount));
                double posInterval = 50;
                if (pbar != null)
                   posInterval = Math.Max(1, Math.Floor((double)((double)oRS.RecordCount / (double)(pbar.Max-1 == 0? 1:pbar.Max-1))));
                for (int i = 0; i < oRS.RecordCount; i++)
				{
					var OprCode="";
					var key="";
					try
					{
						OprCode = oRS.Fields.Item(1).Value;
						key = oRS.Fields.Item(0).Value;
                        if (pbar != null)
                        {
                            if (i % posInterval == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(String.Format(pbarMessage, i, oRS.RecordCount));
                        }

                        oParams.SetProperty("Code", key);
						// Every pass reuses oCompanyData, so the previous record's object is
						// released here and the finally block releases the last one fetched.
						Memory.ReleaseComObject(oCompanyData);
						oCompanyData = null;
						oCompanyData = oGenService.GetByParams(oParams);
						string xml = oCompanyData.ToXMLString();
						var oXdoc = System.Xml.Linq.XDocument.Parse(xml);
						// If the record's XML has no DORBEFEN_OPR2Collection node, First throws.
						// The record is then reported as an error and is not saved.
						var ResourceNode = oXdoc.Descendants().First(p => p.Name == "DORBEFEN_OPR2Collection");
						var Operations = ResourceNode.Elements("DORBEFEN_OPR2");
						// Every DORBEFEN_OPR2 line directly under the collection gets U_RscType
						// "M"; lines nested elsewhere are not touched.
						foreach (var o in Operations)
						{
							var RscTypeField = o.Element("U_RscType");
							if (RscTypeField == null)
							{
								var NewElement = new System.Xml.Linq.XElement("U_RscType", "M");
								o.Add(NewElement);
							}
							else
							{
								if (RscTypeField.HasAttributes)
									RscTypeField.RemoveAttributes();
								RscTypeField.Value = "M";
							}

						}
						oCompanyData.FromXMLString(oXdoc.ToString());
						oGenService.Update(oCompanyData);
					}
					catch (Exception ex)
					{
						result.Add(new Core.Exceptions.Error(29000006, Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Operation", OprCode)));
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Operation_Exception", OprCode, ex.Message), true, ex);
					}
					oRS.MoveNext();
				}
				return result;
			}
			finally
			{
				Memory.ReleaseComObject(oRS);
				Memory.ReleaseComObject(oServ);
				Memory.ReleaseComObject(oCompanyData);
				Memory.ReleaseComObject(oParams);
				Memory.ReleaseComObject(oGenService);
			}
		}
		/// <summary>
		/// Same update as for operations, applied to the DORBEFEN_RTG3 lines of each routing.
		/// </summary>
		private Result UpdateRoutings()
		{
			Result result = new Result();
			CompanyService oServ = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
			GeneralService oGenService = oServ.GetGeneralService("DORBEFEN_Routing");
			GeneralDataParams oParams = oGenService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
			Recordset oRS = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
			GeneralData oCompanyData = null;
			try
			{
				// The routing record is loaded by Code; U_RtgCode only names it in messages.
				oRS.DoQuery("Select Code, U_RtgCode from [@DORBEFEN_ORTG]");
                var pbarMessage = Translation.GetTranslatedMessage("DORBEFEN_UpdateingResourceType_Routing");
                if (pbar != null)
                    pbar.SetText(String.Format(pbarMessage, 0, oRS.RecordCount));
                double posInterval = 50;
                if (pbar != null)
                    posInterval = Math.Max(1, Math.Floor((double)((double)oRS.RecordCount / (double)(pbar.Max -1 == 0? 1:pbar.Max-1))));
                for (int i = 0; i < oRS.RecordCount; i++)
				{
					var RtgCode = "";
					var key = "";
					try
					{
						RtgCode = oRS.Fields.Item(1).Value;
						key = oRS.Fields.Item(0).Value;
                        if (pbar != null)
                        {
                            if (i % posInterval == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(String.Format(pbarMessage, i, oRS.RecordCount));
                        }

                        oParams.SetProperty("Code", key);
						Memory.ReleaseComObject(oCompanyData);
						oCompanyData = null;
						oCompanyData = oGenService.GetByParams(oParams);
						string xml = oCompanyData.ToXMLString();
						var oXdoc = System.Xml.Linq.XDocument.Parse(xml);
						// A missing DORBEFEN_RTG3Collection makes First throw, so the routing is
						// reported as an error and is not saved.
						var ResourceNode = oXdoc.Descendants().First(p => p.Name == "DORBEFEN_RTG3Collection");
						var RoutingLines = ResourceNode.Elements("DORBEFEN_RTG3");
						foreach (var o in RoutingLines)
						{
							var RscTypeField = o.Element("U_RscType");
							if (RscTypeField == null)
							{
								var NewElement = new System.Xml.Linq.XElement("U_RscType", "M");
								o.Add(NewElement);
							}
							else
							{
								if (RscTypeField.HasAttributes)
									RscTypeField.RemoveAttributes();
								RscTypeField.Value = "M";
							}

						}
						oCompanyData.FromXMLString(oXdoc.ToString());
						oGenService.Update(oCompanyData);
					}
					catch (Exception ex)
					{
						result.Add(new Core.Exceptions.Error(29000007, Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Routing", RtgCode)));
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_Routing_Exception", RtgCode, ex.Message), true, ex);
					}
					oRS.MoveNext();
				}
				return result;
			}
			finally
			{
				// Releases the same objects as the other passes, in a different order.
				Memory.ReleaseComObject(oCompanyData);
				Memory.ReleaseComObject(oServ);
				Memory.ReleaseComObject(oRS);
				Memory.ReleaseComObject(oParams);
				Memory.ReleaseComObject(oGenService);
			}
		}
		/// <summary>
		/// Same update, applied to the DORBEFEN_BOM16 lines of each bill of materials. In the error
		/// message the record is named by item code, not by the Code key.
		/// </summary>
		private Result UpdateBOM()
		{
			Result result = new Result();
			CompanyService oServ = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
			GeneralService oGenService = oServ.GetGeneralService("DORBEFEN_OBOMCode");
			GeneralDataParams oParams = oGenService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
			Recordset oRS = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
			GeneralData oCompanyData = null;
			try
			{
				// Code is the lookup key; U_ItemCode is what the error message shows.
				oRS.DoQuery("Select Code, U_ItemCode from [@DORBEFEN_OBOM]");
                var pbarMessage = Translation.GetTranslatedMessage("DORBEFEN_UpdateingResourceType_BOM");
                if (pbar != null)
                    pbar.SetText(String.Format(pbarMessage, 0, oRS.RecordCount));
                double posInterval = 50;
                if (pbar != null)
                    posInterval = Math.Max(1, Math.Floor((double)((double)oRS.RecordCount / (double)(pbar.Max - 1 == 0 ? 1 : pbar.Max - 1))));
                for (int i = 0; i < oRS.RecordCount; i++)
				{
					var ItemCode = "";
					var key = "";
					try
					{
						ItemCode = oRS.Fields.Item(1).Value;
						key = oRS.Fields.Item(0).Value;
                        if (pbar != null)
                        {
                            if (i % posInterval == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(String.Format(pbarMessage, i, oRS.RecordCount));
                        }

                        oParams.SetProperty("Code", key);
						Memory.ReleaseComObject(oCompanyData);
						oCompanyData = null;
						oCompanyData = oGenService.GetByParams(oParams);
						string xml = oCompanyData.ToXMLString();
						var oXdoc = System.Xml.Linq.XDocument.Parse(xml);
						// A record without a DORBEFEN_BOM16Collection node throws here and is
						// reported as an error under its item code.
						var ResourceNode = oXdoc.Descendants().First(p => p.Name == "DORBEFEN_BOM16Collection");
						var BOMLines = ResourceNode.Elements("DORBEFEN_BOM16");
						foreach (var o in BOMLines)
						{
							var RscTypeField = o.Element("U_RscType");
							if (RscTypeField == null)
							{
								var NewElement = new System.Xml.Linq.XElement("U_RscType", "M");
								o.Add(NewElement);
							}
							else
							{
								if (RscTypeField.HasAttributes)
									RscTypeField.RemoveAttributes();
								RscTypeField.Value = "M";
							}

						}
						oCompanyData.FromXMLString(oXdoc.ToString());
						oGenService.Update(oCompanyData);
					}
					catch (Exception ex)
					{
						result.Add(new Core.Exceptions.Error(29000008, Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_BOM", ItemCode)));
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_BOM_Exception", ItemCode, ex.Message), true, ex);
					}
					oRS.MoveNext();
				}
				return result;
			}
			finally
			{
				Memory.ReleaseComObject(oCompanyData);
				Memory.ReleaseComObject(oServ);
				Memory.ReleaseComObject(oRS);
				Memory.ReleaseComObject(oParams);
				Memory.ReleaseComObject(oGenService);
			}
		}
		/// <summary>
		/// Applies the same line update to the DORBEFEN_MOR16 lines of each DORBEFEN_ManufacOrd
		/// record. This pass is keyed by the numeric DocEntry instead of a Code string.
		/// </summary>
		private Result UpdateMOR()
		{
			Result result = new Result();
			CompanyService oServ = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
			GeneralService oGenService = oServ.GetGeneralService("DORBEFEN_ManufacOrd");
			GeneralDataParams oParams = oGenService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
			Recordset oRS = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
			GeneralData oCompanyData = null;
			try
			{
				// DocEntry is the lookup key; DocNum is read only to name the record in messages.
				oRS.DoQuery("Select DocEntry, DocNum from [@DORBEFEN_OMOR]");
                var pbarMessage = Translation.GetTranslatedMessage("DORBEFEN_UpdateingResourceType_MOR");
                if (pbar != null)
                    pbar.SetText(String.Format(pbarMessage, 0, oRS.RecordCount));
                double posInterval = 50;
                if (pbar != null)
                    posInterval = Math.Max(1, Math.Floor((double)((double)oRS.RecordCount / (double)(pbar.Max - 1 == 0 ? 1 : pbar.Max - 1))));
                for (int i = 0; i < oRS.RecordCount; i++)
				{
					// Both values are integers here, unlike the string codes of the other passes.
					var DocNum = 0;
					var key = 0;
					try
					{
						DocNum = oRS.Fields.Item(1).Value;
						key = oRS.Fields.Item(0).Value;
                        if (pbar != null)
                        {
                            if (i % posInterval == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(String.Format(pbarMessage, i, oRS.RecordCount));
                        }

                        // The parameter is DocEntry, not Code, because this table is keyed by
                        // DocEntry.
                        oParams.SetProperty("DocEntry", key);
						Memory.ReleaseComObject(oCompanyData);
						oCompanyData = null;
						oCompanyData = oGenService.GetByParams(oParams);
						string xml = oCompanyData.ToXMLString();
						var oXdoc = System.Xml.Linq.XDocument.Parse(xml);
						// A record without a DORBEFEN_MOR16Collection node throws here and is
						// reported as an error under its DocNum.
						var ResourceNode = oXdoc.Descendants().First(p => p.Name == "DORBEFEN_MOR16Collection");
						var MORLines = ResourceNode.Elements("DORBEFEN_MOR16");
						foreach (var o in MORLines)
						{
							var RscTypeField = o.Element("U_RscType");
							if (RscTypeField == null)
							{
								var NewElement = new System.Xml.Linq.XElement("U_RscType", "M");
								o.Add(NewElement);
							}
							else
							{
								if (RscTypeField.HasAttributes)
									RscTypeField.RemoveAttributes();
								RscTypeField.Value = "M";
							}

						}
						oCompanyData.FromXMLString(oXdoc.ToString());
						oGenService.Update(oCompanyData);
					}
					catch (Exception ex)
					{
						// The record is reported by DocNum, not by the DocEntry used to load it.
						result.Add(new Core.Exceptions.Error(29000009, Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_MOR", DocNum)));
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateResourceType_MOR_Exception", DocNum, ex.Message), true, ex);
					}
					oRS.MoveNext();
				}
				return result;
			}
			finally
			{
				Memory.ReleaseComObject(oCompanyData);
				Memory.ReleaseComObject(oServ);
				Memory.ReleaseComObject(oRS);
				Memory.ReleaseComObject(oParams);
				Memory.ReleaseComObject(oGenService);
			}
		}
		#endregion

		/// <summary>
		/// Sets nothing, so pbar stays null until Run is given a progress bar.
		/// </summary>
		public  ResourceTypeUpdate()
		{

		}
	}
}
