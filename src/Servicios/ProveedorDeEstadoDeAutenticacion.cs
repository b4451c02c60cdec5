/*
 * Registered as a singleton, so one state instance is shared by everything that resolves the
 * interface from the container.
 */
using Dalrazo.Inyecciones.Atributos;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Salesforce.Api.Integraciones.Servicios;

[Servicio(typeof(IProveedorDeEstadoDeAutenticacion), ServiceLifetime.Singleton)]
public class ProveedorDeEstadoDeAutenticacion : IProveedorDeEstadoDeAutenticacion
{
    public IProveedorDeEstadoDeAutenticacion.EstadoDeAutenticacion? Estado { get; set; }
}
