/*
 * Static helpers that fill a request attribute map, refusing duplicate attribute names and
 * skipping null or empty string values. Optional mapping tables translate incoming keys or values
 * into target field names before the write; without a table, keys and values pass through
 * unchanged. Every path ends in the three-argument Asigna, so its duplicate check covers them all.
 */
namespace Dalrazo.Salesforce.Api.Integraciones;

public class IntegradorBase
{
    protected static void Asigna(Dictionary<string, object> p_atributos, string p_atributo, object? p_valor, Dictionary<string, string>? p_mapeos)
    {
        if (p_mapeos != null)
        {
            // With a table, the value itself is looked up as a key and the mapped text is stored
            // instead; a non-string, empty or unmapped value writes nothing. For example, value
            // "A" with table {A: "Alta"} stores "Alta".
            if (p_valor is string v_clave && !String.IsNullOrEmpty(v_clave) && p_mapeos.TryGetValue(v_clave, out var v_campo))
            {
                Asigna(p_atributos, p_atributo, v_campo);
            }
        }
        else
        {
            Asigna(p_atributos, p_atributo, p_valor);
        }
    }

    protected static void Asigna(Dictionary<string, object> p_atributos, string p_atributo, object? p_valor)
    {
        // The duplicate check runs before the null and empty checks, so a repeated name throws
        // even when the new value would have been skipped.
        if (p_atributos.ContainsKey(p_atributo))
        {
            throw new InvalidOperationException($"No se permiten atributos duplicados y el atributo \"{p_atributo}\" ya existe en la petición.");
        }
        else if (p_valor is string v_valor)
        {
            if (!String.IsNullOrEmpty(v_valor))
            {
                p_atributos[p_atributo] = p_valor;
            }
        }
        else if (p_valor != null)
        {
            p_atributos[p_atributo] = p_valor;
        }
    }

    protected static void AsignaClasificaciones(Dictionary<string, object> p_atributos, IDictionary<string, string>? p_clasificaciones, IDictionary<string, string>? p_mapeosClasificaciones)
    {
        if (p_clasificaciones == null) return;

        if (p_mapeosClasificaciones != null)
        {
            foreach (var (v_clave, v_valor) in p_clasificaciones)
            {
                // Keys missing from the table or mapped to an empty field name are ignored; mapped
                // keys write their original value under the mapped field.
                if (p_mapeosClasificaciones.TryGetValue(v_clave, out var v_campo) && !String.IsNullOrEmpty(v_campo))
                {
                    Asigna(p_atributos, v_campo, v_valor);
                }
            }
        }
        else
        {
            foreach (var (v_campo, v_valor) in p_clasificaciones)
            {
                Asigna(p_atributos, v_campo, v_valor);
            }
        }
    }

    protected static void AsignaObservaciones(Dictionary<string, object> p_atributos, IDictionary<string, string>? p_observaciones, Dictionary<string, string>? p_mapeosObservaciones)
    {
        if (p_observaciones == null) return;

        if (p_mapeosObservaciones != null)
        {
            foreach (var (v_clave, v_valor) in p_observaciones)
            {
                if (p_mapeosObservaciones.TryGetValue(v_clave, out var v_campo) && !String.IsNullOrEmpty(v_campo))
                {
                    Asigna(p_atributos, v_campo, v_valor);
                }
            }
        }
        else
        {
            foreach (var (v_campo, v_valor) in p_observaciones)
            {
                Asigna(p_atributos, v_campo, v_valor);
            }
        }
    }
}
