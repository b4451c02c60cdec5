/*
 * Exception carrying a message plus the deserialized error entries from a failed call.
 */
namespace Dalrazo.Salesforce.Api.Integraciones.Excepciones;

public class SalesforceException : Exception
{
    public object[] Errores { get; init; }

    public SalesforceException(string p_mensaje, object[] p_errores)
        : base(p_mensaje)
    {
        Errores = p_errores;
    }
}
