using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    /// <summary>
    /// A quality control master data object whose form shows, beside its own fields, values of
    /// the records it points at (DS_ properties: a group's name, remarks and key...) in user data
    /// sources. They are read from and written to the form with the object; after a load they are
    /// looked up from the record the object points at.
    /// </summary>
    public abstract class QualityControlUDOBean : UDOBean, UIUDOBean
    {
        private readonly Dictionary<string, string> formValues = new Dictionary<string, string>();

        protected QualityControlUDOBean(string token) : base(token)
        {
        }

        /// <summary>DS_ property name -> the form's user data source that shows it.</summary>
        protected virtual IDictionary<string, string> FormDataSources
        {
            get { return new Dictionary<string, string>(); }
        }

        protected string GetFormValue([CallerMemberName] string property = null)
        {
            string value;
            return formValues.TryGetValue(property, out value) ? value : string.Empty;
        }

        protected void SetFormValue(string value, [CallerMemberName] string property = null)
        {
            formValues[property] = value ?? string.Empty;
        }

        void UIUDOBean.LoadFromForm(Form form)
        {
            LoadFromForm(form);
            ReadFormValues(form);
        }

        void UIUDOBean.LoadFromForm(Form form, bool flushMatrices)
        {
            LoadFromForm(form, flushMatrices);
            ReadFormValues(form);
        }

        void UIUDOBean.LoadToForm(Form form)
        {
            LoadToForm(form);
            WriteFormValues(form);
        }

        /// <summary>The object is shown, with the pointed-at records' values looked up.</summary>
        public override void LoadToFormAfterLoad(Form form)
        {
            LookUpFormValues();
            base.LoadToFormAfterLoad(form);
            WriteFormValues(form);
        }

        /// <summary>Fills the DS_ properties from the records the object points at.</summary>
        protected virtual void LookUpFormValues()
        {
        }

        /// <summary>
        /// Reads one row of a table by a column's value (parameter) and sets each DS_ property of
        /// the map from its column; with no such row (or no value) the properties are emptied.
        /// </summary>
        protected void LookUp(string table, string keyColumn, string key, IDictionary<string, string> propertyByColumn)
        {
            foreach (string property in propertyByColumn.Values)
            {
                formValues[property] = string.Empty;
            }
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            using (var rs = new CTRecordset(Token))
            {
                // Compared as text: the key is held as text even where the column is numeric (employee IDs).
                rs.DoQuery(string.Format("SELECT * FROM \"{0}\" WHERE CAST(\"{1}\" AS VARCHAR(254)) = @p0", table, keyColumn), key);
                if (rs.RecordCount == 0)
                {
                    return;
                }
                foreach (KeyValuePair<string, string> pair in propertyByColumn)
                {
                    formValues[pair.Value] = Convert.ToString(rs.Fields.Item(pair.Key).Value);
                }
            }
        }

        /// <summary>True when some row of the table has the value in the column (parameter).</summary>
        protected bool IsUsed(string table, string column, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery(string.Format("SELECT 1 FROM \"{0}\" WHERE \"{1}\" = @p0", table, column), value);
                return rs.RecordCount > 0;
            }
        }

        private void ReadFormValues(Form form)
        {
            foreach (KeyValuePair<string, string> pair in FormDataSources)
            {
                UserDataSource source = Source(form, pair.Value);
                if (source != null)
                {
                    formValues[pair.Key] = source.ValueEx;
                }
            }
        }

        private void WriteFormValues(Form form)
        {
            foreach (KeyValuePair<string, string> pair in FormDataSources)
            {
                UserDataSource source = Source(form, pair.Value);
                if (source != null)
                {
                    string value;
                    source.ValueEx = formValues.TryGetValue(pair.Key, out value) ? value : string.Empty;
                }
            }
        }

        private static UserDataSource Source(Form form, string uid)
        {
            foreach (UserDataSource source in form.DataSources.UserDataSources)
            {
                if (source.UID == uid)
                {
                    return source;
                }
            }
            return null;
        }
    }
}
