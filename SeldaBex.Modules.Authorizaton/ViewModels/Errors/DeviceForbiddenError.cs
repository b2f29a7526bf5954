namespace SeldaBex.Modules.Authorizaton.ViewModels.Errors
{
    /// <summary>
    /// Ошибка, возникающая при попытке войти на устройстве которое было удалено из списка доверительных.
    /// </summary>
    public class DeviceForbiddenError : Error
    {
    }
}
