/*
 * Counts calls made within one process and reports expiry once more than ten have been counted.
 * The count lives in the single private static int field of one of five types emitted into an
 * in-memory dynamic assembly, each type named from a hardware identifier plus a GUID. Every
 * CheckTrial call takes the count from whichever field holds it, zeroes that field, adds one and
 * writes the result into a randomly chosen type, so between calls at most one field is non-zero.
 * Type names come from WMI queries for processor, board and system drive identifiers, falling back
 * to the next source when one yields nothing.
 */
namespace Telremex.Data.VSPEditor
{
    using System;

    internal static class TrialLimit
    {
        #region Fields

        internal const string TrialOverMessage =
            "Your trial limitation has over !";

        /// <summary>
        /// Filled with five emitted counter types by EnsureCounterTypes; entries are stored as
        /// object and cast back to Type when read.
        /// </summary>
        private static System.Collections.ArrayList
            counterTypes = null;

        private static object
            syncRoot = null;

        private static string cachedName =
            string.Empty;

        private static System.Reflection.Assembly
            dynamicAssembly = null;

        private static System.Reflection.Emit.ModuleBuilder
            dynamicModule = null;
        #endregion

        #region Trial check

        /// <summary>
        /// Returns CheckTrial(false) as is, so it reads true while the count is at most ten and
        /// false afterwards; every read also counts as one use.
        /// </summary>
        internal static bool IsTrialExpired
        {
            get { return CheckTrial(false); }
        }

        internal static bool CheckTrial(bool throwOnExpired)
        {
            if (syncRoot == null)
            {
                syncRoot = new object();
            }

            if (counterTypes == null ||
                counterTypes.Count < 1)
            {
                EnsureCounterTypes();
            }

            lock (syncRoot)
            {
                object count = null;
                object value = null;

                System.Reflection.FieldInfo field = null;

                // GetFields(...)[0] relies on each counter type having exactly one private static
                // field; a positive value is taken as the count and that field is zeroed, so the
                // count leaves its old type.
                foreach (System.Type counterType in counterTypes)
                {
                    field =
                        counterType.GetFields(
                            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)[0];
                    value = field.GetValue(null);

                    if (value is int && 0 < (int)value)
                    {
                        // A second positive field found in the same pass is treated as expired,
                        // ending the check with false or an exception before the count is moved.
                        if (count is int && 0 < (int)count)
                        {
                            if (throwOnExpired)
                            {
                                throw new System.InvalidOperationException(
                                    TrialOverMessage);
                            }

                            return false;
                        }
                        else
                        {
                            count = value;
                            field.SetValue(null, 0);
                        }
                    }
                }

                if (count == null)
                {
                    count = 0;
                }

                // The new count is published through UsageCount before the limit test, so it holds
                // the incremented value even on an expired result.
                UsageCount =
                    count = (object)((int)count + 1);
                // Next(0, 100) % 5 yields an index from 0 to 4, choosing which type holds the
                // count until the next call; it may land back in the type it was just taken from.
                field =
                    ((System.Type)counterTypes[
                        new System.Random().Next(0, 100)%5]).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)[0];
                field.SetValue(null, count);

                // Example: ten earlier calls leave 10, this call stores 11, and 11 > 10 means
                // expired, while calls one through ten return true. The count keeps rising on
                // later calls because it is stored before this test.
                if (10 < (int)count)
                {
                    if (throwOnExpired)
                    {
                        throw new System.InvalidOperationException(
                            TrialOverMessage);
                    }

                    return false;
                }
            }

            return true;
        }

        private static void EnsureCounterTypes()
        {
            if (counterTypes == null)
            {
                counterTypes =
                    new System.Collections.ArrayList();
            }

            for (int index =
                counterTypes.Count;
                index < 5;
                index++)
            {
                counterTypes.Add(CreateCounterType());
            }
        }
        #endregion

        #region Dynamic types

        /// <summary>
        /// Run access keeps the assembly in memory only, so the counts inside it last just for the
        /// current application domain. The module shares the assembly's generated name.
        /// </summary>
        private static System.Reflection.Assembly CreateDynamicAssembly()
        {
            System.AppDomain domain = System.AppDomain.CurrentDomain;
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();

            assemblyName.Name = CreateTypeName();
            System.Reflection.Emit.AssemblyBuilder assemblyBuilder =
                domain.DefineDynamicAssembly(assemblyName, System.Reflection.Emit.AssemblyBuilderAccess.Run);
            dynamicModule = assemblyBuilder.DefineDynamicModule(assemblyName.Name);

            return assemblyBuilder;
        }

        /// <summary>
        /// Emits one non-public type with a single private static int field and returns the created
        /// Type. Throws if dynamicModule is still null, since CreateDynamicAssembly sets it only
        /// when building the assembly.
        /// </summary>
        private static object CreateCounterType()
        {
            if (dynamicAssembly == (System.Reflection.Assembly)null)
            {
                dynamicAssembly = CreateDynamicAssembly();
            }

