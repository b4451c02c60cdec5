/*
 * Holds settings; the client id and secret feed the OAuth token request.
 */
namespace Dalrazo.Salesforce.Api.Integraciones.Configuracion;

public class OpcionesSalesforce
{
    public string? Evento { get; set; }
    public string? IdDeCliente { get; set; }
    public string? SecretoDeCliente { get; set; }
}
