/*
 * HTTP pipeline step that points each outgoing request at the authenticated instance and adds a
 * bearer token. It reads the shared authentication state and authenticates only when none exists
 * yet. On a 401 response it authenticates again and resends the same request once.
 */
using Dalrazo.Salesforce.Api.Integraciones.Servicios;

namespace Dalrazo.Salesforce.Api.Integraciones;

public class InyectorDeCabeceraDeAutenticacion : DelegatingHandler
{
    private readonly IProveedorDeEstadoDeAutenticacion proveedorDeEstadoDeAutenticacion;
    private readonly IAutenticador autenticador;

    public InyectorDeCabeceraDeAutenticacion(IProveedorDeEstadoDeAutenticacion p_proveedorDeEstadoDeAutenticacion, IAutenticador p_autenticador)
    {
        proveedorDeEstadoDeAutenticacion = p_proveedorDeEstadoDeAutenticacion;
        autenticador = p_autenticador;
    }

    protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage p_request, CancellationToken p_cancellationToken)
    {
        var v_estado = proveedorDeEstadoDeAutenticacion.Estado;
        string v_urlDeInstancia;
        string v_token;
        if (v_estado == null)
        {
            (v_urlDeInstancia, v_token) = await Autentica();
        }
        else
        {
            v_urlDeInstancia = v_estado.UrlDeInstancia;
            v_token = v_estado.Token;
        }
        Configura(p_request, v_urlDeInstancia, v_token);

        HttpResponseMessage v_respuesta = await base.SendAsync(p_request, p_cancellationToken);

        if (v_respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
        {
            // The rejected response is disposed before the retry; a second 401 is returned to the
            // caller and not retried.
            v_respuesta.Dispose();
            (v_urlDeInstancia, v_token) = await Autentica();
            Configura(p_request, v_urlDeInstancia, v_token);

            v_respuesta = await base.SendAsync(p_request, p_cancellationToken);
        }

        return v_respuesta;
    }

    private async Task<(string, string)> Autentica()
    {
        var v_resultado = await autenticador.Autentica();
        return (v_resultado.InstanceUrl, v_resultado.AccessToken);
    }

    private static void Configura(HttpRequestMessage p_request, string p_urlDeInstancia, string p_token)
    {
        // The host is replaced by the instance URL and only the path of the original URI is kept;
        // with an empty instance URL the URI stays unchanged.
        if (!String.IsNullOrEmpty(p_urlDeInstancia))
            p_request.RequestUri = new Uri(new Uri(p_urlDeInstancia), p_request.RequestUri!.LocalPath);
        // Any earlier Authorization header is removed first so the retry does not carry two
        // values.
        if (p_request.Headers.Contains("Authorization"))
        {
            p_request.Headers.Remove("Authorization");
        }
        p_request.Headers.Add("Authorization", "Bearer " + p_token);
    }
}
