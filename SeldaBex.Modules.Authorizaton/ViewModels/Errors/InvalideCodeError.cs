namespace SeldaBex.Modules.Authorizaton.ViewModels.Errors
{
    /// <summary>
    /// Ошибка, возникающая при вводе неверного кода подтверждения.
    /// </summary>
    public class InvalideCodeError : Error
    {
    }
}
