/*
 * Counts trial uses in memory by hiding an Int32 in a private static field of each of five
 * runtime-emitted types whose names are built from hardware identifiers, a GUID and random
 * letters. CheckTrial creates those types on first use, gathers the current count from whichever
 * field holds a positive value, and writes the incremented count into one randomly chosen field.
 * Once the count passes ten, callers get false or an InvalidOperationException. Because the types
 * live in a run-only dynamic assembly, the count starts over in each new process.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;

namespace Telremex.Data.VSPEditor90
{
    #region LicenseGuard

    internal static class LicenseGuard
    {
        internal const string TrialExpiredMessage = "Your trial limitation has over !";

        /// <summary>
        /// Checks the trial usage counter without throwing.
        /// </summary>
        internal static bool IsTrialExpired
        {
            get
            {
                // Reading this property counts as a use, because it runs the same increment as any
                // other CheckTrial call.
                return CheckTrial(false);
            }
        }

        /// <summary>
        /// Increments the trial usage counter and checks it against the limit.
        /// </summary>
        internal static bool CheckTrial(bool throwOnExpired)
        {
            #region CHK

            // The lock object and the type list are both created lazily before the lock is taken.
            if (syncRoot == null) { syncRoot = new Object(); }

            if (counterTypes == null || counterTypes.Count < 1)
            {
                CreateCounterTypes();
            }

            lock (syncRoot)
            {
                Object counter = null, value = null;
                System.Reflection.FieldInfo field = null;
                // The first field with a positive value supplies the count and is reset to zero,
                // so the count lives in only one field at a time. If a second field also holds a
                // positive value, the call is treated as expired.
                foreach (Object counterType in counterTypes)
                {
                    field = ((System.Type)counterType).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)[0];
                    value = field.GetValue(null);
                    if (value is System.Int32 && 0 < (System.Int32)value)
                    {
                        if (!(counter is System.Int32 && 0 < (System.Int32)counter))
                        {
                            counter = value;
                            field.SetValue(null, (Object)0);
                            continue;
                        }
                        else
                        {
                            if (throwOnExpired)
                            {
                                throw new System.InvalidOperationException(TrialExpiredMessage);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }

                if (counter == null)
                {
                    counter = 0;
                }
                // With no stored count this yields 1. Each later call adds one, and the new value
                // is stored even when it is over the limit.
                lastCounterValue = counter = (Object)((System.Int32)counter + 1);

                // Next(0, 100) % 5 gives an index from 0 to 4, which matches the five types built
                // by CreateCounterTypes.
                field = ((System.Type)counterTypes[new System.Random().Next(0, 100) % 5]).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)[0];
                field.SetValue(null, counter);

                // The first ten calls store 1 through 10 and return true. The eleventh call stores
                // 11 and fails.
                if (10 < (System.Int32)counter)
                {
                    if (throwOnExpired)
                    {
                        throw new System.InvalidOperationException(TrialExpiredMessage);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
            #endregion
        }

        private static void CreateCounterTypes()
        {
            if (counterTypes == null)
            {
                counterTypes = new System.Collections.ArrayList();
            }

            // The loop starts from the current count of types, so a partly filled list is topped
            // up to exactly five.
            for (System.Int32 i = counterTypes.Count; i < 5; i++)
            {
                counterTypes.Add(CreateCounterType());
            }
        }

        private static System.Reflection.Assembly CreateAssembly()
        {
            var domain = System.Threading.Thread.GetDomain();
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();

            assemblyName.Name = RandomTypeName();
            // Run access keeps the assembly in memory only. CreateAssembly also sets
            // moduleBuilder, which CreateCounterType then checks.
            System.Reflection.Emit.AssemblyBuilder assemblyBuilder = domain.DefineDynamicAssembly(assemblyName, System.Reflection.Emit.AssemblyBuilderAccess.Run);
            moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name);
            return assemblyBuilder;
        }

        private static System.Object CreateCounterType()
        {

            if ((Object)dynamicAssembly == null)
            {
                dynamicAssembly = CreateAssembly();
            }

            if ((Object)moduleBuilder == null)
            {
                throw new System.ApplicationException("Unknown Error.");
            }

            var typeName = RandomTypeName();
            var fieldName = RandomFieldName();

            // A new random name is drawn until it differs from every type already created in the
            // dynamic assembly.
            System.Type[] existingTypes = dynamicAssembly.GetTypes();
            while (NameExists(existingTypes, typeName)) { typeName = RandomTypeName(); };

            var typeBuilder = moduleBuilder.DefineType(typeName, System.Reflection.TypeAttributes.NotPublic);
            var fieldBuilder = typeBuilder.DefineField(fieldName, typeof(System.Int32), System.Reflection.FieldAttributes.Private | System.Reflection.FieldAttributes.Static);
            // The field holds a single private static Int32, which CheckTrial reads through
            // GetFields(...)[0].
            fieldBuilder.SetConstant((Object)0);
            return typeBuilder.CreateType();
        }

        private static System.Boolean NameExists(System.Type[] types, System.String name)
        {
            if (types == null || types.Length < 1)
            {
                return false;
            }

            foreach (System.Type type in types)
            {
                // The comparison is case-sensitive. A null or empty array counts as no match.
                if (type.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        private static System.String GetProcessorId()
        {
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("Select * From Win32_processor");
            System.Management.ManagementObjectCollection processors;
            // Without WMI (Mono) the query gives no value and the name falls through to the next source.
            try { processors = searcher.Get(); } catch (System.NotImplementedException) { return System.String.Empty; }
            System.String processorId = System.String.Empty;
            foreach (System.Management.ManagementObject processor in processors)
            {
                // Only the first processor returned is used. A missing or non-string value gives
                // null, which StringBuilder.Append skips.
                processorId = processor["ProcessorID"] as System.String;
                return processorId;
            }

            return System.String.Empty;
        }

        private static System.String GetBaseBoardSerial()
        {
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            System.Management.ManagementObjectCollection boards;
            try { boards = searcher.Get(); } catch (System.NotImplementedException) { return System.String.Empty; }
            System.String serial = System.String.Empty;
            // When there are several boards, the last one wins. An empty SerialNumber falls back
            // to the Product property.
            foreach (System.Management.ManagementObject board in boards)
            {
                serial = board["SerialNumber"] as System.String;
                if (String.IsNullOrEmpty(serial))
                {
                    serial = board["Product"] as System.String;
                }
            }

            return serial;
        }

        private static System.String GetSystemDiskSerial()
        {
            // Only drive C: is queried. If WMI is not implemented, the result is an empty string.
            System.Management.ManagementObject disk = new System.Management.ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            try { disk.Get(); } catch (System.NotImplementedException) { return System.String.Empty; }
            return disk["VolumeSerialNumber"] as System.String;
        }

        private static System.String Sanitize(System.String text)
        {
            if (System.String.IsNullOrEmpty(text))
            {
                return text;
            }
            // Punctuation and whitespace are removed, while hyphens, parentheses, braces and dots
            // become underscores. For example, "a b!c" becomes "abc" and "Q1-2.3" becomes
            // "Q1_2_3".
            text = System.Text.RegularExpressions.Regex.Replace(text, @"[!@\#$%\^&\*\+\=\x5B\x5D,\;""'\|\s]+", System.String.Empty);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"[-\(\)\x7B\x7D\.]+", "_");
            return text;
        }

        private static System.String RandomTypeName()
        {
            var builder = new System.Text.StringBuilder();
            var random = new System.Random();
            // ToknV chooses the first identifier source: 0 for processor, 1 for board, 2 for disk.
            // Later sources are appended only if the builder is still empty.
            var ToknV = random.Next(0, 100) % 3;

            if (ToknV == 0)
            {
                builder.Append(GetProcessorId());
            }

            if (builder.Length < 1 || ToknV == 1)
            {
                builder.Append(GetBaseBoardSerial());
            }

            if (builder.Length < 1 || ToknV == 2)
            {
                builder.Append(GetSystemDiskSerial());
            }

            // When ToknV is 0, the disk serial is always appended here, so it can appear after the
            // processor ID or appear twice.
            if (builder.Length < 1 || ToknV == 0)
            {
                builder.Append(GetSystemDiskSerial());
            }

            builder.Append(System.Guid.NewGuid());
            // A lowercase letter from 'a' to 'z' is put first so the name never starts with a
            // digit. The GUID's hyphens later become underscores in Sanitize.
            builder.Insert(0, (char)((random.Next(0, 100) % 26) + 97));

            return Sanitize(builder.ToString());
        }

        private static System.String RandomFieldName()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Random random = new System.Random();
            for (System.Int32 i = 0; i < 5; i++)
            {
                // The name is a letter followed by five digits, such as "k40271", so Sanitize
                // leaves it unchanged.
                builder.Append(random.Next(0, 100) % 10);
            }
            builder.Insert(0, (char)((random.Next(0, 100) % 26) + 97));

            return Sanitize(builder.ToString());
        }

        /// <summary>
        /// This holds the boxed count from the latest CheckTrial call, including counts over the
        /// limit.
        /// </summary>
        internal static System.Object lastCounterValue = null;
        private static System.Object syncRoot = null;
        /// <summary>
        /// The five emitted counter types, in the order they were created. CheckTrial indexes into
        /// this list at random.
        /// </summary>
        private static System.Collections.ArrayList counterTypes = null;
        private static System.Reflection.Assembly dynamicAssembly = null;
        private static System.Reflection.Emit.ModuleBuilder moduleBuilder = null;
    }

    internal enum ResultFlags : int
    {
        PrimaryMode = 131097,
        SecondaryMode = 131078,
    }

    #endregion

    #region Edition

    internal enum Edition
    {
        /// <summary>
        /// None is zero and so is the default value of an Edition. Standard and Professional have
        /// explicit non-zero values.
        /// </summary>
        None = 0,
        Standard = 256,
        Professional = 512,
    }

    #endregion
}
