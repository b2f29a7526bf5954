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
            // The path is split on both '/' and '\' so each segment is opened one level at a time
            // under the current user's key.
            var path = LauncherRegistryKey.Split("/\\".ToCharArray());
            RegistryKey currentKey = _mainkey;
            foreach(var directory in path)
            {
                currentKey = currentKey.OpenSubKey(directory);
                // If any level is missing, there is nothing stored yet, so reading returns null.
                if (currentKey == null) return null;
            }
            return currentKey?.GetValue(propertyKey)?.ToString();
        }

        public void SetKeyValue(string propertyKey, string value)
        {
            var path = LauncherRegistryKey.Split("/\\".ToCharArray());
            RegistryKey currentKey = _mainkey;
            foreach (var directory in path)
            {
                currentKey = currentKey.CreateSubKey(directory);
                if (currentKey == null) return;
            }
            
            // A null value removes the entry. If the entry is already absent, nothing is thrown.
            if (value == null)
                currentKey.DeleteValue(propertyKey, false);
            else
                currentKey.SetValue(propertyKey, value);
        }
    }
}
