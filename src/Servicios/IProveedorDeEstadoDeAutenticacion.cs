/*
 * Shared holder for the latest authentication result; a null Estado means no token yet.
 */
namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

public interface IProveedorDeEstadoDeAutenticacion
{
    EstadoDeAutenticacion? Estado { get; set; }

    public record EstadoDeAutenticacion(string? Token, string? UrlDeInstancia, string? Id, string? TipoDeToken, string? Firma);
}
