/*
 * Pins down the dictionary helpers: turning an object's simple properties into a dictionary,
 * merging two dictionaries, and comparing them regardless of key order.
 */
using Dalrazo.Salesforce.Api.Integraciones.Extensiones;

namespace Dalrazo.Salesforce.Api.Integraciones.Tests;

public class ExtensionesTests
{
    private class Persona
    {
        public int Edad { get; set; } = 30;
        public string? Nombre { get; set; } = "Ana";
        public DateTime Alta { get; set; } = new DateTime(2026, 1, 2);
        public string? Apodo { get; set; }
        public Persona? Pareja { get; set; }
    }

    [Fact]
    public void ToDictionaryCopiaPropiedadesSimplesYOmiteAnidadas()
    {
        // Pareja is a Persona, so it is left out, while the null Apodo is kept as a null entry.
        var v_dict = new Persona { Pareja = new Persona() }.ToDictionary();

        Assert.Equal(new Dictionary<string, object>
        {
            ["Edad"] = 30,
            ["Nombre"] = "Ana",
            ["Alta"] = new DateTime(2026, 1, 2),
            ["Apodo"] = null!,
        }, v_dict);
        // With a string type argument the values are turned into text, so Edad 30 becomes "30".
        Assert.Equal("30", new Persona().ToDictionary<string>()["Edad"]);
    }

    [Fact]
    public void ToDictionaryDeNuloEsNuloYDeArrayLanza()
    {
        Assert.Null(((object?)null).ToDictionary());
        // An array is refused with ArgumentException rather than mapped.
        Assert.Throws<ArgumentException>(() => new object[] { 1 }.ToDictionary(StringComparer.Ordinal));
    }

    [Fact]
    public void CombinaDaPrioridadAlSegundo()
    {
        IDictionary<string, int> v_primero = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };

        Assert.Equal(new Dictionary<string, int> { ["a"] = 1, ["b"] = 3 }, v_primero.Combina(new Dictionary<string, int> { ["b"] = 3 }));
        // A null second dictionary returns the first instance itself, not a copy.
        Assert.Same(v_primero, v_primero.Combina(null));
    }

    [Fact]
    public void IsEqualToYHashCodeNoDependenDelOrden()
    {
        IDictionary<string, int> v_uno = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
        IDictionary<string, int> v_otro = new Dictionary<string, int> { ["b"] = 2, ["a"] = 1 };

        Assert.True(v_uno.IsEqualTo(v_otro));
        Assert.Equal(v_uno.HashCode(), v_otro.HashCode());
        Assert.False(v_uno.IsEqualTo(new Dictionary<string, int> { ["a"] = 1, ["b"] = 9 }));
        Assert.False(v_uno.IsEqualTo(new Dictionary<string, int> { ["a"] = 1 }));
        // The same count with a different key is still unequal.
        Assert.False(v_uno.IsEqualTo(new Dictionary<string, int> { ["a"] = 1, ["c"] = 2 }));
        Assert.False(v_uno.IsEqualTo(null));
    }
}
