namespace SeldaBex.Modules.Authorizaton.ViewModels.Errors
{
    /// <summary>
    /// Ошибка, возникающая при вводе неизвестного номера телефона.
    /// </summary>
    public class UnknownPhoneError : Error
    {
    }
}
