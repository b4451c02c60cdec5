// Stand-in for the maker's outside package Dalrazo.Inyecciones, which is not fetched here: the
// attribute that the library uses.
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Atributos;

/// <summary>
/// Marks a class to be registered as the service type it names, with the lifetime it names.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ServicioAttribute : Attribute
{
    public Type TipoDeServicio { get; }
    public ServiceLifetime Ciclo { get; }

    public ServicioAttribute(Type p_tipoDeServicio, ServiceLifetime p_ciclo)
    {
        TipoDeServicio = p_tipoDeServicio;
        Ciclo = p_ciclo;
    }
}
