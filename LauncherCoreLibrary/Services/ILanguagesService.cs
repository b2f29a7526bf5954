/*
 * Holds the current language and the list of available languages, both as settable CultureInfo
 * values.
 */
using System.Collections.Generic;
using System.Globalization;

namespace LauncherCoreLibrary.Services
{
    public interface ILanguagesService
    {
        CultureInfo Language { get; set; }
        IReadOnlyList<CultureInfo> Languages { get; set; }
    }
}
