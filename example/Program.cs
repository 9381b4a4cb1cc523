using System;
using System.IO;
using System.Reflection;

// Does the host's part: loads the subassembly library, creates its proxy class by reflection and
// makes the host's four calls.
class Program
{
    static void Main()
    {
        Assembly library = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Subassembly.dll"));
        Type type = library.GetType("Subassembly.Graben_unverbaut_Bettungstyp_2_variabel_V2021", true);
        object subassembly = Activator.CreateInstance(type);
        foreach (string member in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            type.GetMethod(member).Invoke(subassembly, null);
    }
}
