/*
 * Checks that TrazadorDePeticiones writes the request line, the body and the response status to
 * Trace, with the Authorization value masked.
 */
using System.Diagnostics;
using System.Net;
using Dalrazo.Salesforce.Api.Integraciones.Servicios;

namespace Dalrazo.Salesforce.Api.Integraciones.Tests;

public class TrazadorDePeticionesTests
{
    [Fact]
    public async Task TrazaPeticionYRespuestaConLaAutorizacionOculta()
    {
        var v_traza = new StringWriter();
        var v_oyente = new TextWriterTraceListener(v_traza);
        // Trace listeners are process-wide, so this listener is removed in finally to keep other
        // tests' output out of it and to stop the writer from leaking.
        Trace.Listeners.Add(v_oyente);
        try
        {
            var v_cliente = new HttpClient(new TrazadorDePeticiones { InnerHandler = new ManejadorDePrueba(_ => new HttpResponseMessage(HttpStatusCode.Created)) });
            var v_peticion = new HttpRequestMessage(HttpMethod.Post, "https://sf.test/services/data/v60.0/sobjects/Evento") { Content = new StringContent("{\"Name\":\"Ana\"}") };
            v_peticion.Headers.Add("Authorization", "Bearer secreto");

            await v_cliente.SendAsync(v_peticion);
            // Flushed before reading, since the listener may buffer its writes.
            v_oyente.Flush();
        }
        finally
        {
            Trace.Listeners.Remove(v_oyente);
        }

        var v_texto = v_traza.ToString();
        Assert.Contains("POST https://sf.test/services/data/v60.0/sobjects/Evento", v_texto);
        Assert.Contains("{\"Name\":\"Ana\"}", v_texto);
        Assert.Contains("201 Created", v_texto);
        Assert.Contains("Authorization: ***", v_texto);
        Assert.DoesNotContain("secreto", v_texto);
    }
}
