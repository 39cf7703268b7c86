// Stand-in for the program's hidden-string loader. The program keeps its own strings hidden;
// they are not decoded here. Each id is returned as its own digits, so every caller gets a
// string and no plain text is put in place of a hidden one.
using System.Globalization;

public static class ResourceStringLoader
{
    public static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
