/*
 * Reads and writes named string values under a fixed key path in the current user's registry hive,
 * opening the path one level at a time. Reads return null when any level is missing, while writes
 * create missing levels and delete the value when given null.
 */
using System;
using LauncherCoreLibrary.Services;
using Microsoft.Win32;

namespace SeldaBex.Modules.SavingLoading.Services
{
    public class RegistrySaverLoader : ISaverLoader
    {
        RegistryKey _mainkey = Registry.CurrentUser;
        private const string LauncherRegistryKey = "Software/SeldaBex";
        public string GetKeyValue(string propertyKey)
        {
            // Splitting on either slash turns "Software/SeldaBex" into the levels "Software" then
            // "SeldaBex".
            var path = LauncherRegistryKey.Split("/\\".ToCharArray());
            RegistryKey currentKey = _mainkey;
            foreach(var directory in path)
            {
                var parentKey = currentKey;
                currentKey = currentKey.OpenSubKey(directory);
                // Each opened level is closed once the next one is open.
                if (parentKey != _mainkey) parentKey.Dispose();
                if (currentKey == null) return null;
            }
            // The last opened key is disposed after reading, and an absent value yields null.
            using (currentKey)
                return currentKey?.GetValue(propertyKey)?.ToString();
        }

        public void SetKeyValue(string propertyKey, string value)
        {
            var path = LauncherRegistryKey.Split("/\\".ToCharArray());
            RegistryKey currentKey = _mainkey;
            foreach (var directory in path)
            {
                var parentKey = currentKey;
                currentKey = currentKey.CreateSubKey(directory);
                if (parentKey != _mainkey) parentKey.Dispose();
                if (currentKey == null) return;
            }
            
            using (currentKey)
            {
                // Passing false to DeleteValue means a value that is already absent raises no
                // exception.
                if (value == null)
                    currentKey.DeleteValue(propertyKey, false);
                else
                    currentKey.SetValue(propertyKey, value);
            }
        }
    }
}
