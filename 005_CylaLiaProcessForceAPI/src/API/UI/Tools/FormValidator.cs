using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>
    /// The steps a screen runs when the user changes one of its items (or a column of one of its
    /// matrices): a new object of the screen's UDO is made and each step, a method of the object by
    /// name, is called on it in turn ("{FORM_OBJECT}" in a step's arguments is the form), e.g. read it
    /// from the form, recalculate, write it back.
    /// </summary>
    public class FormValidator : IFormValidator
    {
        public const string FORM_OBJECT = "{FORM_OBJECT}";

        private readonly string token;
        private readonly ObjectTypes objectType;
        private readonly string formType;
        private readonly List<KeyValuePair<string, ItemValidator>> validators = new List<KeyValuePair<string, ItemValidator>>();

        public FormValidator(string token, ObjectTypes objectType, string formType)
        {
            this.token = token;
            this.objectType = objectType;
            this.formType = formType;
        }

        public void AddValidator(string[] itemUIDs, ItemValidator validator)
        {
            foreach (string itemUID in itemUIDs)
            {
                validators.Add(new KeyValuePair<string, ItemValidator>(itemUID, validator));
            }
        }

        /// <summary>Runs the steps of the item (and column) when the user changed its value.</summary>
        public void Validate(PItemEvent itemEvent)
        {
            if (!itemEvent.ItemChanged || itemEvent.FormTypeEx != formType)
            {
                return;
            }
            foreach (ItemValidator validator in validators.Where(p => p.Key == itemEvent.ItemUID).Select(p => p.Value))
            {
                if (validator.Columns != null && !validator.Columns.Contains(itemEvent.ColUID))
                {
                    continue;
                }
                if (validator.Columns != null)
                {
                    // The cell just typed is in the matrix only; the steps read the matrix's table.
                    ((Matrix)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();
                }
                // The steps read (and write back) the matrices they name from their tables: cells typed in them are in the matrices only.
                string[] named = validator.Invokers.SelectMany(p => p.Arguments.OfType<string[]>()).SelectMany(p => p).ToArray();
                for (int i = 0; i < itemEvent.CurrentForm.Items.Count; i++)
                {
                    Item item = itemEvent.CurrentForm.Items.Item(i);
                    if (item.Type == BoFormItemTypes.it_MATRIX && named.Contains(item.UniqueID))
                    {
                        ((Matrix)item.Specific).FlushToDataSource();
                    }
                }
                object udo = UdoFactoryClass.CreateDocument(string.IsNullOrEmpty(validator.Token) ? token : validator.Token, objectType);
                foreach (FormValidatorInvoker invoker in validator.Invokers)
                {
                    invoker.Invoke(udo, itemEvent.CurrentForm);
                }
            }
        }

        public class ItemValidator
        {
            public ItemValidator(string token, params FormValidatorInvoker[] invokers)
                : this(token, null, invokers)
            {
            }

            /// <summary>Steps of a matrix run only for the columns given.</summary>
            public ItemValidator(string token, string[] columns, params FormValidatorInvoker[] invokers)
            {
                Token = token;
                Columns = columns;
                Invokers = invokers;
            }

            public string Token { get; }
            public string[] Columns { get; }
            public FormValidatorInvoker[] Invokers { get; }
        }

        public class FormValidatorInvoker
        {
            public FormValidatorInvoker(string methodName)
                : this(methodName, new object[0])
            {
            }

            public FormValidatorInvoker(string methodName, object[] arguments)
            {
                MethodName = methodName;
                Arguments = arguments ?? new object[0];
            }

            public string MethodName { get; }
            public object[] Arguments { get; }

            /// <summary>Calls the object's method of that name whose parameters take the arguments.</summary>
            public object Invoke(object target, Form form)
            {
                object[] arguments = Arguments.Select(p => FORM_OBJECT.Equals(p) ? form : p).ToArray();
                for (Type type = target.GetType(); type != null; type = type.BaseType)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(p => p.Name == MethodName))
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        if (parameters.Length == arguments.Length
                            && parameters.Zip(arguments, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(p => p))
                        {
                            return method.Invoke(target, arguments);
                        }
                    }
                }
                throw new MissingMethodException(target.GetType().FullName, MethodName);
            }
        }
    }
}
