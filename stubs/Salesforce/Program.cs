// Stand-in for the Salesforce server, which this machine cannot reach: the client-credentials
// sign-in and the creation of records, as the library sends and reads them.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var v_aplicacion = WebApplication.CreateBuilder(args).Build();
var v_idDeCliente = v_aplicacion.Configuration["IdDeCliente"] ?? throw new InvalidOperationException("Falta --IdDeCliente.");
var v_secretoDeCliente = v_aplicacion.Configuration["SecretoDeCliente"] ?? throw new InvalidOperationException("Falta --SecretoDeCliente.");
var v_tokens = new ConcurrentDictionary<string, bool>();
var v_registros = 0;

v_aplicacion.MapPost("/services/oauth2/token", async (HttpRequest p_peticion) =>
{
    var v_formulario = await p_peticion.ReadFormAsync();
    if (v_formulario["grant_type"] != "client_credentials" || v_formulario["client_id"] != v_idDeCliente || v_formulario["client_secret"] != v_secretoDeCliente)
    {
        return Results.BadRequest(new[] { new { message = "invalid client credentials", errorCode = "invalid_client" } });
    }
    var v_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
    // Issued tokens are kept for the life of the process and never expire in this stub, whereas
    // Salesforce sessions time out.
    v_tokens[v_token] = true;
    var v_urlDeInstancia = $"{p_peticion.Scheme}://{p_peticion.Host}{p_peticion.PathBase}";
    var v_id = $"{v_urlDeInstancia}/id/{v_idDeCliente}";
    var v_firma = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(v_secretoDeCliente), Encoding.UTF8.GetBytes(v_id + v_token)));
    return Results.Ok(new { access_token = v_token, instance_url = v_urlDeInstancia, id = v_id, token_type = "Bearer", signature = v_firma });
});

// Any object name and any field is accepted here, while Salesforce rejects unknown ones with an
// error.
v_aplicacion.MapPost("/services/data/{version}/sobjects/{objeto}", (HttpRequest p_peticion, Dictionary<string, JsonElement> p_campos) =>
{
    var v_autorizacion = p_peticion.Headers.Authorization.ToString();
    if (!v_autorizacion.StartsWith("Bearer ") || !v_tokens.ContainsKey(v_autorizacion["Bearer ".Length..]))
    {
        return Results.Json(new[] { new { message = "Session expired or invalid", errorCode = "INVALID_SESSION_ID" } }, statusCode: StatusCodes.Status401Unauthorized);
    }
    var v_objeto = p_peticion.RouteValues["objeto"];
    var v_id = $"a00{Interlocked.Increment(ref v_registros):D15}";
    Console.WriteLine($"{v_objeto} {v_id}: {JsonSerializer.Serialize(p_campos)}");
    return Results.Created($"{p_peticion.Path}/{v_id}", new { id = v_id, success = true, errors = Array.Empty<object>() });
});

v_aplicacion.Run();
