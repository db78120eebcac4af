/*
 * Checks Dict's typed readers against one parsed JSON object whose keys each hold a different
 * shape: a string, a null, a bool in capitals, a non-bool word, an int, a fraction and a nested
 * object. Every test only reads Parsed, so the tests can run in any order.
 */
using talvalix;
using Xunit;

public class DictTests {
    private static readonly Dict Parsed = Dict.FromJson(
        "{\"s\":\"x\",\"n\":null,\"b\":\"TRUE\",\"y\":\"yes\",\"i\":42,\"d\":2.5,\"o\":{\"k\":\"v\"}}");

    [Fact]
    public void TypedReadsOfParsedJson() {
        Assert.Equal("x", Parsed["s"]);
        Assert.Equal("x", Parsed.Get("s", "z"));
        Assert.True(Parsed.GetBool("b"));
        Assert.Equal(42, Parsed.GetInt("i"));
        Assert.Equal(2.5, Parsed.GetDouble("d"));
        Assert.Equal("v", Parsed.GetDict("o")["k"]);
        Assert.Null(Parsed.GetObject("n"));
    }

    [Fact]
    public void IndexerReadsMissingKeyAndNullValueAsEmpty() {
        Assert.Equal("", Parsed["missing"]);
        Assert.Equal("", Parsed["n"]);
    }

    [Fact]
    public void DefaultsApplyOnlyToMissingKeys() {
        // "yes" is present, so the default true is not used and the word reads as false; only an
        // absent key falls back to the default.
        Assert.False(Parsed.GetBool("y", true));
        Assert.True(Parsed.GetBool("missing", true));
        Assert.Equal(7, Parsed.GetInt("missing", 7));
        // With no default given, a missing number reads as NaN, not zero.
        Assert.True(double.IsNaN(Parsed.GetDouble("missing")));
        Assert.Equal("z", Parsed.Get("missing", "z"));
        Assert.Null(Parsed.GetObject("missing"));
    }

    [Fact]
    public void GetDictAndGetArrayOfAValueOfAnotherShapeAreNull() {
        Assert.Null(Parsed.GetDict("s"));
        Assert.Null(Parsed.GetDict("missing"));
        Assert.Null(Parsed.GetArray("s"));
        var set = new Dict();
        set.Set("a", new[] { 1, 2 });
        Assert.Equal(new[] { 1, 2 }, set.GetArray("a"));
    }

    [Fact]
    public void ToJsonGivesBackTheSameValues() {
        // Reparsing the written text and writing it again must give the same text, which shows a
        // round trip loses nothing.
        var copy = Dict.FromJson(Parsed.ToJson());
        Assert.Equal(Parsed.ToJson(), copy.ToJson());
        Assert.Equal("v", copy.GetDict("o")["k"]);
        Assert.Equal(42, copy.GetInt("i"));
    }
}
