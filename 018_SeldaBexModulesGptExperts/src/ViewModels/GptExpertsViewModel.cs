using Prism.Mvvm;

namespace SeldaBex.Modules.GptExperts.ViewModels
{
    /// <summary>
    /// BindableBase provides SetProperty, which raises PropertyChanged only when the value actually
    /// changes.
    /// </summary>
    public class GptExpertsViewModel : BindableBase
    {

        public GptExpertsViewModel()
        {
        }
    }
}
