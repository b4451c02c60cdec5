// Stand-in for the maker's outside package Dalrazo.Inyecciones, which is not fetched here: the
// registration of the classes that carry [Servicio].
using System.Reflection;
using Dalrazo.Inyecciones.Atributos;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones;

public static class ExtensionesDeIServiceCollection
{
    /// <summary>
    /// Registers each class of the assembly that carries [Servicio] as the type it names, with the
    /// lifetime it names.
    /// </summary>
    public static IServiceCollection AgregaServicios(this IServiceCollection p_servicios, Assembly p_ensamblado)
    {
        foreach (var v_tipo in p_ensamblado.GetTypes())
        {
            var v_atributo = v_tipo.GetCustomAttribute<ServicioAttribute>();
            if (v_atributo != null)
            {
                p_servicios.Add(new ServiceDescriptor(v_atributo.TipoDeServicio, v_tipo, v_atributo.Ciclo));
            }
        }
        return p_servicios;
    }
}
