namespace SeldaBex.Modules.Authorizaton.ViewModels.Errors
{
    /// <summary>
    /// Определяет ошибку авторизации.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Сообщение.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Создает экземпляр класса <see cref="Error"/>.
        /// </summary>
        public Error()
        {
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="Error"/> с сообщением.
        /// </summary>
        public Error(string message)
        {
            // The parameterless constructor leaves Message null; subclasses use it, so their text
            // has to come from somewhere other than Message.
            Message = message;
        }
    }
}
