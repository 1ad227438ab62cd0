using System.IO;
using Xunit;

public class SupportTests
{
    static ArgMapping NewMap()
    {
        var a = new ArgMapping();
        a.AddMap("Gain", 5);
        a.AddMap("Name", "");
        a.AddMap("Enable", false);
        a.AddMap("Rate", 1.0);
        a.AddMap("Lut", new int[0]);
        a.AddMap("Secret", 0, true, true, true);
        return a;
    }

    static object Get(ArgMapping a, string name)
    {
        object o = null;
        Assert.Equal(0, a.GetValue(name, ref o));
        return o;
    }

    [Fact]
    public void SettingsWrittenToFileReadBackIntoFreshMapping()
    {
        string fn = Path.Combine(Path.GetTempPath(), "argmap_rt.cfg");
        var lut = new int[20];
        for (int i = 0; i < lut.Length; i++) lut[i] = i * 300 - 7;

        var a = NewMap();
        a.SetValue("gain", 42);
        a.SetValue("Name", "c:\\my dir\\x.cfg");
        a.SetValue("ENABLE", true);
        a.SetValue("Rate", 2.5e-9);
        a.SetValue("Lut", lut);
        a.SetValue("Secret", 9);
        Assert.Equal(0, a.WriteFile(fn, false));
        Assert.Equal(0, a.WriteFile(fn, false));     // replaces, does not append

        string text = File.ReadAllText(fn);
        Assert.True(text.IndexOf("# INTERNAL") < text.IndexOf("# SECRET 9"));

        var b = NewMap();
        Assert.Equal(0, b.ReadFile(fn));
        Assert.Equal(42, b.GetValue<int>("Gain"));
        Assert.Equal("c:\\my dir\\x.cfg", Get(b, "Name"));
        Assert.Equal(true, Get(b, "Enable"));
        Assert.Equal(2.5e-9, Get(b, "Rate"));
        Assert.Equal(lut, Get(b, "Lut"));
        Assert.Equal(9, Get(b, "Secret"));
        File.Delete(fn);
    }

    [Fact]
    public void HandWrittenFileWithRadixContinuationAndUnknownName()
    {
        string fn = Path.Combine(Path.GetTempPath(), "argmap_hand.cfg");
        File.WriteAllLines(fn, new[] {
            "// comment",
            "# RADIX HEX",
            "# GAIN 1F",
            "# LUT 1 2 3",
            "  10, 20",
            "# RADIX DEC",
            "# RATE 3.5",
            "# BOGUS 1",
            "# ENABLE F" });

        var a = NewMap();
        a.SetValue("Enable", true);
        Assert.Equal(-1, a.ReadFile(fn));
        Assert.Contains("line 8", ERR.m_errorMsg);
        Assert.Equal(new[] { "BOGUS" }, a.GetUnknownArgs());
        Assert.Equal(31, a.GetValue<int>("Gain"));
        Assert.Equal(new[] { 1, 2, 3, 16, 32 }, Get(a, "Lut"));
        Assert.Equal(3.5, Get(a, "Rate"));
        Assert.Equal(false, Get(a, "Enable"));
        File.Delete(fn);
    }
}
