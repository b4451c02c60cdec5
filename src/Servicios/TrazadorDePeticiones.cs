/*
 * Pipeline step that writes each request and its response to Trace, tagging every output line with
 * a fresh GUID so interleaved calls can be told apart. Request headers are printed with the
 * Authorization value masked, while response headers and both bodies are printed in full.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;

namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

public class TrazadorDePeticiones : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage p_peticion, CancellationToken p_cancellationToken)
    {
        string v_id = Guid.NewGuid().ToString();
        // Each newline in headers and bodies is replaced by a newline plus the GUID prefix, so
        // multi-line content keeps the tag on every line.
        Trace.WriteLine($"{v_id} >> Petición:\n{v_id} >>   {p_peticion.Method} {p_peticion.RequestUri}\n{v_id} >> Cabeceras:\n{v_id} >>   {CabecerasSinSecretos(p_peticion.Headers).Replace("\n", $"\n{v_id} >>   ")}\n{v_id} >> Contenido:\n{v_id} >>   {(p_peticion.Content == null? "" : (await p_peticion.Content.ReadAsStringAsync()).Replace("\n", $"\n{v_id} >>   "))}\n{v_id} >> ---");
        var v_respuesta = await base.SendAsync(p_peticion, p_cancellationToken);
        Trace.WriteLine($"{v_id} << Respuesta ({p_peticion.Method} {p_peticion.RequestUri}):\n{v_id} <<   {(int)v_respuesta.StatusCode} {v_respuesta.ReasonPhrase} \n{v_id} << Cabeceras: \n{v_id} <<   {v_respuesta.Headers.ToString()!.Replace("\n", $"\n{v_id} <<   ")}\n{v_id} << Contenido:\n{v_id} <<   {(v_respuesta.Content == null? "" : (await v_respuesta.Content.ReadAsStringAsync()).Replace("\n", $"\n{v_id} <<   "))}\n{v_id} << ---");
        return v_respuesta;
    }

    private static string CabecerasSinSecretos(HttpRequestHeaders p_cabeceras)
    {
        var v_texto = new StringBuilder();
        foreach (var v_cabecera in p_cabeceras)
        {
            // Header names match case-insensitively, so "authorization" is masked too; multiple
            // values are joined with a comma and a space.
            var v_valor = String.Equals(v_cabecera.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : String.Join(", ", v_cabecera.Value);
            v_texto.Append(v_cabecera.Key).Append(": ").Append(v_valor).Append('\n');
        }
        return v_texto.ToString();
    }
}
