/*
 * Defines an abstract exception type based on ApplicationException and two internal subtypes, each
 * passing its message and inner exception unchanged to the base constructor.
 */
using System;

namespace CylaLia.ProcessForce.Tools.FormDefinitionExtractor
{
    public abstract class FormDefinitionExtractorException : System.ApplicationException
    {
        public FormDefinitionExtractorException(string message, Exception ex) : base(message, ex) { }
    }
    class DataRetrievingException : FormDefinitionExtractorException
    {
        public DataRetrievingException(string message, Exception ex) : base(message, ex) { }
    }
    class InitializationException : FormDefinitionExtractorException
    {
        public InitializationException(string message, Exception ex) : base(message, ex) { }
    }
}
