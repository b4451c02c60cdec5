/*
 * Fixes the rules that IntegradorBase follows when filling attribute dictionaries. Asigna stores a
 * field only when its value is not null or empty. With mappings, Asigna stores only a text code
 * that has a mapping, and it stores the mapped value. Asigna refuses to set the same attribute
 * twice. AsignaClasificaciones and AsignaObservaciones copy a dictionary of values. With mappings
 * they turn keys into field names, and without mappings they use the keys as field names.
 */
namespace Dalrazo.Salesforce.Api.Integraciones.Tests;

// The test class is itself the small subclass that reaches the protected rules.
public class IntegradorBaseTests : IntegradorBase
{
    private static readonly Dictionary<string, string> mapeos = new() { ["c"] = "Cliente", ["v"] = "" };

    [Fact]
    public void AsignaConMapeosGuardaElCampoMapeadoYNadaSinClave()
    {
        var v_atributos = new Dictionary<string, object>();

        Asigna(v_atributos, "Tipo", "c", mapeos);
        Asigna(v_atributos, "Nulo", null, mapeos);
        Asigna(v_atributos, "Vacio", "", mapeos);
        Asigna(v_atributos, "SinMapeo", "x", mapeos);
        // With mappings, a non-text value such as 5 is dropped rather than stored.
        Asigna(v_atributos, "NoTexto", 5, mapeos);

        Assert.Equal(new Dictionary<string, object> { ["Tipo"] = "Cliente" }, v_atributos);
    }

    [Fact]
    public void AsignaSinMapeosOmiteVaciosYGuardaValores()
    {
        var v_atributos = new Dictionary<string, object>();

        Asigna(v_atributos, "Nombre", "Ana", null);
        Asigna(v_atributos, "Edad", 30, null);
        Asigna(v_atributos, "Vacio", "", null);
        Asigna(v_atributos, "Nulo", null, null);

        Assert.Equal(new Dictionary<string, object> { ["Nombre"] = "Ana", ["Edad"] = 30 }, v_atributos);
    }

    [Fact]
    public void AsignaDosVecesElMismoAtributoLanza()
    {
        var v_atributos = new Dictionary<string, object>();
        Asigna(v_atributos, "Nombre", "Ana");

        Assert.Throws<InvalidOperationException>(() => Asigna(v_atributos, "Nombre", "Eva"));
    }

    [Fact]
    public void ClasificacionesYObservacionesConMapeosCopianSoloClavesMapeadas()
    {
        var v_valores = new Dictionary<string, string> { ["c"] = "1", ["v"] = "2", ["x"] = "3" };
        var v_clasificaciones = new Dictionary<string, object>();
        var v_observaciones = new Dictionary<string, object>();

        AsignaClasificaciones(v_clasificaciones, v_valores, mapeos);
        AsignaObservaciones(v_observaciones, v_valores, mapeos);

        var v_esperado = new Dictionary<string, object> { ["Cliente"] = "1" };
        // Key "v" maps to an empty field name and "x" has no mapping, so only "c" becomes field
        // Cliente with value "1".
        Assert.Equal(v_esperado, v_clasificaciones);
        Assert.Equal(v_esperado, v_observaciones);
    }

    [Fact]
    public void ClasificacionesYObservacionesSinMapeosUsanLasClavesComoCampos()
    {
        var v_valores = new Dictionary<string, string> { ["Origen"] = "web", ["Nota"] = "" };
        var v_clasificaciones = new Dictionary<string, object>();
        var v_observaciones = new Dictionary<string, object>();

        AsignaClasificaciones(v_clasificaciones, v_valores, null);
        AsignaObservaciones(v_observaciones, v_valores, null);

        // The empty value of Nota is dropped.
        var v_esperado = new Dictionary<string, object> { ["Origen"] = "web" };
        Assert.Equal(v_esperado, v_clasificaciones);
        Assert.Equal(v_esperado, v_observaciones);
    }
}
