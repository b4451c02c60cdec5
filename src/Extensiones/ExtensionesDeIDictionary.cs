/*
 * Dictionary helpers that merge two maps with the second winning, compare them entry by entry, and
 * build an order-independent hash.
 */
namespace Dalrazo.Salesforce.Api.Integraciones.Extensiones;

public static class ExtensionesDeIDictionary
{
    public static IDictionary<TClave, TValor> Combina<TClave, TValor>(this IDictionary<TClave, TValor> p_dict1, IDictionary<TClave, TValor>? p_dict2)
    {
        if (p_dict2 == null) return p_dict1;

        // Entries of the first whose key also appears in the second are dropped, then the second
        // is appended, so {a:1,b:2} with {b:9} gives {a:1,b:9}.
        return p_dict1.Where(p => !p_dict2.ContainsKey(p.Key)).Concat(p_dict2).ToDictionary(p => p.Key, p => p.Value);
    }

    public static bool IsEqualTo<TClave, TValor>(this IDictionary<TClave, TValor> p_dict1, IDictionary<TClave, TValor>? p_dict2)
    {
        if (p_dict2 == null) return false;

        if (p_dict1.Count != p_dict2.Count) return false;

        foreach (var v_kvp in p_dict1)
        {
            if (!p_dict2.TryGetValue(v_kvp.Key, out var v_valor)) return false;  // key check
            // A null value matches only a null value; otherwise Equals is called on the first
            // dictionary's value.
            if (v_kvp.Value == null)
            {
                if (v_valor != null) return false;
            }
            else
            {
                if (!v_kvp.Value.Equals(v_valor)) return false;  // value check
            }
        }
        return true;
    }

    /// <summary>
    /// XOR of every pair's hash, so enumeration order does not change the result; an empty
    /// dictionary yields 0.
    /// </summary>
    public static int HashCode<TClave, TValor>(this IDictionary<TClave, TValor> p_dict)
        => p_dict.Select(p => p.GetHashCode()).Aggregate(0, (v_acumulado, v_hash) => v_acumulado ^ v_hash);
}
