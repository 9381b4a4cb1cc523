using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using System.CodeDom.Compiler;

namespace Subassembly
{
    /// <summary>
    /// The Subassembly proxy
    /// </summary>
    internal class Graben_unverbaut_Bettungstyp_2_variabel_V2021
    {
        static Object _subassemblyProxy = null;
        static MethodInfo _DrawMethod = null;
        static MethodInfo _GetLogicalNamesMethod = null;
        static MethodInfo _GetInputParametersMethod = null;
        static MethodInfo _GetOutputParametersMethod = null;

        /// <summary>
        /// The static constructor
        /// </summary>
        static Graben_unverbaut_Bettungstyp_2_variabel_V2021()
        {
            //We will check and generate proxy subassembly dll whenever
            //the creating subassembly instance is accessed.
            string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // The proxy dll file is located in the same place as the executing assembly
            string dllFilePath = Path.Combine(currentPath, "9fdfb63fcdf644179b5546a627e93166_Proxy.dll");

            // The Proxy Template File is located in the Application folder.
            string appPath = Path.GetDirectoryName(Application.ExecutablePath);
            string tplFilePath = Path.Combine(appPath, "ProxyDllTemplate.tpl");

            bool needToGenerateProxyDllCode = false;

            if (!File.Exists(dllFilePath))
                needToGenerateProxyDllCode = true;
            else
            {
                if (File.Exists(tplFilePath))
                {
                    DateTime dllWriteTime, tplWriteTime;
                    dllWriteTime = File.GetLastWriteTime(dllFilePath);
                    tplWriteTime = File.GetLastWriteTime(tplFilePath);
                    if (dllWriteTime < tplWriteTime)
                        needToGenerateProxyDllCode = true;
                }
            }

            // Rebuilds only when the helper library is missing or its write time is strictly
            // earlier than the template's; equal times keep the existing file.
            if (needToGenerateProxyDllCode)
            {
                //Generate Proxy Dll file
                string sourceCodes = File.ReadAllText(tplFilePath);
                // Template placeholders are filled by plain text replacement; a placeholder
                // missing from the template is left as is without error.
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "Graben_unverbaut_Bettungstyp_2_variabel_V2021");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "9fdfb63fcdf644179b5546a627e93166");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.2.1758.0");

                string sysLib_Forms = "System.Windows.Forms.dll";
                string sysLib_CSharp = "Microsoft.CSharp.dll";
                string sysLib = "System.dll"; // For .Net 4.0 and later
                string[] referencedAssemblies = new string[] { sysLib_Forms, sysLib_CSharp, sysLib};

                // Deleting first means a failed compile leaves no library at all rather than a
                // stale one, so the next type load retries generation.
                if(File.Exists(dllFilePath))//remove the file to avoid leaving the file including old versions because if build fails, the file is not updated. This will be misleading when debugging.
                    File.Delete(dllFilePath);
                // A compile error throws out of the static constructor, which makes this type
                // unusable for the rest of the process (TypeInitializationException on every later
                // access).
                CompileCodes(sourceCodes, referencedAssemblies, dllFilePath);
            }

            //Initialize method info
            InitializeMethods(dllFilePath);
        }

        /// <summary>
        /// Initialize Method Info from the created proxy dll.
        /// </summary>
        /// <param name="dllFile">The created proxy dll file.</param>
        static void InitializeMethods(string dllFile)
        {
            // Any load, type lookup or construction failure is thrown on with its cause, out of
            // the static constructor.
            try
            {
                Assembly assembly = Assembly.LoadFrom(dllFile);
                // Passing true makes GetType throw if the generated class is absent.
                Type type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Graben_unverbaut_Bettungstyp_2_variabel_V2021", true);

                // GetMethod returns null for a missing or overloaded-ambiguous name; a null here
                // fails only when that member is invoked.
                _DrawMethod = type.GetMethod("Draw");
                _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = type.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");

                _subassemblyProxy = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to load the proxy class from " + dllFile + "!", ex);
            }
        }

        /// <summary>
        /// Compile source codes to assembly
        /// </summary>
        /// <param name="sourceCodes">The source codes will be compiled</param>
        /// <param name="assembliesReferenced">The assemblies that the source codes referenced</param>
        /// <param name="outputDLLPath">The output assembly path</param>
        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks for debug information in the output.
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false;

            using (CSharpCodeProvider objCSharpCodeProvider = new CSharpCodeProvider())
            {
                CompilerResults cr = objCSharpCodeProvider.CompileAssemblyFromSource(cp, sourceCodes);
                if (cr.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, cr.Errors.Cast<CompilerError>()));
                }
            }
        }
        #region Methods
        /// <summary>
        /// All four members forward to one shared instance, so state kept by the helper is common
        /// to every proxy object.
        /// </summary>
        public void Draw()
        {
            // Invoke Draw
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            // Invoke GetLogicalNames
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            // Invoke GetOutputParameters
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            // Invoke GetInputParameters
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        #endregion
    }
}
