/*
 * Runs the example as a separate mono process and checks its exit code and output. The tests cover
 * the first build of the proxy library, rebuilding it only when the template is newer, loading an
 * existing library once the template is gone, and failure on a missing, broken or altered
 * template. Each test owns a temporary folder, which the constructor creates and fills and Dispose
 * deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test starts the example as the host would, in a fresh folder holding the example, the library
// and the template.
public class ProxyTests : IDisposable
{
    /// <summary>
    /// Text expected after each member name in the output; the rebuild test only replaces its last
    /// value.
    /// </summary>
    const string Values = "Graben_unverbaut_Bettungstyp_2_variabel_V2021 9fdfb63fcdf644179b5546a627e93166 13.2.1758.0";
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// The library file a start leaves behind; its name begins with the second value of Values.
    /// </summary>
    string Library => Path.Combine(folder, "9fdfb63fcdf644179b5546a627e93166_Proxy.dll");
    string Template => Path.Combine(folder, "ProxyDllTemplate.tpl");

    public ProxyTests()
    {
        Directory.CreateDirectory(folder);
        foreach (string file in new[] { "Example.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
    }

    public void Dispose() => Directory.Delete(folder, true);

    (int exitCode, string output) Start()
    {
        var start = new ProcessStartInfo("mono", "Example.exe")
        { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process process = Process.Start(start))
        {
            // Both streams are joined so the assertions find a message in either one.
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }
    }

    static void AssertFourCalls((int exitCode, string output) run, string values)
    {
        // The output serves as the failure message, so a failed run shows what the example
        // printed.
        Assert.True(run.exitCode == 0, run.output);
        foreach (string member in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            Assert.Contains(member + ": " + values, run.output);
    }

    [Fact]
    public void FirstStartGeneratesTheLibraryAndForwardsTheFourCalls()
    {
        AssertFourCalls(Start(), Values);
        Assert.True(File.Exists(Library));
    }

    [Fact]
    public void LibraryIsRebuiltOnlyWhenTheTemplateIsNewer()
    {
        Start();
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("%Version_Proxy%", "changed"));
        // Equal times mean the template is not newer, so the next start must still print the old
        // last value even though the template text changed.
        var time = new DateTime(2026, 1, 1);
        File.SetLastWriteTime(Library, time);
        File.SetLastWriteTime(Template, time);
        AssertFourCalls(Start(), Values);
        // Once the template is a minute newer, the output must show "changed" in place of the old
        // value.
        File.SetLastWriteTime(Template, time.AddMinutes(1));
        AssertFourCalls(Start(), Values.Replace("13.2.1758.0", "changed"));
    }

    [Fact]
    public void ExistingLibraryIsLoadedWithoutTheTemplate()
    {
        Start();
        File.Delete(Template);
        AssertFourCalls(Start(), Values);
    }

    [Fact]
    public void StartFailsOnAMissingOrBrokenTemplate()
    {
        File.Delete(Template);
        var run = Start();
        Assert.NotEqual(0, run.exitCode);
        Assert.Contains("ProxyDllTemplate.tpl", run.output);

        string template = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProxyDllTemplate.tpl"));
        File.WriteAllText(Template, "not C#");
        run = Start();
        Assert.NotEqual(0, run.exitCode);
        Assert.Contains("Failed to compile assembly from source!", run.output);
        Assert.Contains("error CS", run.output);
        // A template that fails to compile must leave no library file.
        Assert.False(File.Exists(Library));

        // A template that differs only in its namespace must make the start fail with a
        // TypeLoadException.
        File.WriteAllText(Template, template.Replace("namespace Autodesk.", "namespace Other."));
        run = Start();
        Assert.NotEqual(0, run.exitCode);
        Assert.Contains("TypeLoadException", run.output);
    }
}