            if ((System.Reflection.Module)dynamicModule == (System.Reflection.Module)null)
            {
                throw new System.ApplicationException("Unknown Error.");
            }

            string typeName = CreateTypeName();
            string fieldName = CreateFieldName();
            System.Type[] types;

            // Draws fresh names until none of the assembly's types, as listed before the loop,
            // already has that name.
            for (types = dynamicAssembly.GetTypes();
                ContainsTypeName(types, typeName);
                typeName = CreateTypeName())
            {
            }

            System.Reflection.Emit.TypeBuilder typeBuilder =
                dynamicModule.DefineType(
                    typeName, System.Reflection.TypeAttributes.NotPublic);

            System.Reflection.Emit.FieldBuilder fieldBuilder =
                typeBuilder.DefineField(fieldName, typeof(int), System.Reflection.FieldAttributes.Private | System.Reflection.FieldAttributes.Static);
            fieldBuilder.SetConstant((object)0);
            return typeBuilder.CreateType();
        }

        private static bool ContainsTypeName(System.Type[] types, string name)
        {
            if (types == null ||
                types.Length < 1)
            {
                return false;
            }

            foreach (System.Type type in types)
            {
                if (type.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Name generation

        /// <summary>
        /// Returns the ProcessorID of the first processor WMI reports, or empty when none is
        /// listed; a missing property gives null, which appends nothing.
        /// </summary>
        private static string GetProcessorId()
        {
            System.Management.ManagementObjectCollection results = null;

            System.Management.ManagementObjectSearcher searcher =
                new System.Management.ManagementObjectSearcher("Select * From Win32_processor");
            // Without WMI (Mono) the query gives no value and the name falls through to the next
            // source.
            try { results = searcher.Get(); } catch (System.NotImplementedException) { return string.Empty; }
            string processorId = string.Empty;

            foreach (System.Management.ManagementObject item in results)
            {
                processorId = item["ProcessorID"] as string;

                return processorId;
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks every board and keeps the last one's serial number, falling back to its product
        /// name when the serial is empty.
        /// </summary>
        private static string GetBaseBoardSerial()
        {
            System.Management.ManagementObjectSearcher searcher =
                new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            System.Management.ManagementObjectCollection results;
            try { results = searcher.Get(); } catch (System.NotImplementedException) { return string.Empty; }
            string serial = string.Empty;

            foreach (System.Management.ManagementObject item in results)
            {
                serial = item["SerialNumber"] as string;

                if (string.IsNullOrEmpty(serial))
                {
                    serial = item["Product"] as string;
                }
            }

            return serial;
        }

        private static string GetSystemDriveSerial()
        {
            System.Management.ManagementObject disk =
                new System.Management.ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            try { disk.Get(); } catch (System.NotImplementedException) { return string.Empty; }

            return disk["VolumeSerialNumber"] as string;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. The first pattern strips the listed
        /// punctuation and whitespace; the second turns runs of hyphens, parentheses, braces and
        /// dots into one underscore, so a GUID's hyphens become underscores.
        /// </summary>
        private static string SanitizeName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            value =
                System.Text.RegularExpressions.Regex.Replace(value,
                                                              "[!@\\#$%\\^&\\*\\+\\=\\x5B\\x5D,\\;\"'\\|\\s]+", string.Empty);
            value =
                System.Text.RegularExpressions.Regex.Replace(value,
                                                              "[-\\(\\)\\x7B\\x7D\\.]+", "_");
            return value;
        }

        private static string CreateTypeName()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Random random = new System.Random();
            // Next(0, 100) % 3 picks the preferred source: 0 processor, 1 board, 2 drive. Each
            // later source is also used whenever nothing has been appended yet, and choice 0
            // appends the drive serial as well.
            int choice = random.Next(0, 100)%3;

            if (choice == 0)
            {
                builder.Append(GetProcessorId());
            }

            if (builder.Length < 1 || choice == 1)
            {
                builder.Append(GetBaseBoardSerial());
            }

            if (builder.Length < 1 || choice == 2)
            {
                builder.Append(GetSystemDriveSerial());
            }

            if (builder.Length < 1 || choice == 0)
            {
                builder.Append(GetSystemDriveSerial());
            }

            builder.Append(System.Guid.NewGuid());
            // A lowercase letter from 'a' (97) onward goes first, so the name starts with a letter
            // even when the hardware value begins with a digit.
            builder.Insert(0, (char)(random.Next(0, 100)%26 + 97));
            return SanitizeName(
                builder.ToString());
        }

        private static string CreateFieldName()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Random random = new System.Random();

            for (int index = 0; index < 5; index++)
            {
                builder.Append(random.Next(0, 100)%10);
            }

            builder.Insert(0, (char)(random.Next(0, 100)%26 + 97));
            return SanitizeName(
                builder.ToString());
        }

        #endregion

        /// <summary>
        /// Boxed count from the latest CheckTrial call; null before the first call.
        /// </summary>
        internal static object UsageCount =
            null;
    }
}
