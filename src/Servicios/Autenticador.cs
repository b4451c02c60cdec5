/*
 * Obtains an access token and instance URL with a client-credentials request and stores them in
 * the shared authentication state provider, which the header injector then reads. Requests go
 * through the injected HttpClient, whose base address resolves the relative token path.
 * Non-success responses become a SalesforceException holding the error entries parsed from the
 * body.
 */
using System.Text.Json;
using Dalrazo.Salesforce.Api.Integraciones.Configuracion;
using Dalrazo.Salesforce.Api.Integraciones.Excepciones;

namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

public class Autenticador : IAutenticador
{
    private readonly HttpClient clienteHttp;
    private readonly OpcionesSalesforce opcionesSalesforce;

    protected IProveedorDeEstadoDeAutenticacion ProveedorDeEstadoDeAutenticacion { get; private init; }

    /// <summary>
    /// Web defaults give camelCase names and case-insensitive matching is set here; the
    /// JsonPropertyName attributes on the result type map the snake_case token fields.
    /// </summary>
    private readonly JsonSerializerOptions opciones = new JsonSerializerOptions(JsonSerializerDefaults.Web)
                                                      {
                                                          PropertyNameCaseInsensitive = true
                                                      };

    public Autenticador(IProveedorDeEstadoDeAutenticacion p_proveedorDeEstadoDeAutenticacion, HttpClient p_clienteHttp, OpcionesSalesforce p_opcionesSalesforce)
    {
        ProveedorDeEstadoDeAutenticacion = p_proveedorDeEstadoDeAutenticacion;
        clienteHttp = p_clienteHttp;
        opcionesSalesforce = p_opcionesSalesforce;
    }

    /// <summary>
    /// OAuth 2.0 client-credentials flow against the login URL of the HttpClient; the result is
    /// kept as the shared state, so later requests reuse it.
    /// </summary>
    public async Task<IAutenticador.ResultadoDeAutenticacion> Autentica()
    {
        var v_peticion = new HttpRequestMessage(HttpMethod.Post, "services/oauth2/token")
                         {
                             Content = new FormUrlEncodedContent(new Dictionary<string, string?>
                                                                 {
                                                                     ["grant_type"] = "client_credentials",
                                                                     ["client_id"] = opcionesSalesforce.IdDeCliente,
                                                                     ["client_secret"] = opcionesSalesforce.SecretoDeCliente
                                                                 })
                         };
        var v_respuesta = await InvocaAsync(v_peticion);
        var v_resultado = Deserializa<IAutenticador.ResultadoDeAutenticacion>(await v_respuesta.Content.ReadAsStringAsync())!;
        // The state is replaced on every call, so concurrent authentications leave whichever one
        // finished last.
        ProveedorDeEstadoDeAutenticacion.Estado = new IProveedorDeEstadoDeAutenticacion.EstadoDeAutenticacion(v_resultado.AccessToken, v_resultado.InstanceUrl, v_resultado.Id, v_resultado.TokenType, v_resultado.Signature);
        return v_resultado;
    }

    protected async Task<HttpResponseMessage> InvocaAsync(HttpRequestMessage p_peticion, CancellationToken p_tokenDeCancelacion = default)
    {
        var v_respuesta = await clienteHttp.SendAsync(p_peticion, p_tokenDeCancelacion);
        if (!v_respuesta.IsSuccessStatusCode)
        {
            // The body is read before the response is disposed, because disposing would make its
            // content unreadable.
            var v_contenido = await v_respuesta.Content.ReadAsStringAsync();
            v_respuesta.Dispose();
            // The body is parsed as an array of Error entries, which become the exception's
            // Errores.
            Error[]? v_errores = Deserializa<Error[]>(v_contenido);
            // The message includes the absolute request URI when one is set.
            throw p_peticion.RequestUri == null ?
                    new SalesforceException("Error al invocar.", v_errores!) :
                    new SalesforceException($"Error al invocar \"{p_peticion.RequestUri.AbsoluteUri}\".", v_errores!);
        }
        return v_respuesta;
    }

    protected string? Serializa<T>(T? p_objeto)
    {
        // Uses the same options as deserialization, so property names come out in camelCase.
        return JsonSerializer.Serialize(p_objeto, opciones);
    }
    protected T? Deserializa<T>(string? p_texto)
    {
        return JsonSerializer.Deserialize<T>(p_texto!, opciones);
    }

    /// <summary>
    /// Shape of one error entry in a failed response body; fields missing from the JSON stay null.
    /// </summary>
    public class Error
    {
        public string? Message { get; init; }
        public string? ErrorCode { get; init; }
        public string[]? Fields { get; init; }
    }
}
