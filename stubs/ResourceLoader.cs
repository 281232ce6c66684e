// Stand-in for the game's table of hidden strings. The real table is not part of this source: an
// id gives back its own decimal digits, so names, keys and texts built from ids stay distinct and
// comparable. The two ids that hold server addresses give the SITE_URL / MP_URL settings instead,
// so that the game talks to the local server stand-ins.
using System;
using System.Globalization;

public static class ResourceLoader
{
    public static string GetCachedString(int id)
    {
        if (id == 18069)
            return Setting("SITE_URL", "http://127.0.0.1:5080/");
        if (id == 32098)
            return Setting("MP_URL", "http://127.0.0.1:5081/");
        return id.ToString(CultureInfo.InvariantCulture);
    }

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }
}
