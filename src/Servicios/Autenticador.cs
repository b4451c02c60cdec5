using System.Text.Json;
using System.Text.Json.Serialization;
using Dalrazo.Salesforce.Api.Integraciones.Excepciones;

namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

public class Autenticador
{
    private readonly HttpClient clienteHttp;

    protected IProveedorDeEstadoDeAutenticacion ProveedorDeEstadoDeAutenticacion { get; private init; }

    /// <summary>
    /// Web defaults plus case-insensitive names, so camel or Pascal cased payloads both bind.
    /// </summary>
    private readonly JsonSerializerOptions opciones = new JsonSerializerOptions(JsonSerializerDefaults.Web)
                                                      {
                                                          PropertyNameCaseInsensitive = true
                                                      };

    public Autenticador(IProveedorDeEstadoDeAutenticacion p_proveedorDeEstadoDeAutenticacion, HttpClient p_clienteHttp)
    {
        ProveedorDeEstadoDeAutenticacion = p_proveedorDeEstadoDeAutenticacion;
        clienteHttp = p_clienteHttp;
    }

    /// <summary>
    /// Any non-success status throws; the body is parsed as an array of errors, so a body of
    /// another shape makes deserialization throw instead.
    /// </summary>
    protected async Task<HttpResponseMessage> InvocaAsync(HttpRequestMessage p_peticion, CancellationToken p_tokenDeCancelacion = default)
    {
        var v_respuesta = await clienteHttp.SendAsync(p_peticion, p_tokenDeCancelacion);
        if (!v_respuesta.IsSuccessStatusCode)
        {
            var v_contenido = await v_respuesta.Content.ReadAsStringAsync();
            Error[]? v_errores = Deserializa<Error[]>(v_contenido);
            throw p_peticion.RequestUri == null ?
                    new SalesforceException($"Error al invocar.", v_errores!) :
                    new SalesforceException($"Error al invocar \"{p_peticion.RequestUri.AbsoluteUri}\".", v_errores!);
        }
        return v_respuesta;
    }

    protected string? Serializa<T>(T? p_objeto)
    {
        return JsonSerializer.Serialize(p_objeto, opciones);
    }
    protected T? Deserializa<T>(string? p_texto)
    {
        return JsonSerializer.Deserialize<T>(p_texto!, opciones);
    }

    public class Error
    {
        public string? Message { get; init; }
        public string? ErrorCode { get; init; }
        public string[]? Fields { get; init; }
    }
}
