/*
 * Contract for obtaining a token. The nested result maps the snake_case fields of the token
 * response onto properties, and any field absent from the JSON stays null.
 */
using System.Text.Json.Serialization;

namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

public interface IAutenticador
{
    Task<ResultadoDeAutenticacion> Autentica();

    public class ResultadoDeAutenticacion
    {
        [JsonPropertyName("access_token")]
        public string? AccessToken { get; init; }
        [JsonPropertyName("instance_url")]
        public string? InstanceUrl { get; init; }
        [JsonPropertyName("id")]
        public string? Id { get; init; }
        [JsonPropertyName("token_type")]
        public string? TokenType { get; init; }
        [JsonPropertyName("signature")]
        public string? Signature { get; init; }
    }
}
