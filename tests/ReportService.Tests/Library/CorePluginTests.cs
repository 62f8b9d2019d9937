/*
 * Tests plug-in loading. RunPlugin takes an assembly file path, a class name and a method name,
 * and calls that static method with a CancellationToken. LoadAssembly and InvokeStaticMethod call
 * parameterless static methods. The target methods are in LibPluginEntry inside this same test
 * assembly, and they report back through AppDomain data.
 */
using System;
using System.IO;
using System.Threading;
using QuavoNia.Core.AssemblyPlugin;
using QuavoNia.Core.AssemblyTools;
using Xunit;

namespace ReportService.Tests.Library
{
    // Entry points RunPlugin calls in a copy of this test assembly loaded from its bytes.
    public static class LibPluginEntry
    {
        /// <summary>
        /// AppDomain data is shared by every assembly in the domain, so the test sees the result
        /// whichever copy ran. Only a token from a source can be cancelled, so "cancellable" proves
        /// the caller's token was passed through.
        /// </summary>
        public static void Run(CancellationToken token) => AppDomain.CurrentDomain.SetData("lib-plugin-ran", token.CanBeCanceled ? "cancellable" : "plain");
        /// <summary>
        /// With CancellationToken.None the message ends in "False", which the failing-plugin case
        /// checks for.
        /// </summary>
        public static void Fail(CancellationToken token) => throw new InvalidOperationException("plugin failed: " + token.IsCancellationRequested);
        /// <summary>
        /// Takes a string instead of a CancellationToken, so RunPlugin must reject it.
        /// </summary>
        public static void WrongSignature(string text) { }
        public static string Version() => "v1";
    }

    // Plug-in and assembly tools (001 AssemblyPlugin, AssemblyTools).
    public class CorePluginTests
    {
        private static readonly string ThisAssembly = typeof(CorePluginTests).Assembly.Location;
        private const string EntryClass = "ReportService.Tests.Library.LibPluginEntry";

        [Fact]
        public void RunPlugin_LoadsTheAssemblyFile_AndCallsTheStaticMethodWithTheToken()
        {
            // Clears any result left by an earlier run, so the assert below can only pass if this
            // call writes it.
            AppDomain.CurrentDomain.SetData("lib-plugin-ran", null);
            using (var cts = new CancellationTokenSource())
                ThisAssembly.RunPlugin(EntryClass, "Run", cts.Token);

            Assert.Equal("cancellable", AppDomain.CurrentDomain.GetData("lib-plugin-ran"));
        }

        [Theory]
        [InlineData("missing.dll", EntryClass, "Run", "Could not find then assembly file")]
        [InlineData(null, " ", "Run", "Class name not provided.")]
        [InlineData(null, EntryClass, "", "Method name not provided.")]
        [InlineData(null, EntryClass, "WrongSignature", "does not have the correct signature")]
        [InlineData(null, EntryClass, "Fail", "plugin failed: False")]
        public void RunPlugin_BadInputOrFailingPlugin_ThrowsWithTheCause(string assemblyFile, string className, string methodName, string expected)
        {
            // A null file name means this assembly; otherwise a GUID prefix names a file that does
            // not exist. Only a fragment of each message is checked, and the Fail case shows that
            // the plug-in's own exception text reaches the caller.
            var file = assemblyFile == null ? ThisAssembly : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + assemblyFile);
            var ex = Assert.ThrowsAny<Exception>(() => file.RunPlugin(className, methodName, CancellationToken.None));
            Assert.Contains(expected, ex.Message);
        }

        [Fact]
        public void InvokeStaticMethod_CallsParameterlessMethods_AndNamesAMissingOne()
        {
            var assembly = ThisAssembly.LoadAssembly();
            // The method's return value comes back as an object and is compared with "v1".
            Assert.Equal("v1", assembly.InvokeStaticMethod(EntryClass, "Version"));
            var ex = Assert.Throws<Exception>(() => assembly.InvokeStaticMethod(EntryClass, "Missing"));
            Assert.Contains("does not have a parameterless method called Missing", ex.Message);
            // An empty path fails with a plain Exception rather than a more specific type.
            Assert.Throws<Exception>(() => "".LoadAssembly());
        }
    }
}
