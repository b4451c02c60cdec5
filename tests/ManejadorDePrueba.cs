namespace Dalrazo.Salesforce.Api.Integraciones.Tests;

/// <summary>
/// The HTTP edge of the tests: answers each request with the test's function and keeps what it
/// was sent, headers and body read at the time.
/// </summary>
public class ManejadorDePrueba : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> respuesta;

    public List<(string Linea, string Autorizacion, string Contenido)> Recibidas { get; } = new();

    public ManejadorDePrueba(Func<HttpRequestMessage, HttpResponseMessage> p_respuesta)
    {
        respuesta = p_respuesta;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage p_peticion, CancellationToken p_cancellationToken)
    {
        var v_contenido = p_peticion.Content == null ? "" : await p_peticion.Content.ReadAsStringAsync(p_cancellationToken);
        Recibidas.Add(($"{p_peticion.Method} {p_peticion.RequestUri}", p_peticion.Headers.Authorization?.ToString() ?? "", v_contenido));
        return respuesta(p_peticion);
    }
}
