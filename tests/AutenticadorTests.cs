/*
 * Checks Autenticador and InyectorDeCabeceraDeAutenticacion against ManejadorDePrueba handlers
 * instead of a network. xUnit builds a new instance for each test, so the shared
 * ProveedorDeEstadoDeAutenticacion starts empty. The sign-in handler counts its calls in inicios
 * and numbers its tokens t1, t2 and so on. The authenticated client puts the injector in front of
 * the API handler, and the injector reads and fills the shared state through its own Autenticador.
 * This lets a test see both how many sign-ins happened and which header each API call carried.
 */
using System.Net;
using System.Text;
using Dalrazo.Salesforce.Api.Integraciones.Configuracion;
using Dalrazo.Salesforce.Api.Integraciones.Excepciones;
using Dalrazo.Salesforce.Api.Integraciones.Servicios;

namespace Dalrazo.Salesforce.Api.Integraciones.Tests;

public class AutenticadorTests
{
    private readonly ProveedorDeEstadoDeAutenticacion proveedor = new();
    private readonly ManejadorDePrueba login;
    private int inicios;

    public AutenticadorTests()
    {
        // The token is built from the incremented counter, so the first sign-in yields "t1". The
        // tests read the same counter to count sign-ins.
        login = new ManejadorDePrueba(_ => Json(HttpStatusCode.OK, $"{{\"access_token\":\"t{++inicios}\",\"instance_url\":\"https://instancia.test\",\"id\":\"https://login.test/id/1\",\"token_type\":\"Bearer\",\"signature\":\"firma\"}}"));
    }

    private static HttpResponseMessage Json(HttpStatusCode p_estado, string p_json)
        => new(p_estado) { Content = new StringContent(p_json, Encoding.UTF8, "application/json") };

    private Autenticador NuevoAutenticador(HttpMessageHandler p_manejador)
        => new(proveedor, new HttpClient(p_manejador) { BaseAddress = new Uri("https://login.test/") }, new OpcionesSalesforce { IdDeCliente = "id", SecretoDeCliente = "secreto" });

    private HttpClient ClienteAutenticado(ManejadorDePrueba p_api)
        => new(new InyectorDeCabeceraDeAutenticacion(proveedor, NuevoAutenticador(login)) { InnerHandler = p_api }) { BaseAddress = new Uri("https://login.test/") };

    [Fact]
    public async Task AutenticaEnviaLasCredencialesYGuardaElEstado()
    {
        var v_resultado = await NuevoAutenticador(login).Autentica();

        // The sign-in is a form POST to services/oauth2/token, relative to the login base address,
        // and carries no Authorization header.
        Assert.Equal(("POST https://login.test/services/oauth2/token", "", "grant_type=client_credentials&client_id=id&client_secret=secreto"), Assert.Single(login.Recibidas));
        Assert.Equal(("t1", "https://instancia.test", "https://login.test/id/1", "Bearer", "firma"), (v_resultado.AccessToken, v_resultado.InstanceUrl, v_resultado.Id, v_resultado.TokenType, v_resultado.Signature));
        Assert.Equal(new IProveedorDeEstadoDeAutenticacion.EstadoDeAutenticacion("t1", "https://instancia.test", "https://login.test/id/1", "Bearer", "firma"), proveedor.Estado);
    }

    [Fact]
    public async Task AutenticaRechazadaLanzaConLosErroresDelCuerpo()
    {
        var v_rechazo = new ManejadorDePrueba(_ => Json(HttpStatusCode.BadRequest, "[{\"message\":\"credenciales no validas\",\"errorCode\":\"invalid_client\"}]"));

        var v_excepcion = await Assert.ThrowsAsync<SalesforceException>(() => NuevoAutenticador(v_rechazo).Autentica());

        var v_error = Assert.IsType<Autenticador.Error>(Assert.Single(v_excepcion.Errores));
        Assert.Equal(("credenciales no validas", "invalid_client"), (v_error.Message, v_error.ErrorCode));
        // A rejected sign-in must not store any state.
        Assert.Null(proveedor.Estado);
    }

    [Fact]
    public async Task SinEstadoIniciaSesionUnaVezYLuegoReutilizaElEstado()
    {
        var v_api = new ManejadorDePrueba(_ => new HttpResponseMessage(HttpStatusCode.Created));
        var v_cliente = ClienteAutenticado(v_api);

        await v_cliente.PostAsync("services/data/v60.0/sobjects/Evento", new StringContent("{}"));
        await v_cliente.PostAsync("services/data/v60.0/sobjects/Evento", new StringContent("{}"));

        Assert.Equal(1, inicios);
        Assert.Equal(2, v_api.Recibidas.Count);
        // Requests go to the instance URL returned by the sign-in, not to the client's login base
        // address, and carry the stored token.
        Assert.All(v_api.Recibidas, p => Assert.Equal(("POST https://instancia.test/services/data/v60.0/sobjects/Evento", "Bearer t1"), (p.Linea, p.Autorizacion)));
    }

    [Theory]
    [InlineData(false, HttpStatusCode.Created)]
    [InlineData(true, HttpStatusCode.Unauthorized)]
    public async Task Un401IniciaSesionUnaVezYReenviaConElTokenNuevo(bool p_siempreRechaza, HttpStatusCode p_esperado)
    {
        proveedor.Estado = new IProveedorDeEstadoDeAutenticacion.EstadoDeAutenticacion("viejo", "https://instancia.test", null, null, null);
        // The API rejects the old token, and with p_siempreRechaza it rejects every token. In both
        // cases exactly one new sign-in and one resend happen, and a second 401 is returned to the
        // caller as is.
        var v_api = new ManejadorDePrueba(p => new HttpResponseMessage(p_siempreRechaza || p.Headers.Authorization!.Parameter == "viejo" ? HttpStatusCode.Unauthorized : HttpStatusCode.Created));

        var v_respuesta = await ClienteAutenticado(v_api).PostAsync("services/data/v60.0/sobjects/Evento", new StringContent("{}"));

        Assert.Equal(p_esperado, v_respuesta.StatusCode);
        Assert.Equal(1, inicios);
        Assert.Equal(new[] { "Bearer viejo", "Bearer t1" }, v_api.Recibidas.Select(p => p.Autorizacion));
    }
}
