namespace SeldaBex.Modules.Authorizaton.ViewModels.Errors
{
    /// <summary>
    /// Ошибка, возникающая при попытке подтвердить регистрацию второго устройства.
    /// </summary>
    public class ForbiddenError : Error
    {
    }
}
