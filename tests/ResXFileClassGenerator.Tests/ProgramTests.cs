/*
 * End-to-end tests for the command-line generator. Each test writes .resx files into its own
 * temporary folder and runs the executable there, capturing its standard output. It then checks
 * the printed messages, the generated file's text, or how the generated class behaves once
 * compiled in memory and read by reflection. xUnit builds a fresh instance for each test, so the
 * constructor's folder creation and Dispose's deletion bracket every test. The helpers are used in
 * order: Resx, then Run, then Generated or Compile and Get.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using Xunit;

namespace ResXFileClassGeneratorROS.Tests
{
    /// <summary>Runs ResXFileClassGeneratorROS.exe as a user does, in a temporary folder of its own for each test.</summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>A 3x2 pixel PNG image, base64 encoded.</summary>
        private const String Png = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==";

        /// <summary>
        /// A new GUID for each instance keeps repeated or parallel tests from sharing one folder.
        /// </summary>
        private readonly String _dir = Path.Combine(Path.GetTempPath(), "resxgen-" + Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes subfolders such as 'sub' and any generated output.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Writes a minimal resx document made of the given data nodes. fileName may include a
        /// subfolder, which is created first so the write does not fail.
        /// </summary>
        private void Resx(String fileName, params String[] dataNodes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_dir, fileName)));
            File.WriteAllText(Path.Combine(_dir, fileName), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n" + String.Join("\n", dataNodes) + "\n</root>\n");
        }

        private static String Text(String name, String value)
        {
            // The value is inserted without XML escaping, so a '<' or '&' in it would make the
            // document invalid. xml:space preserve keeps the value's whitespace and newlines.
            return "<data name=\"" + name + "\" xml:space=\"preserve\"><value>" + value + "</value></data>";
        }

        private String Run(String arguments)
        {
            String exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResXFileClassGeneratorROS.exe");
            // On Unix the executable is started through mono, with the executable's quoted path as
            // mono's first argument.
            Boolean mono = Environment.OSVersion.Platform == PlatformID.Unix;
            // Using the test folder as the working directory makes relative paths in the arguments
            // resolve there. UseShellExecute must be false for output redirection to work.
            ProcessStartInfo psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + arguments)
            {
                WorkingDirectory = _dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(psi))
            {
                // All output is read before waiting, so a child that fills the pipe cannot block
                // forever. Only standard output is captured, so every message the tests check must
                // be printed there.
                String output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private String Generated(String fileName)
        {
            String path = Path.Combine(_dir, fileName);
            // Returns an empty string when nothing was written, so DoesNotContain assertions hold
            // for rejected runs.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private Type Compile(String fileName, String typeName)
        {
            // Only System and System.Drawing are referenced, so the generated code must compile
            // against those alone. GenerateInMemory lets the type load without an assembly file.
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll" }) { GenerateInMemory = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, Path.Combine(_dir, fileName));
            // On compile errors, the compiler's output lines become the failure message.
            Assert.False(results.Errors.HasErrors, String.Join("\n", results.Output.Cast<String>()));
            // Passing true makes a missing type throw instead of returning null.
            return results.CompiledAssembly.GetType(typeName, true);
        }

        private static Object Get(Type type, String property)
        {
            // The generated properties are expected to be static and non-public. A public property
            // would not be found, and GetValue would then fail on null.
            return type.GetProperty(property, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        [Fact]
        public void GeneratesStringAndBitmapPropertiesIntoTheTarget()
        {
            // Covers plain text, a value with quotes, a backslash and a newline that must become a
            // valid C# literal, and a bitmap stored as a base64 byte array.
            Resx("My.App.Strings.resx", Text("Hello", "Hello world"), Text("Bye", "Goodbye"), Text("Path", "Say \"hi\" at C:\\dir\nnext"),
                "<data name=\"Logo\" type=\"System.Drawing.Bitmap, System.Drawing\" mimetype=\"application/x-microsoft.net.object.bytearray.base64\"><value>" + Png + "</value></data>");

            Run("My.App.Strings.resx Out.cs");

            // The namespace and class come from the file name: 'My.App.Strings.resx' yields class
            // Strings in namespace My.App.
            Type strings = Compile("Out.cs", "My.App.Strings");
            Assert.Equal("Hello world", Get(strings, "Hello"));
            Assert.Equal("Goodbye", Get(strings, "Bye"));
            Assert.Equal("Say \"hi\" at C:\\dir\nnext", Get(strings, "Path"));
            Assert.Equal(new Size(3, 2), ((Bitmap)Get(strings, "Logo")).Size);
        }

        [Fact]
        public void AlternativeLanguageFileAddsCultureValues()
        {
            Resx("My.App.Strings.resx", Text("Hello", "Hello"));
            Resx("My.App.Strings.de.resx", Text("Hello", "Hallo"));

            // Alternative sources follow the primary one, separated by commas with no spaces,
            // because a space separates the target.
            Run("My.App.Strings.resx,My.App.Strings.de.resx Out.cs");

            Type strings = Compile("Out.cs", "My.App.Strings");
            PropertyInfo culture = strings.GetProperty("Culture", BindingFlags.Static | BindingFlags.NonPublic);
            // de-DE reaches the de value, while en-US and the invariant culture both fall back to
            // the primary value.
            culture.SetValue(null, new CultureInfo("de-DE"));
            Assert.Equal("Hallo", Get(strings, "Hello"));
            culture.SetValue(null, new CultureInfo("en-US"));
            Assert.Equal("Hello", Get(strings, "Hello"));
            culture.SetValue(null, CultureInfo.InvariantCulture);
            Assert.Equal("Hello", Get(strings, "Hello"));
        }

        [Fact]
        public void OneArgumentWritesTheClassBesideTheSource()
        {
            Resx(Path.Combine("sub", "My.App.Strings.resx"), Text("Hello", "Hello"));

            // With no target, the output goes beside the source, with .cs in place of .resx.
            Run("sub/My.App.Strings.resx");

            Assert.Contains("internal class Strings", Generated(Path.Combine("sub", "My.App.Strings.cs")));
        }

        [Theory]
        [InlineData("/?")]
        [InlineData("")]
        public void PrintsUsage(String arguments)
        {
            // Both an empty argument list and '/?' start the output with the usage line.
            Assert.StartsWith("USAGE: ResXFileClassGeneratorROS source[,altScr[,...]][ target]", Run(arguments));
        }

        [Theory]
        [InlineData("Missing.App.Strings.resx Out.cs", "ERROR: Primary source file 'Missing.App.Strings.resx' does not exist.")]
        [InlineData("Strings.resx Out.cs", "ERROR: Primary source file 'Strings.resx' does not define namespace and class name. Skip.")]
        public void RejectedPrimaryFileGeneratesNoClass(String arguments, String message)
        {
            // Strings.resx exists, so the first case fails only because its file is missing, and
            // the second because the file name gives no namespace.
            Resx("Strings.resx", Text("Hello", "Hello"));

            String output = Run(arguments);

            Assert.Contains(message, output);
            Assert.Contains("USAGE:", output);
            Assert.DoesNotContain("class", Generated("Out.cs"));
        }

        [Theory]
        [InlineData("Other.App.Strings.de.resx", "does not match the name constraints. Skip.")]
        [InlineData("My.App.Strings..resx", "does not define the IETF language tag. Skip.")]
        [InlineData("My.App.Strings.de.x.resx", "defines invalid IETF language tag 'de.x'. Skip.")]
        [InlineData("My.App.Strings.qq.resx", "defines unknown IETF language tag 'qq'. Skip.")]
        [InlineData("My.App.Strings.fr.resx", "does not exist. Skip.")]
        public void RejectedAlternativeFileIsSkipped(String alternative, String message)
        {
            Resx("My.App.Strings.resx", Text("Hello", "Hello"));
            // The fr case depends on that file being absent.
            if (alternative != "My.App.Strings.fr.resx")
                Resx(alternative, Text("Hello", "Hallo"));

            String output = Run("My.App.Strings.resx," + alternative + " Out.cs");

            // Index 0 counts among the alternatives, not the whole list. A rejected alternative
            // only warns: the primary file still generates, and no usage text is printed.
            Assert.Contains("WARNING: Alternative source file 0 '" + alternative + "' " + message, output);
            Assert.DoesNotContain("USAGE:", output);
            Assert.Contains("return \"Hello\";", Generated("Out.cs"));
            Assert.DoesNotContain("Hallo", Generated("Out.cs"));
        }

        [Fact]
        public void ReaderSkipsUnusableResourcesAndGeneratesTheRest()
        {
            // Each extra node triggers one reader error: an unsupported type, no value, no name, a
            // duplicate name, and a bitmap whose mimetype is the binary one instead of the
            // bytearray one.
            Resx("My.App.Strings.resx", Text("Hello", "Hello"),
                "<data name=\"Number\" type=\"System.Int32, mscorlib\"><value>1</value></data>",
                "<data name=\"Empty\"></data>",
                "<data><value>nameless</value></data>",
                Text("Hello", "again"),
                "<data name=\"Logo\" type=\"System.Drawing.Bitmap, System.Drawing\" mimetype=\"application/x-microsoft.net.object.binary.base64\"><value>" + Png + "</value></data>",
                Text("Bye", "Goodbye"));
            // A language file may only add values for names that exist in the primary file.
            Resx("My.App.Strings.de.resx", Text("Unknown", "Unbekannt"), Text("Bye", "Tschuess"));

            String output = Run("My.App.Strings.resx,My.App.Strings.de.resx Out.cs");

            Assert.Contains("ERROR: Unknown resource type 'System.Int32, mscorlib'. Skip this resource.", output);
            Assert.Contains("ERROR: Resource without value. Skip this resource.", output);
            Assert.Contains("ERROR: Resource value without name. Skip this resource.", output);
            Assert.Contains("ERROR: Resource name 'Hello' already in use. Skip this resource.", output);
            Assert.Contains("ERROR: Bitmap 'Logo' unsupported image data format. Skip this resource.", output);
            Assert.Contains("ERROR: Resource name 'Unknown' must exist to add a language specific value. Skip this resource.", output);
            Type strings = Compile("Out.cs", "My.App.Strings");
            strings.GetProperty("Culture", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new CultureInfo("de-DE"));
            // The duplicate was skipped, so Hello keeps its first value; with no de value it falls
            // back to that value.
            Assert.Equal("Hello", Get(strings, "Hello"));
            Assert.Equal("Tschuess", Get(strings, "Bye"));
            // The skipped Int32 resource produces no property at all.
            Assert.Null(strings.GetProperty("Number", BindingFlags.Static | BindingFlags.NonPublic));
        }
    }
}
