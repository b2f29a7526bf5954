/*
 * Holds the current culture, taken from the constructor, and a settable list of available
 * cultures.
 */
using LauncherCoreLibrary.Services;
using System.Collections.Generic;
using System.Globalization;

namespace SeldaBex.Modules.Languages.Services
{
    public class LanguagesService : ILanguagesService
    {
        /// <summary>
        /// Not assigned here, so it stays null until a caller sets it.
        /// </summary>
        public IReadOnlyList<CultureInfo> Languages { get; set; }
        public CultureInfo Language { get; set; }
        public LanguagesService(CultureInfo currentLang)
        {
            Language = currentLang;
        }
    }
}
