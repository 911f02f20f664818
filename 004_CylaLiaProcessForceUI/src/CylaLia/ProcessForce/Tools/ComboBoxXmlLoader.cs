namespace CylaLia.ProcessForce.Tools
{
    using CylaLia.Core.DI.Tools;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.Connection;

    /// <summary>
    /// A valid value (value and description) to be injected into a combo box through a batch action
    /// </summary>
    class ComboBoxValidValue
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                // Empty or null values are rejected so that the batch action never holds a valid
                // value with no key.
                if (string.IsNullOrEmpty(value)) throw new Exception("The ComboBox value cannot be empty.");
                _value = value;
            }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                // Uses the same empty check as Value, so its message names the value, not the
                // description.
                if (string.IsNullOrEmpty(value)) throw new Exception("The ComboBox value cannot be empty.");
                _description = value;
            }
        }

        /// <summary>
        /// Constructor for ComboBoxValidValue
        /// </summary>
        /// <param name="value">The actual value of the Valid Value</param>
        /// <param name="description">The description of the Valid Value</param>
        public ComboBoxValidValue(string value, string description)
        {
            // The constructor checks the fields directly, and both must be non-empty; a revision
            // with an empty key or description throws here and stops the whole load.
            if (string.IsNullOrEmpty(value)) throw new Exception("The ComboBox value cannot be empty.");
            if (string.IsNullOrEmpty(description)) throw new Exception("The ComboBox description cannot be empty.");
            _value = value;
            _description = description;
        }
    }

    /// <summary>
    /// Helper class for loading Combobox valid values from an XML.
    /// </summary>
    class ComboBoxXmlLoader
    {

        #region Static methods

        #region Revisions

        /// <summary>
        /// Used to retrieve and inject the item's revisions from an XML file into the revision combo box of the bill of materials form
        /// </summary>
        /// <param name="form">The target form</param>
        internal static void LoadRevisions(SAPbouiCOM.Form form)
        {
            // Only the bill of materials form has revision combo "13"; every other form type is
            // left as it is.
            if (form.TypeEx != "DORBEFEN_OBOMCode")
                return;

            var udoObject = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            udoObject.LoadFromForm(form);

            string itemCode = udoObject.U_ItemCode;
            string revision = udoObject.U_Revision;
            // With no item there are no revisions to list, so the combo keeps its current values.
            if (string.IsNullOrEmpty(itemCode))
                return;

            // Cleared before the batch action adds values, otherwise the same revisions would
            // appear twice on every load.
            ClearComboBox(form, "13");

            // Fetch Valid Values
            var validValues = GetComboBoxValidValues(itemCode);

            // Get Batch Action
            var batchActions = GetUpdatedXml(form.UniqueID, @"UI/Forms/Global/BillOfMaterialsRevisionsUpdate.xml", validValues);

            // Execute Batch Action(s)
            CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref batchActions);

            // Reselect after the reload, since clearing the combo drops its selection; the
            // revision must be among the loaded values or SelectExclusive throws.
            if (!string.IsNullOrEmpty(revision))
                SelectValue(form, "13", revision);
        }

        /// <summary>
        /// Retrieve the revisions of the given item as valid values
        /// </summary>
        /// <param name="itemCode">The item code</param>
        /// <returns>Valid values</returns>
        private static List<ComboBoxValidValue> GetComboBoxValidValues(string itemCode)
        {
            var list = new List<ComboBoxValidValue>();

            // Each key becomes the combo value and each entry value becomes its description.
            var revisions = ItemDetails.GetListOfRevisonsForItem("", itemCode);

            list.AddRange(revisions.Select(kvp => new ComboBoxValidValue(kvp.Key, kvp.Value)));

            return list;
        }

        /// <summary>
        /// Updates the Batch action XML with the corresponding form ID and Valid Values received as an argument.
        /// </summary>
        /// <param name="formId">The target form ID</param>
        /// <param name="xmlPath">The XML path of the action XML.</param>
        /// <param name="validValues">The Valid Values obtained.</param>
        /// <returns>Updated Action XML</returns>
        private static string GetUpdatedXml(string formId, string xmlPath, List<ComboBoxValidValue> validValues)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, DTDs and external entities in the template file are not fetched.
            xmlDoc.XmlResolver = null;
            // The template path is relative to the process working directory, not to the assembly
            // location.
            xmlDoc.Load(System.Environment.CurrentDirectory + "\\" + xmlPath);
            // The template has a fixed form uid, so it is pointed at the open form instance here.
            xmlDoc.SelectSingleNode("Application/forms/action/form/@uid").InnerText = formId;

            return InjectValidValuesToXml(xmlDoc.InnerXml.ToString(), validValues);
        }

        /// <summary>
        /// Writes the Valid Values inside the batch action.
        /// </summary>
        /// <param name="xml">The action XML</param>
        /// <param name="validValues">The Valid Values obtained.</param>
        /// <returns>Updated Action XML</returns>
        private static string InjectValidValuesToXml(string xml, List<ComboBoxValidValue> validValues)
        {
            // The template must contain this exact text; if it is missing, IndexOf gives -1 and
            // pos equals the length minus one, so the values are inserted at the wrong place.
            string searchQuery = "<action type=\"add\">";
            // pos is just after the opening tag; for example, if the tag starts at 40, pos is 40 +
            // 20 = 60, and the values become the first children of the add action.
            int pos = xml.IndexOf(searchQuery) + searchQuery.Length;
            return string.Format("{0}{1}{2}", xml.Substring(0, pos), ConvertToXml(validValues), xml.Substring(pos, xml.Length - pos));
        }

        /// <summary>
        /// Converts a list of valid values to a string XML.
        /// </summary>
        /// <param name="validValues">The Valid Values obtained.</param>
        /// <returns>Converted Valid Values</returns>
        private static string ConvertToXml(List<ComboBoxValidValue> validValues)
        {
            StringBuilder builder = new StringBuilder();

            foreach (ComboBoxValidValue vv in validValues)
            {
                // Escaping keeps quotes, ampersands and angle brackets in revision codes from
                // breaking the attribute XML.
                builder.Append(string.Format("<ValidValue value=\"{0}\" description=\"{1}\" />", System.Security.SecurityElement.Escape(vv.Value), System.Security.SecurityElement.Escape(vv.Description)));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Clears the specified combo box.
        /// </summary>
        /// <param name="form">The target form</param>
        /// <param name="comboBoxId">The Combo Box ID.</param>
        private static void ClearComboBox(SAPbouiCOM.Form form, string comboBoxId)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item(comboBoxId);
            SAPbouiCOM.ComboBox specificItem = item.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues validValues = specificItem.ValidValues;

            try
            {
                // Always removes index 0, because indexes shift after each removal; removing by a
                // rising index would skip entries.
                while (validValues.Count > 0)
                    validValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // COM wrappers are released in the reverse order of their acquisition, even when a
                // removal throws.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(specificItem);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Selects the specified value inside the given combo box.
        /// </summary>
        /// <param name="form">The target form</param>
        /// <param name="comboBoxId">The ID of the editable combo box</param>
        /// <param name="value">The result value</param>
        private static void SelectValue(SAPbouiCOM.Form form, string comboBoxId, string value)
		{
			SAPbouiCOM.Items items = form.Items;
			SAPbouiCOM.Item item = items.Item(comboBoxId);
			SAPbouiCOM.ComboBox specificItem = item.Specific as SAPbouiCOM.ComboBox;

			try
			{
				specificItem.SelectExclusive(value, SAPbouiCOM.BoSearchKey.psk_ByValue);
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message, ex);
			}
			finally
			{
				Memory.ReleaseComObject(specificItem);
				Memory.ReleaseComObject(item);
				Memory.ReleaseComObject(items);
			}
		}

        #endregion

        #endregion
    }
}
