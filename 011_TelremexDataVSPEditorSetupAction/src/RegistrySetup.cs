/*
 * Registers a design-time editor package, a code generator, item templates and an XML schema with
 * each Visual Studio hive from 8.0 to 12.0 whose Utility flag is set, and removes them again on
 * uninstall. Install only records the target directory from the installer parameters in the
 * saved-state dictionary. The installer framework hands that saved state back to Commit and
 * Uninstall, which read it under TargetDirKey. Commit copies assemblies, writes HKLM registry
 * entries, copies templates and the schema, then runs each IDE with /setup. Uninstall undoes these
 * steps in roughly reverse order. Every per-hive block uses the Wow6432Node path on 64-bit Windows
 * and the plain SOFTWARE path otherwise.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Telremex.Data.VSPEditorSetupAction {
    /// <summary>
    /// RunInstaller(true) lets installer tools, such as InstallUtil or a setup custom action, find
    /// and create this class. The framework then calls Install, Commit and Uninstall, passing the
    /// later phases the state that was saved during Install.
    /// </summary>
    [RunInstaller(true)]
    public class RegistrySetup : Installer {
        #region Private Constants

        /// <summary>
        /// CLSID under which registerGenerator registers the code generator class. The same string
        /// is written as the CLSID value of each Generators entry, and unregisterGenerator deletes
        /// the CLSID subkey by this name, so all three places must use the same value.
        /// </summary>
        internal const string PackageGuid = "{A7E32CC8-594B-4FC2-AA80-B7EFBA8C6369}";
        /// <summary>
        /// Written both as the default value and as the Class value of the CLSID key that
        /// registerGenerator creates, so it must match the generator's full type name exactly.
        /// </summary>
        internal const string GeneratorName = "Telremex.Data.CodeGenerator.SqlObjectCodeGenerator";
        /// <summary>
        /// Used by installPackages as a value name, with empty string data, under each editor's
        /// LogicalViews key.
        /// </summary>
        internal const string DesignerViewGuid = "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}";
        /// <summary>
        /// Key under which Install stores the cleaned target directory in the state dictionary.
        /// Every step that needs the install folder reads it back under this key.
        /// </summary>
        internal const string TargetDirKey = "TargetDir";
        /// <summary>
        /// Name of the installer context parameter that carries the target directory.
        /// Context.Parameters is a StringDictionary, whose key lookups ignore case.
        /// </summary>
        internal const string TargetDirDPKey = "DP_TargetDir";
        /// <summary>
        /// Folder name under each IDE's EnvironmentDirectory. copyFilesOnCommit fills it with the
        /// shared assemblies and removeFilesOnUninstall removes them again.
        /// </summary>
        internal const string PrivateAssembliesName = "PrivateAssemblies";
        /// <summary>
        /// Combined with SchemasName into the relative path Xml\Schemas, which is appended to each
        /// IDE's ProductDir to find the schema folder.
        /// </summary>
        internal const string XmlName = "Xml";
        internal const string SchemasName = "Schemas";

        #endregion // Private Constants

        #region Private Fields

        /// <summary>
        /// Container created in InitializeComponent and released in Dispose(bool). Nothing is added
        /// to it in the code shown.
        /// </summary>
        private IContainer components;

        #endregion // Private Fields

        #region Constructors

        /// <summary>
        /// The constructor only prepares the component container. No registry or file work happens
        /// until the framework calls Install, Commit or Uninstall.
        /// </summary>
        public RegistrySetup() {
            InitializeComponent();
        }

        #endregion // Constructors

        #region Public Methods

        /// <summary>
        /// Runs in the install phase, before Commit. When the DP_TargetDir parameter is present,
        /// its cleaned text is stored under TargetDirKey. When it is absent nothing is stored, and
        /// Commit later fails in installGenerator with "Installation path is unknown !" before any
        /// registry write.
        /// </summary>
        public override void Install(IDictionary stateSaver) {
            if (Context.Parameters != null && Context.Parameters.ContainsKey(TargetDirDPKey)) {
                string targetDir = Context.Parameters[TargetDirDPKey].ToString();
                // In a regular C# literal, "\\\\" is two backslash characters, and every such pair
                // is removed. For example, a parameter value C:\Tools\Editor\\ becomes
                // C:\Tools\Editor, so a later Path.Combine with VisualStudio gives
                // C:\Tools\Editor\VisualStudio instead of a doubled separator.
                targetDir = targetDir.Replace("\\\\", string.Empty);

                // Overwriting an existing entry lets Install run against a state that already
                // holds TargetDir. IDictionary.Add would throw ArgumentException on the duplicate
                // key.
                if (stateSaver.Contains(TargetDirKey)) {
                    stateSaver[TargetDirKey] = targetDir;
                }
                else {
                    stateSaver.Add(TargetDirKey, targetDir);
                }
            }

            // The base implementation runs after the state has been updated, so any nested
            // installers see the TargetDir entry in the same dictionary.
            base.Install(stateSaver);
        }

        /// <summary>
        /// Receives the state saved during Install and runs the custom steps in a fixed order.
        /// installGenerator is the only step that validates the state. registerGenerator and the
        /// later steps read TargetDir directly. launchDevenv runs last, so each IDE starts only
        /// after all registry entries and files exist. Any failure stops the remaining steps, so
        /// Commit can leave partial work in place.
        /// </summary>
        public override void Commit(IDictionary savedState) {
            // The base Commit runs before any custom step, so nested installers have already
            // committed even if a later step throws.
            base.Commit(savedState);

            try {
                // Must stay first. It throws ArgumentNullException or ArgumentException for a null
                // state or a missing TargetDir before any registry key is written. The following
                // steps index state[TargetDirKey] without their own checks.
                installGenerator(savedState);
                registerGenerator(savedState);
                // Copies into each IDE's own PrivateAssemblies folder. These copies are separate
                // from the per-version folders inside the target directory that installGenerator
                // fills.
                copyFilesOnCommit(savedState);
                // Writes CodeBase and TemplatesDir values that point at the VisualStudio.8.0, .9.0
                // and .10.0 folders under the target directory. It does not check that those files
                // exist.
                installPackages(savedState);
                // Reads the template zips from those same per-version folders. Any zip that is
                // missing is skipped.
                installTemplates(savedState);
                copyXmlBasedTypes(savedState);
                // The IDEs are started last, so every file and key from the earlier steps is
                // already in place. Commit blocks until each /setup run has exited.
                launchDevenv();
            }
            catch (Exception ex) {
                // Whatever a step throws, it is reported through InstallException, the installer
                // framework's failure type, carrying the original message text.
                throw new InstallException(ex.Message);
            }
        }

        /// <summary>
        /// Reverses Commit: the schema, templates, package keys, PrivateAssemblies files, generator
        /// keys and finally the per-version folders, then reruns each IDE with /setup. None of
        /// these steps except uninstallGenerator reads TargetDir; they locate everything through
        /// each hive's registry keys.
        /// </summary>
        public override void Uninstall(IDictionary savedState) {
            try {
                removeXmlBasedTypes(savedState);
                uninstallTemplates(savedState);
                uninstallPackages(savedState);
                removeFilesOnUninstall(savedState);
                unregisterGenerator(savedState);
                // This is the only step here that reads the state. It throws for a null state or a
                // missing TargetDir, but only after the registry entries and IDE-folder files have
                // already been removed by the calls above.
                uninstallGenerator(savedState);
                launchDevenv();
            }
            catch (Exception ex) {
                throw new InstallException(ex.Message);
            }

            // base.Uninstall comes after the custom removals. If one of them throws, the
            // InstallException leaves this call unreached.
            base.Uninstall(savedState);
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Standard dispose pattern. The container is disposed only when disposing is true, and
        /// base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion // Protected Methods

        #region Private Methods

        /// <summary>
        /// Creates the empty container that Dispose later releases.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
        }

        /// <summary>
        /// Copies two shared assemblies from TargetDir\VisualStudio into three sibling folders,
        /// VisualStudio.8.0, VisualStudio.9.0 and VisualStudio.10.0. It creates each folder as
        /// needed and overwrites existing copies. The 11.0 and 12.0 hives get no folder of their
        /// own; installPackages and installTemplates point them at VisualStudio.10.0. A missing
        /// target or source directory makes the method return having copied nothing, and Commit
        /// goes on.
        /// </summary>
        private void installGenerator(IDictionary state) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (!state.Contains(TargetDirKey)) {
                throw new ArgumentException("Installation path is unknown !");
            }

            // Install stored a string, so ToString returns the stored path unchanged.
            string targetDir = state[TargetDirKey].ToString();
            string srcDir = string.Empty;
            string trgDir = string.Empty;
            string strPackage = string.Empty;
            string trg_file = string.Empty;
            string src_file = string.Empty;

            // A missing target directory is not treated as an error here. The method returns
            // without copying, and Commit continues with the registry steps.
            if (Directory.Exists(targetDir)) {
                srcDir = Path.Combine(targetDir, "VisualStudio");

                if (Directory.Exists(srcDir)) {
                    // Example: with TargetDir C:\Tools\Editor, the source is
                    // C:\Tools\Editor\VisualStudio\ plus this file name. The three targets are the
                    // same file name under C:\Tools\Editor\VisualStudio.8.0, .9.0 and .10.0.
                    strPackage = "Telremex.Data.VSPEditor.Controls.dll";
                    // VS_2005 --> 2010
                    src_file = Path.Combine(srcDir, strPackage);

                    // Each assembly is checked on its own, so a missing Controls assembly does not
                    // stop the SqlobjectXml copies below.
                    if (File.Exists(src_file)) {
                        trgDir = Path.Combine(targetDir, "VisualStudio.8.0");

                        // Directory.CreateDirectory would also succeed on an existing folder; the
                        // Exists test only skips the call.
                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);
                        // overwrite is true, so running Commit again replaces the copies. Without
                        // it, File.Copy would fail with IOException on an existing file.
                        File.Copy(src_file, trg_file, true);

                        trgDir = Path.Combine(targetDir, "VisualStudio.9.0");

                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);
                        File.Copy(src_file, trg_file, true);

                        trgDir = Path.Combine(targetDir, "VisualStudio.10.0");

                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);
                        File.Copy(src_file, trg_file, true);
                    }

                    // Same three-folder copy for the second assembly. The folder checks are
                    // repeated because the first assembly may have been absent, in which case no
                    // folder was created above.
                    strPackage = "Telremex.Data.VSPEditor.SqlobjectXml.dll";
                    // VS_2005 --> 2010
                    src_file = Path.Combine(srcDir, strPackage);

                    if (File.Exists(src_file)) {
                        trgDir = Path.Combine(targetDir, "VisualStudio.8.0");

                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);
                        File.Copy(src_file, trg_file, true);

                        trgDir = Path.Combine(targetDir, "VisualStudio.9.0");

                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);
                        File.Copy(src_file, trg_file, true);

                        trgDir = Path.Combine(targetDir, "VisualStudio.10.0");

                        if (!Directory.Exists(trgDir)) {
                            Directory.CreateDirectory(trgDir);
                        }

                        trg_file = Path.Combine(trgDir, strPackage);                        
                        File.Copy(src_file, trg_file, true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of installGenerator: deletes both assemblies from the VisualStudio.8.0, .9.0 and
        /// .10.0 folders under TargetDir. The folders themselves and the source copies in
        /// TargetDir\VisualStudio stay. Like installGenerator, it throws for a null state or a
        /// missing TargetDir and does nothing when the target directory is gone.
        /// </summary>
        private void uninstallGenerator(IDictionary state) {
            if (state == null) {
                throw new ArgumentNullException("state");
            }

            if (!state.Contains(TargetDirKey)) {
                throw new ArgumentException("Installation path is unknown !");
            }

            string targetDir = state[TargetDirKey].ToString();
            string trgDir = string.Empty;
            string trg_file = string.Empty;
            string strPackage = string.Empty;

            // The SqlobjectXml assembly is removed from all three folders first, then the Controls
            // assembly. This is the reverse of the copy order in installGenerator.
            if (Directory.Exists(targetDir)) {
                // Remove SqlobjectXml
                strPackage = "Telremex.Data.VSPEditor.SqlobjectXml.dll";
                // VS_2005 --> 2010
                trgDir = Path.Combine(targetDir, "VisualStudio.8.0");

                // The Directory.Exists test matters. File.Delete returns quietly for a missing
                // file but throws DirectoryNotFoundException when the folder itself is missing.
                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }

                trgDir = Path.Combine(targetDir, "VisualStudio.9.0");

                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {                        
                        File.Delete(trg_file);
                    }
                }

                trgDir = Path.Combine(targetDir, "VisualStudio.10.0");

                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {                        
                        File.Delete(trg_file);
                    }
                }

                // Remove Controls
                strPackage = "Telremex.Data.VSPEditor.Controls.dll";
                // VS_2005 --> 2010
                trgDir = Path.Combine(targetDir, "VisualStudio.8.0");

                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }

                trgDir = Path.Combine(targetDir, "VisualStudio.9.0");

                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {                        
                        File.Delete(trg_file);
                    }
                }

                trgDir = Path.Combine(targetDir, "VisualStudio.10.0");

                if (Directory.Exists(trgDir)) {
                    trg_file = Path.Combine(trgDir, strPackage);

                    if (File.Exists(trg_file)) {                        
                        File.Delete(trg_file);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the code generator in each detected hive. It writes a CLSID key named
        /// PackageGuid holding the assembly name, class, optional CodeBase, InprocServer32 and
        /// ThreadingModel values. It also writes three Generators entries named
        /// SqlObjectCodeGenerator whose CLSID value points back to that key. CreateSubKey opens an
        /// existing key or creates it, so a second run overwrites the same values instead of
        /// failing.
        /// </summary>
        private void registerGenerator(IDictionary state) {
            RegistryKey subKey = null;
            // There is no null or missing-key check here. The precondition that TargetDir is in
            // the state is met because installGenerator runs first in Commit.
            string targetDir = state[TargetDirKey].ToString();
            string regPath = string.Empty;
            string codeBase = string.Empty;
            string clsidKey = string.Empty;
            string vbGenKey = string.Empty;
            string csGenKey = string.Empty;
            string jsGenKey = string.Empty;

            // Example: TargetDir C:\Tools\Editor gives C:\Tools\Editor\VisualStudio\ followed by
            // the generator assembly file name. The same CodeBase path is written for every hive.
            codeBase = Path.Combine(Path.Combine(targetDir, "VisualStudio"), "Telremex.Data.CodeGenerator.dll");

            // The five hive blocks below are identical except for the version segment 8.0, 9.0,
            // 10.0, 11.0 or 12.0. Every hive whose flag is true is written, so IDEs installed side
            // by side each get their own copy of these entries.
            if (Utility.VisualStudio.VisualStudio2005Installed) {
                // On 64-bit Windows the keys go under Wow6432Node, the view used by 32-bit
                // programs, and the SysWOW64 copy of mscoree.dll is named. On 32-bit Windows the
                // plain SOFTWARE path and System32 are used.
                if (Utility.Win32.Is64Bit) {
                    regPath = @"C:\Windows\SysWOW64\mscoree.dll";
                    // Example on 64-bit: this becomes
                    // SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\CLSID\ followed by the
                    // braced PackageGuid string, opened under HKEY_LOCAL_MACHINE.
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }
                else {
                    regPath = @"C:\Windows\System32\mscoree.dll";
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }

                // The default value and Class both name the generator type, and Assembly holds its
                // strong name. CreateSubKey returns a writable key, so SetValue works whether the
                // key is new or already existed.
                subKey = Registry.LocalMachine.CreateSubKey(clsidKey);
                subKey.SetValue(string.Empty, GeneratorName);
                subKey.SetValue("Assembly", "Telremex.Data.CodeGenerator, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("Class", GeneratorName);

                // CodeBase is written only when the assembly exists in TargetDir\VisualStudio.
                // Otherwise that value is left out, and only the Assembly strong name is recorded.
                if (File.Exists(codeBase)) {
                    subKey.SetValue("CodeBase", codeBase);
                }

                // InprocServer32 is written as a named value on the CLSID key, holding the mscoree
                // path chosen above. ThreadingModel Both is stored beside it.
                subKey.SetValue("InprocServer32", regPath);
                subKey.SetValue("ThreadingModel", "Both");

                // Three Generators entries follow, one under each Generators GUID subkey, told
                // apart by their VB, C# and J# default-value labels. Each stores PackageGuid as
                // its CLSID, linking it to the key above, and GeneratesDesignTimeSource as DWORD
                // 1.
                subKey = Registry.LocalMachine.CreateSubKey(vbGenKey);
                subKey.SetValue(string.Empty, "VB SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(csGenKey);
                subKey.SetValue(string.Empty, "C# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(jsGenKey);
                subKey.SetValue(string.Empty, "J# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);
            }

            // 9.0 block, same layout as 8.0. regPath and all key strings are reassigned in every
            // block, so nothing carries over from the previous hive.
            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    regPath = @"C:\Windows\SysWOW64\mscoree.dll";
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }
                else {
                    regPath = @"C:\Windows\System32\mscoree.dll";
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }

                subKey = Registry.LocalMachine.CreateSubKey(clsidKey);
                subKey.SetValue(string.Empty, GeneratorName);
                subKey.SetValue("Assembly", "Telremex.Data.CodeGenerator, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("Class", GeneratorName);

                if (File.Exists(codeBase)) {
                    subKey.SetValue("CodeBase", codeBase);
                }

                subKey.SetValue("InprocServer32", regPath);
                subKey.SetValue("ThreadingModel", "Both");

                subKey = Registry.LocalMachine.CreateSubKey(vbGenKey);
                subKey.SetValue(string.Empty, "VB SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(csGenKey);
                subKey.SetValue(string.Empty, "C# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(jsGenKey);
                subKey.SetValue(string.Empty, "J# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);
            }

            // 10.0 block: same entries and the same CodeBase path as the other hives.
            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    regPath = @"C:\Windows\SysWOW64\mscoree.dll";
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }
                else {
                    regPath = @"C:\Windows\System32\mscoree.dll";
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }

                subKey = Registry.LocalMachine.CreateSubKey(clsidKey);
                subKey.SetValue(string.Empty, GeneratorName);
                subKey.SetValue("Assembly", "Telremex.Data.CodeGenerator, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("Class", GeneratorName);

                if (File.Exists(codeBase)) {
                    subKey.SetValue("CodeBase", codeBase);
                }

                subKey.SetValue("InprocServer32", regPath);
                subKey.SetValue("ThreadingModel", "Both");

                subKey = Registry.LocalMachine.CreateSubKey(vbGenKey);
                subKey.SetValue(string.Empty, "VB SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(csGenKey);
                subKey.SetValue(string.Empty, "C# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(jsGenKey);
                subKey.SetValue(string.Empty, "J# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);
            }

            // 11.0 block. unregisterGenerator deletes exactly these keys, so any path changed here
            // must also change there.
            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    regPath = @"C:\Windows\SysWOW64\mscoree.dll";
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }
                else {
                    regPath = @"C:\Windows\System32\mscoree.dll";
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }

                subKey = Registry.LocalMachine.CreateSubKey(clsidKey);
                subKey.SetValue(string.Empty, GeneratorName);
                subKey.SetValue("Assembly", "Telremex.Data.CodeGenerator, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("Class", GeneratorName);

                if (File.Exists(codeBase)) {
                    subKey.SetValue("CodeBase", codeBase);
                }

                subKey.SetValue("InprocServer32", regPath);
                subKey.SetValue("ThreadingModel", "Both");

                subKey = Registry.LocalMachine.CreateSubKey(vbGenKey);
                subKey.SetValue(string.Empty, "VB SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(csGenKey);
                subKey.SetValue(string.Empty, "C# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(jsGenKey);
                subKey.SetValue(string.Empty, "J# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);
            }

            // 12.0 block, the last hive written. Only the five listed hives receive generator
            // entries.
            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    regPath = @"C:\Windows\SysWOW64\mscoree.dll";
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }
                else {
                    regPath = @"C:\Windows\System32\mscoree.dll";
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\CLSID\" + PackageGuid;
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}\SqlObjectCodeGenerator";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}\SqlObjectCodeGenerator";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}\SqlObjectCodeGenerator";
                }

                subKey = Registry.LocalMachine.CreateSubKey(clsidKey);
                subKey.SetValue(string.Empty, GeneratorName);
                subKey.SetValue("Assembly", "Telremex.Data.CodeGenerator, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("Class", GeneratorName);

                if (File.Exists(codeBase)) {
                    subKey.SetValue("CodeBase", codeBase);
                }

                subKey.SetValue("InprocServer32", regPath);
                subKey.SetValue("ThreadingModel", "Both");

                subKey = Registry.LocalMachine.CreateSubKey(vbGenKey);
                subKey.SetValue(string.Empty, "VB SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(csGenKey);
                subKey.SetValue(string.Empty, "C# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(jsGenKey);
                subKey.SetValue(string.Empty, "J# SqlObject Code Generator");
                subKey.SetValue("CLSID", PackageGuid);
                subKey.SetValue("GeneratesDesignTimeSource", 1, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Registers the editor package in each detected hive under seven keys: InstalledProducts,
        /// Packages, Editors with its Extensions and LogicalViews children, a TemplateDirs entry
        /// under Projects, and KeyBindingTables. Hives 8.0 and 9.0 each use their own package GUID,
        /// editor GUID and assembly folder. Hives 10.0, 11.0 and 12.0 share one package GUID, one
        /// editor GUID and the VisualStudio.10.0 folder. uninstallPackages deletes by these same
        /// GUIDs, so change both methods together.
        /// </summary>
        private void installPackages(IDictionary state) {
            RegistryKey subKey = null;
            string vsKey = string.Empty;
            // Read without checks; installGenerator has already validated TargetDir earlier in
            // Commit.
            string targetDir = state[TargetDirKey].ToString();

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\8.0";
                }

                // InstalledProducts entry. The default value, ProductDetails and LogoID hold
                // "#"-prefixed strings. Package names the GUID that the Packages key below is
                // created under.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\InstalledProducts\TelremexDataEditorVSPackage");
                subKey.SetValue(string.Empty, "#110");
                subKey.SetValue("Package", "{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                subKey.SetValue("ProductDetails", "#112");
                subKey.SetValue("PID", "1.1");
                subKey.SetValue("LogoID", "#400");

                // Packages entry. Its default value is the assembly-qualified type name, and
                // CodeBase points at the 8.0 assembly under TargetDir\VisualStudio.8.0.
                // InprocServer32 is built from Environment.SystemDirectory here, while
                // registerGenerator writes literal System32 or SysWOW64 paths.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                subKey.SetValue(string.Empty, "Telremex.Data.VSPEditor80.TelremexDataEditorVSPackage, Telremex.Data.VSPEditor.8.0, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("InprocServer32", Path.Combine(Environment.SystemDirectory, "MSCOREE.DLL"));
                subKey.SetValue("Class", "Telremex.Data.VSPEditor80.TelremexDataEditorVSPackage");
                subKey.SetValue("CodeBase", Path.Combine(targetDir, @"VisualStudio.8.0\Telremex.Data.VSPEditor.8.0.dll"));

                // Editors entry under the 8.0 editor GUID. Its Package value repeats the package
                // GUID above, and EditorTrustLevel is DWORD 1.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e5411820-cbd3-47f8-954f-b6487c13fbe4}");
                subKey.SetValue(string.Empty, "Telremex Data Editor 2005");
                subKey.SetValue("DisplayName", "#105");
                subKey.SetValue("EditorTrustLevel", 1, RegistryValueKind.DWord);
                subKey.SetValue("Package", "{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");

                // Extensions child: a value named sqlobj holding DWORD 255.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e5411820-cbd3-47f8-954f-b6487c13fbe4}\Extensions");
                subKey.SetValue("sqlobj", 255, RegistryValueKind.DWord);

                // In the verbatim string, the trailing \/1 is a path separator followed by a
                // subkey literally named /1, so the key created is TemplateDirs\{package GUID}\/1.
                // TemplatesDir points at VisualStudio.8.0\Templates under TargetDir, and
                // SortPriority is DWORD 32.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{cfba05ea-7a17-4975-95a4-59d7d96a34cf}\/1");
                subKey.SetValue(string.Empty, "#105");
                subKey.SetValue("TemplatesDir", Path.Combine(targetDir, @"VisualStudio.8.0\Templates"));
                subKey.SetValue("SortPriority", 32, RegistryValueKind.DWord);

                // LogicalViews child: one value named by DesignerViewGuid, with empty string data.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e5411820-cbd3-47f8-954f-b6487c13fbe4}\LogicalViews");
                subKey.SetValue(DesignerViewGuid, string.Empty);

                // KeyBindingTables entry, keyed by the same editor GUID as the Editors entry.
                // AllowNavKeyBinding is DWORD 0.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\KeyBindingTables\{e5411820-cbd3-47f8-954f-b6487c13fbe4}");
                subKey.SetValue(string.Empty, "#102");
                subKey.SetValue("Package", "{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                subKey.SetValue("AllowNavKeyBinding", 0, RegistryValueKind.DWord);

                // Reopens the Packages key created above to add ID, MinEdition, ProductVersion,
                // ProductName and CompanyName. CreateSubKey returns the existing key, so these
                // values join the earlier ones rather than replacing them.
                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                subKey.SetValue("ID", 1, RegistryValueKind.DWord);
                subKey.SetValue("MinEdition", "Standard");
                subKey.SetValue("ProductVersion", "1.1");
                subKey.SetValue("ProductName", "Telremex Data Editor 2005");
                subKey.SetValue("CompanyName", "Telremex");
            }

            // 9.0 block. It has its own package and editor GUIDs, with CodeBase and TemplatesDir
            // in VisualStudio.9.0. Otherwise it writes the same seven keys as 8.0.
            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\9.0";
                }

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\InstalledProducts\TelremexDataEditorVSPackage");
                subKey.SetValue(string.Empty, "#110");
                subKey.SetValue("Package", "{ec36a867-f5e5-4101-afff-38168a5ed861}");
                subKey.SetValue("ProductDetails", "#112");
                subKey.SetValue("PID", "1.1");
                subKey.SetValue("LogoID", "#400");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{ec36a867-f5e5-4101-afff-38168a5ed861}");
                subKey.SetValue(string.Empty, "Telremex.Data.VSPEditor90.TelremexDataEditorVSPackage, Telremex.Data.VSPEditor.9.0, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("InprocServer32", Path.Combine(Environment.SystemDirectory, "MSCOREE.DLL"));
                subKey.SetValue("Class", "Telremex.Data.VSPEditor90.TelremexDataEditorVSPackage");
                subKey.SetValue("CodeBase", Path.Combine(targetDir, @"VisualStudio.9.0\Telremex.Data.VSPEditor.9.0.dll"));

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}");
                subKey.SetValue(string.Empty, "Telremex Data Editor 2008");
                subKey.SetValue("DisplayName", "#105");
                subKey.SetValue("EditorTrustLevel", 1, RegistryValueKind.DWord);
                subKey.SetValue("Package", "{ec36a867-f5e5-4101-afff-38168a5ed861}");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}\Extensions");
                subKey.SetValue("sqlobj", 255, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{ec36a867-f5e5-4101-afff-38168a5ed861}\/1");
                subKey.SetValue(string.Empty, "#105");
                subKey.SetValue("TemplatesDir", Path.Combine(targetDir, @"VisualStudio.9.0\Templates"));
                subKey.SetValue("SortPriority", 32, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}\LogicalViews");
                subKey.SetValue(DesignerViewGuid, string.Empty);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\KeyBindingTables\{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}");
                subKey.SetValue(string.Empty, "#102");
                subKey.SetValue("Package", "{ec36a867-f5e5-4101-afff-38168a5ed861}");
                subKey.SetValue("AllowNavKeyBinding", 0, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{ec36a867-f5e5-4101-afff-38168a5ed861}");
                subKey.SetValue("ID", 1, RegistryValueKind.DWord);
                subKey.SetValue("MinEdition", "Standard");
                subKey.SetValue("ProductVersion", "1.1");
                subKey.SetValue("ProductName", "Telremex Data Editor 2008");
                subKey.SetValue("CompanyName", "Telremex");
            }

            // 10.0 block. It introduces the package and editor GUIDs that the 11.0 and 12.0 blocks
            // reuse unchanged. Here PID is written before ProductDetails, which does not change
            // the stored result.
            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\10.0";
                }

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\InstalledProducts\TelremexDataEditorVSPackage");
                subKey.SetValue(string.Empty, "#110");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("PID", "1.1");
                subKey.SetValue("ProductDetails", "#112");
                subKey.SetValue("LogoID", "#400");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue(string.Empty, "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage, Telremex.Data.VSPEditor, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("InprocServer32", Path.Combine(Environment.SystemDirectory, "MSCOREE.DLL"));
                subKey.SetValue("Class", "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage");
                subKey.SetValue("CodeBase", Path.Combine(targetDir, @"VisualStudio.10.0\Telremex.Data.VSPEditor.dll"));

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "Telremex Data Editor 2010");
                subKey.SetValue("DisplayName", "#105");
                subKey.SetValue("EditorTrustLevel", 1, RegistryValueKind.DWord);
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\Extensions");
                subKey.SetValue("sqlobj", 255, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}\/1");
                subKey.SetValue(string.Empty, "#105");
                subKey.SetValue("TemplatesDir", Path.Combine(targetDir, @"VisualStudio.10.0\Templates"));
                subKey.SetValue("SortPriority", 32, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\LogicalViews");
                subKey.SetValue(DesignerViewGuid, string.Empty);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\KeyBindingTables\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "#102");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("AllowNavKeyBinding", 0, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("ID", 1, RegistryValueKind.DWord);
                subKey.SetValue("MinEdition", "Standard");
                subKey.SetValue("ProductVersion", "1.1");
                subKey.SetValue("ProductName", "Telremex Data Editor 2010");
                subKey.SetValue("CompanyName", "Telremex");
            }

            // 11.0 block: the same GUIDs, type name, CodeBase and TemplatesDir as 10.0, all inside
            // VisualStudio.10.0. Only the hive path differs.
            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\11.0";
                }

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\InstalledProducts\TelremexDataEditorVSPackage");
                subKey.SetValue(string.Empty, "#110");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("PID", "1.1");
                subKey.SetValue("ProductDetails", "#112");
                subKey.SetValue("LogoID", "#400");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue(string.Empty, "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage, Telremex.Data.VSPEditor, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("InprocServer32", Path.Combine(Environment.SystemDirectory, "MSCOREE.DLL"));
                subKey.SetValue("Class", "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage");
                subKey.SetValue("CodeBase", Path.Combine(targetDir, @"VisualStudio.10.0\Telremex.Data.VSPEditor.dll"));

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "Telremex Data Editor 2010");
                subKey.SetValue("DisplayName", "#105");
                subKey.SetValue("EditorTrustLevel", 1, RegistryValueKind.DWord);
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\Extensions");
                subKey.SetValue("sqlobj", 255, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}\/1");
                subKey.SetValue(string.Empty, "#105");
                subKey.SetValue("TemplatesDir", Path.Combine(targetDir, @"VisualStudio.10.0\Templates"));
                subKey.SetValue("SortPriority", 32, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\LogicalViews");
                subKey.SetValue(DesignerViewGuid, string.Empty);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\KeyBindingTables\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "#102");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("AllowNavKeyBinding", 0, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("ID", 1, RegistryValueKind.DWord);
                subKey.SetValue("MinEdition", "Standard");
                subKey.SetValue("ProductVersion", "1.1");
                subKey.SetValue("ProductName", "Telremex Data Editor 2010");
                subKey.SetValue("CompanyName", "Telremex");
            }

            // 12.0 block: identical to 11.0 apart from the hive path.
            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\12.0";
                }

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\InstalledProducts\TelremexDataEditorVSPackage");
                subKey.SetValue(string.Empty, "#110");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("PID", "1.1");
                subKey.SetValue("ProductDetails", "#112");
                subKey.SetValue("LogoID", "#400");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue(string.Empty, "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage, Telremex.Data.VSPEditor, Version=1.1.0.0, Culture=neutral, PublicKeyToken=2a00f59171e43c7f");
                subKey.SetValue("InprocServer32", Path.Combine(Environment.SystemDirectory, "MSCOREE.DLL"));
                subKey.SetValue("Class", "Telremex.Data.VSPEditor.TelremexDataEditorVSPackage");
                subKey.SetValue("CodeBase", Path.Combine(targetDir, @"VisualStudio.10.0\Telremex.Data.VSPEditor.dll"));

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "Telremex Data Editor 2010");
                subKey.SetValue("DisplayName", "#105");
                subKey.SetValue("EditorTrustLevel", 1, RegistryValueKind.DWord);
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\Extensions");
                subKey.SetValue("sqlobj", 255, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}\/1");
                subKey.SetValue(string.Empty, "#105");
                subKey.SetValue("TemplatesDir", Path.Combine(targetDir, @"VisualStudio.10.0\Templates"));
                subKey.SetValue("SortPriority", 32, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Editors\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}\LogicalViews");
                subKey.SetValue(DesignerViewGuid, string.Empty);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\KeyBindingTables\{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                subKey.SetValue(string.Empty, "#102");
                subKey.SetValue("Package", "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("AllowNavKeyBinding", 0, RegistryValueKind.DWord);

                subKey = Registry.LocalMachine.CreateSubKey(vsKey + @"\Packages\{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                subKey.SetValue("ID", 1, RegistryValueKind.DWord);
                subKey.SetValue("MinEdition", "Standard");
                subKey.SetValue("ProductVersion", "1.1");
                subKey.SetValue("ProductName", "Telremex Data Editor 2010");
                subKey.SetValue("CompanyName", "Telremex");
            }
        }

        /// <summary>
        /// Copies the C# and VB item-template zips into each detected IDE's user template folder.
        /// That folder is the UserFolder value of the hive's VSTemplate\Item key in HKLM. Both
        /// copies are named SqlObjTemplate.zip, placed in CSharp and VisualBasic subfolders that
        /// are created when missing. A hive is skipped when its Item key, the UserFolder value or
        /// the folder itself is missing; a missing zip skips only that one copy.
        /// </summary>
        private void installTemplates(IDictionary state) {
            RegistryKey subKey = null;
            string itemKey = string.Empty;
            string userFolder = string.Empty;
            string trgDir = string.Empty;
            string trg_file = string.Empty;
            string srcDir = string.Empty;
            // baseDir is the TargetDir that installGenerator validated earlier in Commit.
            string baseDir = state[TargetDirKey].ToString();

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\VSTemplate\Item";
                }

                // OpenSubKey without a writable flag opens read-only and returns null when the key
                // does not exist; the next test handles that.
                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    // A missing UserFolder becomes an empty string. Directory.Exists returns false
                    // for an empty string, so the hive is skipped without an exception.
                    userFolder = (val == null) ? string.Empty : val.ToString();

                    if (Directory.Exists(userFolder)) {
                        // srcDir holds a file path, not a directory. The 8.0 zips have versioned
                        // names and are read from VisualStudio.8.0\Templates\ItemTemplates under
                        // TargetDir.
                        srcDir = Path.Combine(baseDir, @"VisualStudio.8.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.CS.2005.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"CSharp\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            // Overwrite is true, so a reinstall replaces an older template of the
                            // same name.
                            File.Copy(srcDir, trg_file, true);
                        }

                        srcDir = Path.Combine(baseDir, @"VisualStudio.8.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.VB.2005.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"VisualBasic\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();

                    if (Directory.Exists(userFolder)) {
                        // 9.0 block, reading from VisualStudio.9.0 with its own zip names. If two
                        // hives report the same UserFolder, the later hive's copy replaces the
                        // earlier one, because the target file name is the same.
                        srcDir = Path.Combine(baseDir, @"VisualStudio.9.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.CS.2008.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"CSharp\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }

                        srcDir = Path.Combine(baseDir, @"VisualStudio.9.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.VB.2008.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"VisualBasic\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();

                    if (Directory.Exists(userFolder)) {
                        // 10.0 block: zip names without a version suffix, read from
                        // VisualStudio.10.0.
                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"CSharp\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }

                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.VB.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"VisualBasic\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();

                    if (Directory.Exists(userFolder)) {
                        // 11.0 block: copies the same VisualStudio.10.0 zips as the 10.0 block.
                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"CSharp\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }

                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.VB.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"VisualBasic\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();

                    if (Directory.Exists(userFolder)) {
                        // 12.0 block, again reading from VisualStudio.10.0.
                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.CS.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"CSharp\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }

                        srcDir = Path.Combine(baseDir, @"VisualStudio.10.0\Templates\ItemTemplates\Telremex.Data.VSPEditor.SqlObjTemplate.VB.zip");

                        if (File.Exists(srcDir)) {
                            trgDir = Path.Combine(userFolder, @"VisualBasic\Telremex");

                            if (!Directory.Exists(trgDir)) {
                                Directory.CreateDirectory(trgDir);
                            }

                            trg_file = Path.Combine(trgDir, "SqlObjTemplate.zip");
                            File.Copy(srcDir, trg_file, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the shared assemblies into each detected IDE's PrivateAssemblies folder, found by
        /// joining the hive's Setup\VS EnvironmentDirectory with PrivateAssembliesName. Hives 8.0,
        /// 9.0 and 10.0 receive three assemblies; 11.0 and 12.0 also get
        /// Microsoft.SqlServerCe.Client.dll. Each file comes from TargetDir\VisualStudio, is copied
        /// only if present, and overwrites any existing copy. removeFilesOnUninstall deletes the
        /// same names.
        /// </summary>
        private void copyFilesOnCommit(IDictionary state) {
            RegistryKey subKey = null;
            string targetDir = state[TargetDirKey].ToString();
            string setupKey = string.Empty;
            string inst_dir = string.Empty;
            string trgDir = string.Empty;
            string trg_file = string.Empty;
            string wizard_file = string.Empty;
            string src_file = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Setup\VS";
                }

                // Read-only open. A hive without a Setup\VS key is skipped entirely.
                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    // EnvironmentDirectory is read separately for each hive, so each IDE receives
                    // the files in its own installation folder.
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    // Example: an EnvironmentDirectory of D:\VS\Common7\IDE\ gives
                    // D:\VS\Common7\IDE\PrivateAssemblies as the target folder.
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);

                    // The folder must already exist. Unlike installGenerator, this method never
                    // creates it, so a hive without PrivateAssemblies receives nothing.
                    if (Directory.Exists(trgDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.Controls.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.SqlobjectXml.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        // wizard_file is just a separate variable for the third assembly; it is
                        // handled exactly like the two above.
                        wizard_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.SqlObjWizard.dll");

                        if (File.Exists(wizard_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");
                            File.Copy(wizard_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);

                    if (Directory.Exists(trgDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.Controls.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.SqlobjectXml.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        wizard_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.SqlObjWizard.dll");

                        if (File.Exists(wizard_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");
                            File.Copy(wizard_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);

                    if (Directory.Exists(trgDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.Controls.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.SqlobjectXml.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        wizard_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.SqlObjWizard.dll");

                        if (File.Exists(wizard_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");
                            File.Copy(wizard_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);

                    if (Directory.Exists(trgDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.Controls.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.SqlobjectXml.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        wizard_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.SqlObjWizard.dll");

                        if (File.Exists(wizard_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");
                            File.Copy(wizard_file, trg_file, true);
                        }

                        // The SqlServerCe client assembly is copied only for the 11.0 and 12.0
                        // hives, and removeFilesOnUninstall deletes it only from those two.
                        src_file = Path.Combine(targetDir, @"VisualStudio\Microsoft.SqlServerCe.Client.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Microsoft.SqlServerCe.Client.dll");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);

                    if (Directory.Exists(trgDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.Controls.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.VSPEditor.SqlobjectXml.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");
                            File.Copy(src_file, trg_file, true);
                        }

                        wizard_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.SqlObjWizard.dll");

                        if (File.Exists(wizard_file)) {
                            trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");
                            File.Copy(wizard_file, trg_file, true);
                        }

                        src_file = Path.Combine(targetDir, @"VisualStudio\Microsoft.SqlServerCe.Client.dll");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(trgDir, "Microsoft.SqlServerCe.Client.dll");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the schema file from TargetDir\VisualStudio into each detected IDE's Xml\Schemas
        /// folder under the ProductDir from Setup\VS, overwriting any older copy. A hive is skipped
        /// when its Setup\VS key is absent or its schemas folder does not exist. This method does
        /// not create the folder.
        /// </summary>
        private void copyXmlBasedTypes(IDictionary state) {
            RegistryKey regKey = null;
            string targetDir = state[TargetDirKey].ToString();
            string setupKey = string.Empty;
            string inst_dir = string.Empty;
            string schemasDir = string.Empty;
            string trg_file = string.Empty;
            string src_file = string.Empty;
            // schemasPath is the relative path Xml\Schemas. For example, a ProductDir of D:\VS\
            // gives D:\VS\Xml\Schemas.
            string schemasPath = Path.Combine(XmlName, SchemasName);

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Setup\VS";
                }

                regKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (regKey != null) {
                    // The schema folder is based on ProductDir, not the EnvironmentDirectory used
                    // for PrivateAssemblies; both values come from the same Setup\VS key.
                    object val = regKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);

                    if (Directory.Exists(schemasDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.xsd");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Setup\VS";
                }

                regKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (regKey != null) {
                    object val = regKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);

                    if (Directory.Exists(schemasDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.xsd");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
                }

                regKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (regKey != null) {
                    object val = regKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);

                    if (Directory.Exists(schemasDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.xsd");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS";
                }

                regKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (regKey != null) {
                    object val = regKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);

                    if (Directory.Exists(schemasDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.xsd");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Setup\VS";
                }

                regKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (regKey != null) {
                    object val = regKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);

                    if (Directory.Exists(schemasDir)) {
                        src_file = Path.Combine(targetDir, @"VisualStudio\Telremex.Data.xsd");

                        if (File.Exists(src_file)) {
                            trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");
                            File.Copy(src_file, trg_file, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes what registerGenerator wrote. In each detected hive it deletes the PackageGuid
        /// subkey under CLSID and the SqlObjectCodeGenerator subkey under each of the three
        /// Generators GUID keys. A missing parent or child key is skipped silently through the
        /// two-argument deleteSubKeys overload.
        /// </summary>
        private void unregisterGenerator(IDictionary state) {
            RegistryKey subKey = null;
            string clsidKey = string.Empty;
            string vbGenKey = string.Empty;
            string csGenKey = string.Empty;
            string jsGenKey = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    // These paths stop at the parent keys, unlike registerGenerator, because
                    // deleteSubKeys needs the parent open and the child name passed separately.
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\CLSID";
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }
                else {
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\CLSID";
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }

                // Passing true opens the key for writing, which DeleteSubKeyTree on this parent
                // requires. A read-only handle would make the delete throw
                // UnauthorizedAccessException.
                subKey = Registry.LocalMachine.OpenSubKey(clsidKey, true);

                if (subKey != null) {
                    // Deletes the whole PackageGuid subtree, including every value
                    // registerGenerator wrote there. The name must match PackageGuid exactly as it
                    // was created.
                    deleteSubKeys(subKey, PackageGuid);
                }

                // Each Generators parent is opened separately, and only its SqlObjectCodeGenerator
                // child is removed. Other generators under the same GUID stay in place.
                subKey = Registry.LocalMachine.OpenSubKey(vbGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(csGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(jsGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }
            }

            // 9.0 block: the same four deletions, with 9.0 in each path.
            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\CLSID";
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }
                else {
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\CLSID";
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }

                subKey = Registry.LocalMachine.OpenSubKey(clsidKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, PackageGuid);
                }

                subKey = Registry.LocalMachine.OpenSubKey(vbGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(csGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(jsGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\CLSID";
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }
                else {
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\CLSID";
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }

                subKey = Registry.LocalMachine.OpenSubKey(clsidKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, PackageGuid);
                }

                subKey = Registry.LocalMachine.OpenSubKey(vbGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(csGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(jsGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\CLSID";
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }
                else {
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\CLSID";
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }

                subKey = Registry.LocalMachine.OpenSubKey(clsidKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, PackageGuid);
                }

                subKey = Registry.LocalMachine.OpenSubKey(vbGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(csGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(jsGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }
            }

            // 12.0 block, the end of the sweep. Across all five blocks, the removed keys match the
            // paths registerGenerator builds, including the Wow6432Node choice.
            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    clsidKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\CLSID";
                    vbGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }
                else {
                    clsidKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\CLSID";
                    vbGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{164B10B9-B200-11D0-8C61-00A0C91E29D5}";
                    csGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{FAE04EC1-301F-11d3-BF4B-00C04F79EFBC}";
                    jsGenKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Generators\{E6FDF8B0-F3D1-11D4-8576-0002A516ECE8}";
                }

                subKey = Registry.LocalMachine.OpenSubKey(clsidKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, PackageGuid);
                }

                subKey = Registry.LocalMachine.OpenSubKey(vbGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(csGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }

                subKey = Registry.LocalMachine.OpenSubKey(jsGenKey, true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "SqlObjectCodeGenerator");
                }
            }
        }

        /// <summary>
        /// Removes what installPackages wrote, in each hive in this order: KeyBindingTables,
        /// TemplateDirs, Editors, Packages, InstalledProducts. Deleting the editor GUID tree under
        /// Editors also removes its Extensions and LogicalViews children. Deleting the package GUID
        /// under TemplateDirs also removes its /1 child. Hives 8.0 and 9.0 delete their own GUIDs;
        /// 10.0, 11.0 and 12.0 each delete the shared pair.
        /// </summary>
        private void uninstallPackages(IDictionary state) {
            RegistryKey subKey = null;
            string vsKey = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\8.0";
                }

                // A missing parent key gives null and is skipped, and a missing child is ignored
                // inside deleteSubKeys. So a hive that never received these keys is passed over
                // without error.
                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\KeyBindingTables", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{e5411820-cbd3-47f8-954f-b6487c13fbe4}");
                }

                // The TemplateDirs child is named by the package GUID, not the editor GUID.
                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Editors", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{e5411820-cbd3-47f8-954f-b6487c13fbe4}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Packages", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{cfba05ea-7a17-4975-95a4-59d7d96a34cf}");
                }

                // The InstalledProducts entry is a named subkey rather than a GUID, and the same
                // name is used in every hive.
                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\InstalledProducts", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "TelremexDataEditorVSPackage");
                }
            }

            // 9.0 GUIDs, matching the 9.0 block of installPackages.
            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\9.0";
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\KeyBindingTables", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{ec36a867-f5e5-4101-afff-38168a5ed861}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Editors", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{e6a5fc2b-5114-48d2-b04f-4dd0b9f301b2}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Packages", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{ec36a867-f5e5-4101-afff-38168a5ed861}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\InstalledProducts", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "TelremexDataEditorVSPackage");
                }
            }

            // From 10.0 on, the same package and editor GUIDs are deleted in each hive. Each
            // hive's copy is separate because the parent path differs.
            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\10.0";
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\KeyBindingTables", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Editors", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Packages", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\InstalledProducts", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "TelremexDataEditorVSPackage");
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\11.0";
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\KeyBindingTables", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Editors", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Packages", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\InstalledProducts", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "TelremexDataEditorVSPackage");
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    vsKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0";
                }
                else {
                    vsKey = @"SOFTWARE\Microsoft\VisualStudio\12.0";
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\KeyBindingTables", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Projects\{a2fe74e1-b743-11d0-ae1a-00a0c90fffc3}\AddItemTemplates\TemplateDirs", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Editors", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{efb9fab8-88eb-41a7-b8a8-40d27c87a881}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\Packages", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "{d03b9956-3b6f-4e9b-8b2a-252e01e6fd99}");
                }

                subKey = Registry.LocalMachine.OpenSubKey(vsKey + @"\InstalledProducts", true);

                if (subKey != null) {
                    deleteSubKeys(subKey, "TelremexDataEditorVSPackage");
                }
            }
        }

        /// <summary>
        /// Deletes SqlObjTemplate.zip from the CSharp and VisualBasic subfolders of each detected
        /// hive's UserFolder. It reads only the registry, not TargetDir, so it still works when the
        /// install folder is gone.
        /// </summary>
        private void uninstallTemplates(IDictionary state) {
            RegistryKey subKey = null;
            string itemKey = string.Empty;
            string userFolder = string.Empty;
            string trg_file = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();
                    // Must match the paths installTemplates builds. For example, a UserFolder of
                    // D:\Templates\ItemTemplates gives D:\Templates\ItemTemplates\CSharp, then the
                    // same product subfolder, then SqlObjTemplate.zip.
                    trg_file = Path.Combine(userFolder, @"CSharp\Telremex\SqlObjTemplate.zip");

                    // File.Exists returns false when the folder is missing as well, so the delete
                    // never meets DirectoryNotFoundException here.
                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(userFolder, @"VisualBasic\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();
                    trg_file = Path.Combine(userFolder, @"CSharp\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(userFolder, @"VisualBasic\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();
                    trg_file = Path.Combine(userFolder, @"CSharp\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(userFolder, @"VisualBasic\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();
                    trg_file = Path.Combine(userFolder, @"CSharp\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(userFolder, @"VisualBasic\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    itemKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\VSTemplate\Item";
                }
                else {
                    itemKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\VSTemplate\Item";
                }

                subKey = Registry.LocalMachine.OpenSubKey(itemKey);

                if (subKey != null) {
                    object val = subKey.GetValue("UserFolder");
                    userFolder = (val == null) ? string.Empty : val.ToString();
                    trg_file = Path.Combine(userFolder, @"CSharp\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(userFolder, @"VisualBasic\Telremex\SqlObjTemplate.zip");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the shared assemblies from each detected hive's PrivateAssemblies folder,
        /// reversing copyFilesOnCommit. Hives 8.0 through 10.0 lose three assemblies; 11.0 and 12.0
        /// also lose the SqlServerCe client assembly. Locations come from EnvironmentDirectory in
        /// the registry, not from TargetDir.
        /// </summary>
        private void removeFilesOnUninstall(IDictionary state) {
            RegistryKey subKey = null;
            string setupKey = string.Empty;
            string inst_dir = string.Empty;
            string trgDir = string.Empty;
            string trg_file = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);
                    // Unlike copyFilesOnCommit there is no Directory.Exists test. The File.Exists
                    // check on each full path is enough, since it returns false when the folder is
                    // missing.
                    trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);
                    trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);
                    trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);
                    trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    // Removed only from 11.0 and 12.0, matching where copyFilesOnCommit placed it.
                    trg_file = Path.Combine(trgDir, "Microsoft.SqlServerCe.Client.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentDirectory");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    trgDir = Path.Combine(inst_dir, PrivateAssembliesName);
                    trg_file = Path.Combine(trgDir, "Telremex.Data.SqlObjWizard.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.SqlobjectXml.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Telremex.Data.VSPEditor.Controls.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }

                    trg_file = Path.Combine(trgDir, "Microsoft.SqlServerCe.Client.dll");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the schema file from Xml\Schemas under each detected hive's ProductDir,
        /// reversing copyXmlBasedTypes. A missing key, value or file leaves that hive unchanged. It
        /// runs first in Uninstall.
        /// </summary>
        private void removeXmlBasedTypes(IDictionary state) {
            RegistryKey subKey = null;
            string setupKey = string.Empty;
            string inst_dir = string.Empty;
            string schemasDir = string.Empty;
            string trg_file = string.Empty;
            string schemasPath = Path.Combine(XmlName, SchemasName);

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    // Example: a ProductDir of D:\VS\ gives D:\VS\Xml\Schemas, the same folder
                    // copyXmlBasedTypes wrote to.
                    schemasDir = Path.Combine(inst_dir, schemasPath);
                    trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);
                    trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);
                    trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);
                    trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("ProductDir");
                    inst_dir = (val == null) ? string.Empty : val.ToString();
                    schemasDir = Path.Combine(inst_dir, schemasPath);
                    trg_file = Path.Combine(schemasDir, "Telremex.Data.xsd");

                    if (File.Exists(trg_file)) {
                        File.Delete(trg_file);
                    }
                }
            }
        }

        /// <summary>
        /// Runs each detected IDE's executable, named by the EnvironmentPath value of the hive's
        /// Setup\VS key, with the /setup switch. It waits for each run to exit before starting the
        /// next, so runs go in order from 8.0 to 12.0. Commit or Uninstall returns only after all
        /// of them have finished. A hive whose key, value or executable is missing is skipped.
        /// </summary>
        private void launchDevenv() {
            RegistryKey subKey = null;
            string setupKey = string.Empty;

            if (Utility.VisualStudio.VisualStudio2005Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\8.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    // EnvironmentPath must name the executable file itself, since File.Exists
                    // tests it as a file. The other methods use EnvironmentDirectory, a folder,
                    // from the same key.
                    object val = subKey.GetValue("EnvironmentPath");
                    string file = (val == null) ? string.Empty : val.ToString();

                    if (File.Exists(file)) {
                        // WaitForExit has no timeout, so the installer stays blocked until this
                        // IDE run ends.
                        System.Diagnostics.Process.Start(file, "/setup").WaitForExit();
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2008Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\9.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentPath");
                    string file = (val == null) ? string.Empty : val.ToString();

                    if (File.Exists(file)) {
                        System.Diagnostics.Process.Start(file, "/setup").WaitForExit();
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2010Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentPath");
                    string file = (val == null) ? string.Empty : val.ToString();

                    if (File.Exists(file)) {
                        System.Diagnostics.Process.Start(file, "/setup").WaitForExit();
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2012Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentPath");
                    string file = (val == null) ? string.Empty : val.ToString();

                    if (File.Exists(file)) {
                        System.Diagnostics.Process.Start(file, "/setup").WaitForExit();
                    }
                }
            }

            if (Utility.VisualStudio.VisualStudio2013Installed) {
                if (Utility.Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\12.0\Setup\VS";
                }

                subKey = Registry.LocalMachine.OpenSubKey(setupKey);

                if (subKey != null) {
                    object val = subKey.GetValue("EnvironmentPath");
                    string file = (val == null) ? string.Empty : val.ToString();

                    if (File.Exists(file)) {
                        System.Diagnostics.Process.Start(file, "/setup").WaitForExit();
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload used by unregisterGenerator and uninstallPackages. It treats a
        /// missing subkey as nothing to do.
        /// </summary>
        private void deleteSubKeys(RegistryKey root, string subKeyToDelete) {
            deleteSubKeys(root, subKeyToDelete, false);
        }

        /// <summary>
        /// Deletes subKeyToDelete and all of its children under root. A null root or an empty name
        /// returns at once. A missing subkey returns quietly unless throwOnMissingSubKey is true,
        /// in which case ArgumentException is thrown with errMsg. Any other DeleteSubKeyTree
        /// failure, such as access denied, is rethrown, and Commit or Uninstall wraps it in
        /// InstallException.
        /// </summary>
        private void deleteSubKeys(RegistryKey root, string subKeyToDelete, bool throwOnMissingSubKey) {
            if (root == null || string.IsNullOrEmpty(subKeyToDelete)) {
                return;
            }

            // This is matched against the exact message DeleteSubKeyTree gives when the named
            // subkey is missing. A missing subkey is first recognised by a separate existence
            // check, since this text differs where runtime messages are localized.
            string errMsg = "Cannot delete a subkey tree because the subkey does not exist.";

            // The read-only open only tests whether the subkey exists. The handle is closed at
            // once, so it is not held open while the tree is deleted.
            RegistryKey existing = root.OpenSubKey(subKeyToDelete);

            if (existing == null) {
                if (throwOnMissingSubKey) {
                    throw new ArgumentException(errMsg);
                }

                return;
            }

            existing.Close();

            // The catch still filters the missing-key case, which covers a subkey that disappears
            // between the existence check and the delete.
            try {
                root.DeleteSubKeyTree(subKeyToDelete);
            }
            catch (Exception ex) {
                // Only an ArgumentException whose message equals errMsg counts as missing; it is
                // swallowed when throwOnMissingSubKey is false. Every other exception is rethrown.
                if (ex is ArgumentException && ex.Message.Equals(errMsg)) {
                    if (throwOnMissingSubKey) {
                        throw ex;
                    }
                }
                else {
                    throw ex;
                }
            }
        }

        #endregion // Private Methods
    }
}
