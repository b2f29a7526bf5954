/*
 * Wraps the injected service's link-opening method in a command that a bound view can trigger; the
 * command is created once in the constructor and, having no can-execute check, can always run.
 */
using Prism.Commands;
using Prism.Mvvm;
using SeldaBex.Modules.GptExperts.Services;

namespace SeldaBex.Modules.GptExperts.ViewModels
{
    public class GptExpertsViewModel : BindableBase
    {
        /// <summary>
        /// Opens the experts' page in the default browser.
        /// </summary>
        public DelegateCommand OpenExpertsLinkCommand { get; }

        public GptExpertsViewModel(GptExpertsService gptExpertsService)
        {
            OpenExpertsLinkCommand = new DelegateCommand(gptExpertsService.OpenExpertsLink);
        }
    }
}
