/*
 * Turns an object's public properties into a name-to-value dictionary by reflection. Null values
 * and primitive, string, decimal and DateTime values are kept, and every other property type is
 * skipped. The overloads without a comparer use ordinal, case-sensitive keys, and the object-typed
 * overloads call the generic one with object as the value type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dalrazo.Salesforce.Api.Integraciones.Extensiones;

public static class ExtensionesDeObject
{
    [return: NotNullIfNotNull(nameof(p_objeto))]
    public static IDictionary<string, TValor>? ToDictionary<TValor>(this Object? p_objeto)
        => ToDictionary<TValor>(p_objeto, StringComparer.Ordinal);

    [return: NotNullIfNotNull(nameof(p_objeto))]
    public static IDictionary<string, object>? ToDictionary(this Object? p_objeto)
        => ToDictionary(p_objeto, StringComparer.Ordinal);

    [return: NotNullIfNotNull(nameof(p_objeto))]
    public static IDictionary<string, TValor>? ToDictionary<TValor>(this Object? p_objeto, IEqualityComparer<string> p_comparador)
    {
        if (p_objeto == null) return null;
        // Object arrays are rejected, and through array covariance that includes arrays of any
        // reference type such as string[].
        if (p_objeto is Object[])
            throw new ArgumentException($"{p_objeto} no puede ser un array.");

        var v_dict = new Dictionary<string, TValor>(p_comparador);
        var v_tipo = p_objeto.GetType();
        foreach (var v_propiedad in v_tipo.GetProperties())
        {
            var v_valor = v_propiedad.GetValue(p_objeto);
            if (v_valor == null)
            {
                // A null property value is kept under its name as TValor's default, so null
                // becomes 0 when TValor is int.
                v_dict.Add(v_propiedad.Name, default(TValor)!);
                continue;
            }

            if (v_valor is Boolean || v_valor is Char || v_valor is Byte || v_valor is SByte || v_valor is Int16 || v_valor is UInt16 || v_valor is Int32 || v_valor is UInt32 || v_valor is Int64 || v_valor is UInt64 || v_valor is Single || v_valor is Double || v_valor is Decimal || v_valor is String || v_valor is DateTime)
            {
                // Values already of type TValor are stored as they are; others go through
                // invariant-culture Convert.ChangeType, so an int 5 with TValor string becomes
                // "5".
                if (v_valor is TValor v_valorEnBruto)
                    v_dict.Add(v_propiedad.Name, v_valorEnBruto);
                else
                    v_dict.Add(v_propiedad.Name, (TValor)Convert.ChangeType(v_valor, typeof(TValor), CultureInfo.InvariantCulture));
            }
        }
        return v_dict;
    }

    [return: NotNullIfNotNull(nameof(p_objeto))]
    public static IDictionary<string, object> ToDictionary(this Object? p_objeto, IEqualityComparer<string> p_comparador)
        => ToDictionary<Object>(p_objeto, p_comparador)!;
}
