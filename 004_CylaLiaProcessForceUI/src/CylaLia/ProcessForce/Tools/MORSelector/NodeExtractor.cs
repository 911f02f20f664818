/*
 * Selects Field elements from an XML document, either by a caller-supplied predicate or by the
 * built-in time test. The time test keeps fields whose first child's text contains "Time" but not
 * "Abs", so "StartTime" passes and "AbsTime" does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.MORSelector
{
    public class NodeExtractor
    {
        const string TIME_LABEL = "Time";
        const string ABS_LABLE = "Abs";

        [Log]
        public IEnumerable<XElement> ExtractNodes(XDocument input, Func<XElement, bool> extractor)
        {
            // This query is deferred and covers every Field at any depth under the root; the
            // predicate runs only when the result is enumerated.
            return from field in input.Root.Descendants("Field")
                        where extractor(field)
                        select field;
        }

        [Log]
        public IEnumerable<XElement> ExtractTimeNodes(XDocument input)
        {
            Func<XElement, bool> extractor = new Func<XElement, bool>(IsTimeField);
            var result = ExtractNodes(input, extractor);

            return result;
        }

        private bool IsTimeField(XElement field)
        {
            XElement fieldName = field.FirstNode as XElement;
            return fieldName.Value.Contains(TIME_LABEL) && !fieldName.Value.Contains(ABS_LABLE);
        }
    }
}
