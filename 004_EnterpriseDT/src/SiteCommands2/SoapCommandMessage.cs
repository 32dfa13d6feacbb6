using System;
using System.Runtime.Serialization.Formatters;

namespace SoapMessages
{
    /// <summary>
    /// A SITE command call sent as a SOAP message (the SOAP64 protocol): its method, namespace
    /// and argument values, read by the SOAP formatter.
    /// </summary>
    [Serializable]
    internal class SoapCommandMessage : SoapMessage
    {
    }
}
