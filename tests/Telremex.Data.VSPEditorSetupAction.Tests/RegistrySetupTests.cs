/*
 * Exercises the installer custom action against a private copy of Mono's file-based registry and a
 * fake Visual Studio 2010 folder tree built under a temp root for each test. The static
 * constructor redirects the registry and proves the redirect took; the instance constructor seeds
 * the Setup keys and the template folder and writes a devenv.exe shell script that logs its
 * arguments. Commit runs Install and then Commit on one state table and returns it, so a test can
 * later hand the same table to Uninstall; Value and Private read back the keys and the copied
 * files.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Telremex.Data.VSPEditorSetupAction.Tests {
    /// <summary>
    /// Runs the custom action the way an installer does (Install, then Commit; Uninstall) against
    /// Mono's file registry moved to a temp folder (MONO_REGISTRY_PATH), with Visual Studio 2010
    /// seeded in it and a fake IDE folder whose devenv.exe is a script recording its arguments.
    /// Needs MONO_IOMAP=all (the action builds paths with backslashes).
    /// </summary>
    public class RegistrySetupTests : IDisposable {
        /// <summary>
        /// Shared by every test in the class and set once, before the first registry access.
        /// </summary>
        static readonly string RegistryDir = Path.Combine(Path.GetTempPath(), "telremex-setup-registry-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every key the tests read or write lives under this root, which sits under Wow6432Node on
        /// a 64-bit system.
        /// </summary>
        static readonly string Vs = Environment.Is64BitOperatingSystem
            ? @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0" : @"SOFTWARE\Microsoft\VisualStudio\10.0";
        /// <summary>
        /// Subkey paths appended to Vs when reading back what the action wrote.
        /// </summary>
        const string Package = @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}";
        const string Editor = @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}";
        /// <summary>
        /// Ends in the three characters \/1; the Uninstall test cuts them off to reach the
        /// package-GUID parent key.
        /// </summary>
        const string TemplateDir = @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}\/1";
        const string Clsid = @"\CLSID\{A7E32CC8-594B-4FC2-AA80-B7EFBA8C6369}";

        readonly string root = Path.Combine(Path.GetTempPath(), "telremex-setup-" + Guid.NewGuid().ToString("N"));
        readonly string ide, target, devenvLog;

        static RegistrySetupTests() {
            // Mono reads MONO_REGISTRY_PATH on the first registry access; check it took before any write.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryDir);
            // Any read makes Mono create its registry under the redirected folder; without a
            // LocalMachine folder there, the type initializer throws and every test fails before
            // anything is written.
            Registry.LocalMachine.OpenSubKey("SOFTWARE");
            if (!Directory.Exists(Path.Combine(RegistryDir, "LocalMachine"))) {
                throw new InvalidOperationException("Mono registry is not redirected; refusing to touch the real one.");
            }
        }

        public RegistrySetupTests() {
            string vs = Path.Combine(root, "vs");
            ide = Path.Combine(vs, "Common7", "IDE");
            target = Path.Combine(root, "app");
            devenvLog = Path.Combine(root, "devenv.log");
            // The folders the action copies into, plus the target folders it copies from.
            foreach (string dir in new[] { Path.Combine(ide, "PrivateAssemblies"), Path.Combine(vs, "Xml", "Schemas"),
                    Path.Combine(vs, "ItemTemplates"), Path.Combine(target, "VisualStudio"),
                    Path.Combine(target, "VisualStudio.10.0", "Templates", "ItemTemplates") }) {
                Directory.CreateDirectory(dir);
            }
            foreach (string file in new[] { "Telremex.Data.VSPEditor.Controls.dll", "Telremex.Data.VSPEditor.SqlobjectXml.dll",
                    "Telremex.Data.SqlObjWizard.dll", "Telremex.Data.xsd", "Telremex.Data.CodeGenerator.dll" }) {
                // The content is just the file name; the tests only check where the files end up.
                File.WriteAllText(Path.Combine(target, "VisualStudio", file), file);
            }
            File.WriteAllText(Path.Combine(target, "VisualStudio.10.0", "Templates", "ItemTemplates", "Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip"), "cs");
            string devenv = Path.Combine(ide, "devenv.exe");
            // A shell script that appends its arguments to devenvLog, so a test can see how the
            // action ran devenv.
            File.WriteAllText(devenv, "#!/bin/sh\necho \"$@\" >> '" + devenvLog + "'\n");
            // The script must be executable for the action to start it.
            Process.Start("chmod", "+x " + devenv).WaitForExit();

            // The IDE, devenv and product folders in which the tests later look for the copied
            // files.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Vs + @"\Setup\VS")) {
                key.SetValue("EnvironmentDirectory", ide);
                key.SetValue("EnvironmentPath", devenv);
                key.SetValue("ProductDir", vs);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Vs + @"\VSTemplate\Item")) {
                key.SetValue("UserFolder", Path.Combine(vs, "ItemTemplates"));
            }
        }

        public void Dispose() {
            // Passing false means a missing tree is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(Vs, false);
            Directory.Delete(root, true);
        }

        static RegistrySetup Installer(string targetDir) {
            // With no DP_TargetDir the action has no install path, which the last test relies on.
            RegistrySetup setup = new RegistrySetup { Context = new InstallContext() };
            if (targetDir != null) {
                setup.Context.Parameters["DP_TargetDir"] = targetDir;
            }
            return setup;
        }

        static object Value(string key, string name) {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Vs + key)) {
                // A missing key gives null rather than throwing.
                return k?.GetValue(name);
            }
        }

        Hashtable Commit(string targetDir = null) {
            Hashtable state = new Hashtable();
            // The default target is the folder this test's constructor filled.
            RegistrySetup setup = Installer(targetDir ?? target);
            setup.Install(state);
            setup.Commit(state);
            return state;
        }

        string Private(string file) => Path.Combine(ide, "PrivateAssemblies", file);

        [Fact]
        public void Commit_CopiesFiles_WritesKeys_AndRunsDevenvSetup() {
            Commit();

            Assert.True(File.Exists(Private("Telremex.Data.VSPEditor.Controls.dll")));
            Assert.True(File.Exists(Private("Telremex.Data.SqlObjWizard.dll")));
            Assert.True(File.Exists(Path.Combine(root, "vs", "Xml", "Schemas", "Telremex.Data.xsd")));
            Assert.True(File.Exists(Path.Combine(root, "vs", "ItemTemplates", "CSharp", "Telremex", "SqlObjTemplate.zip")));
            Assert.True(File.Exists(Path.Combine(target, "VisualStudio.10.0", "Telremex.Data.VSPEditor.SqlobjectXml.dll")));
            Assert.Equal("Telremex.Data.VSPEditor.TelremexDataEditorVSPackage", Value(Package, "Class"));
            Assert.Equal(255, Value(Editor + @"\Extensions", "sqlobj"));
            Assert.Equal("Telremex.Data.CodeGenerator.SqlObjectCodeGenerator", Value(Clsid, "Class"));
            Assert.Equal(Path.Combine(target, "VisualStudio", "Telremex.Data.CodeGenerator.dll"), Value(Clsid, "CodeBase"));
            Assert.Equal(Path.Combine(target, @"VisualStudio.10.0\Templates"), Value(TemplateDir, "TemplatesDir"));
            // Trimmed to drop the script's newline; exact equality also shows that devenv ran
            // once.
            Assert.Equal("/setup", File.ReadAllText(devenvLog).Trim());
        }

        [Fact]
        public void Commit_FromTheBuiltLayout_InstallsItsItemTemplateAndAssemblies() {
            // The folder the add-in's build lays out (006's csproj), given to the installer as DP_TargetDir.
            string layout = typeof(RegistrySetupTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "SetupLayout").Value;
            Hashtable state = Commit(layout);
            try {
                Assert.Equal(File.ReadAllBytes(Path.Combine(layout, "VisualStudio.10.0", "Templates", "ItemTemplates", "Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip")),
                    File.ReadAllBytes(Path.Combine(root, "vs", "ItemTemplates", "CSharp", "Telremex", "SqlObjTemplate.zip")));
                Assert.True(File.Exists(Private("Telremex.Data.VSPEditor.SqlobjectXml.dll")));
                Assert.True(File.Exists((string)Value(Package, "CodeBase")));
            }
            finally {
                // In finally so that a failed assertion still undoes the install before the next
                // test.
                Installer(null).Uninstall(state);
            }
        }

        [Fact]
        public void Commit_FromTheBuiltLayout_ForVisualStudio2005And2008_NamesPackagesThatAreThere() {
            string layout = typeof(RegistrySetupTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "SetupLayout").Value;
            string[] versions = { "8.0", "9.0" };
            foreach (string version in versions) {
                // The 8.0 and 9.0 Setup keys point at the same fake IDE and product folders as
                // 10.0.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Vs.Replace("10.0", version) + @"\Setup\VS")) {
                    key.SetValue("EnvironmentDirectory", ide);
                    key.SetValue("EnvironmentPath", Path.Combine(ide, "devenv.exe"));
                    key.SetValue("ProductDir", Path.Combine(root, "vs"));
                }
            }
            Hashtable state = Commit(layout);
            try {
                foreach (string package in new[] { @"8.0\Packages\{cfba05ea-7a17-4975-95a4-59d7d96a34cf}", @"9.0\Packages\{ec36a867-f5e5-4101-afff-38168a5ed861}" }) {
                    string codeBase;
                    // Replacing "10.0" in Vs with the version and package path gives that
                    // version's package key.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Vs.Replace("10.0", package))) {
                        codeBase = (string)key.GetValue("CodeBase");
                    }
                    Assert.True(File.Exists(codeBase), codeBase);
                    // The main editor assembly must sit beside the package the key names.
                    Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(codeBase), "Telremex.Data.VSPEditor.dll")));
                }
            }
            finally {
                Installer(null).Uninstall(state);
                foreach (string version in versions) {
                    // These keys lie outside what Dispose removes, so they are deleted here.
                    Registry.LocalMachine.DeleteSubKeyTree(Vs.Replace("10.0", version), false);
                }
            }
        }

        [Fact]
        public void Uninstall_RemovesWhatCommitWrote_AndCanRunTwice() {
            Hashtable state = Commit();

            Installer(null).Uninstall(state);
            // A second Uninstall on the same state must not throw.
            Installer(null).Uninstall(state);

            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + Package));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + Editor));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + Clsid));
            // The "/1" key goes with its package-GUID parent (Mono keeps a stale handle for "/1" itself).
            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + TemplateDir.Substring(0, TemplateDir.Length - 3)));
            Assert.False(File.Exists(Private("Telremex.Data.VSPEditor.Controls.dll")));
            Assert.False(File.Exists(Path.Combine(root, "vs", "Xml", "Schemas", "Telremex.Data.xsd")));
            Assert.False(File.Exists(Path.Combine(root, "vs", "ItemTemplates", "CSharp", "Telremex", "SqlObjTemplate.zip")));
            Assert.False(File.Exists(Path.Combine(target, "VisualStudio.10.0", "Telremex.Data.VSPEditor.Controls.dll")));
            // Keys the action did not write, such as the seeded Setup key, stay.
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(Vs + @"\Setup\VS"));
        }

        [Fact]
        public void Commit_WithoutTargetDir_FailsWithItsMessage_AndWritesNothing() {
            Hashtable state = new Hashtable();
            RegistrySetup setup = Installer(null);
            // Install itself succeeds without a target; only Commit checks for it.
            setup.Install(state);

            InstallException ex = Assert.Throws<InstallException>(() => setup.Commit(state));

            Assert.Equal("Installation path is unknown !", ex.Message);
            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + Clsid));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Vs + Package));
            // No keys, no copied files and no devenv run: the failure leaves nothing behind.
            Assert.Empty(Directory.GetFiles(Path.Combine(ide, "PrivateAssemblies")));
            Assert.False(File.Exists(devenvLog));
        }
    }
}
