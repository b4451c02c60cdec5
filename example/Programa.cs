/*
 * Posts one record per command-line entry to Salesforce as the event object, signing in with
 * client credentials. Main reads the login URL, client id, secret and event name. It then builds a
 * container whose named "Salesforce" client passes each request first through the header injector
 * and then through the tracer. For each "name,code" entry it sends the attributes that
 * IntegradorDeEventos builds. The status and body of every answer are printed, and a
 * SalesforceException ends the run with exit code 1.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using Dalrazo.Inyecciones;
using Dalrazo.Salesforce.Api.Integraciones.Configuracion;
using Dalrazo.Salesforce.Api.Integraciones.Excepciones;
using Dalrazo.Salesforce.Api.Integraciones.Servicios;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Salesforce.Api.Integraciones.Ejemplo;

/// <summary>
/// Builds an event's attributes: the name as it is, and the short code through a mapping.
/// </summary>
public class IntegradorDeEventos : IntegradorBase
{
    private static readonly Dictionary<string, string> mapeosDeTipo = new() { ["c"] = "Cliente", ["p"] = "Proveedor" };

    public static Dictionary<string, object> Atributos(string p_nombre, string? p_codigo)
    {
        var v_atributos = new Dictionary<string, object>();
        Asigna(v_atributos, "Name", p_nombre);
        // Code "p" stores Tipo__c = "Proveedor". A null, empty or unmapped code leaves Tipo__c out
        // instead of failing.
        Asigna(v_atributos, "Tipo__c", p_codigo, mapeosDeTipo);
        return v_atributos;
    }
}

/// <summary>
/// Arguments: login URL, client id, client secret, event name, then one "name,code" per record.
/// </summary>
public static class Programa
{
    public static async Task<int> Main(string[] p_argumentos)
    {
        var v_urlDeLogin = new Uri(p_argumentos[0]);
        var v_opciones = new OpcionesSalesforce { IdDeCliente = p_argumentos[1], SecretoDeCliente = p_argumentos[2], Evento = p_argumentos[3] };
        Trace.Listeners.Add(new ConsoleTraceListener());

        var v_servicios = new ServiceCollection();
        v_servicios.AddSingleton(v_opciones);
        v_servicios.AgregaServicios(typeof(IAutenticador).Assembly);
        v_servicios.AddTransient<TrazadorDePeticiones>();
        v_servicios.AddTransient<InyectorDeCabeceraDeAutenticacion>();
        // The sign-in client gets only the tracer, because the injector itself signs in through
        // IAutenticador and must not sit on this pipeline.
        v_servicios.AddHttpClient<IAutenticador, Autenticador>(p => p.BaseAddress = v_urlDeLogin)
                   .AddHttpMessageHandler<TrazadorDePeticiones>();
        v_servicios.AddHttpClient("Salesforce", p => p.BaseAddress = v_urlDeLogin)
                   .AddHttpMessageHandler<InyectorDeCabeceraDeAutenticacion>()
                   .AddHttpMessageHandler<TrazadorDePeticiones>();
        using var v_proveedor = v_servicios.BuildServiceProvider();
        var v_cliente = v_proveedor.GetRequiredService<IHttpClientFactory>().CreateClient("Salesforce");

        try
        {
            foreach (var v_registro in p_argumentos.Skip(4))
            {
                // Splits into at most two parts: "Ana,c,x" gives name "Ana" and code "c,x", and
                // "Ana" alone gives a null code.
                var v_partes = v_registro.Split(',', 2);
                var v_respuesta = await v_cliente.PostAsJsonAsync($"services/data/v60.0/sobjects/{v_opciones.Evento}", IntegradorDeEventos.Atributos(v_partes[0], v_partes.ElementAtOrDefault(1)));
                // A failing status is printed rather than thrown, so the loop goes on to the next
                // record.
                Console.WriteLine($"{(int)v_respuesta.StatusCode} {await v_respuesta.Content.ReadAsStringAsync()}");
            }
        }
        catch (SalesforceException v_excepcion)
        {
            Console.Error.WriteLine($"{v_excepcion.Message} {JsonSerializer.Serialize(v_excepcion.Errores)}");
            return 1;
        }
        return 0;
    }
}
