namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// Encrypts text with a key text; Decrypt throws on text it cannot decrypt.
    /// </summary>
    public interface IEncriptionService
    {
        string Encrypt(string text, string key);
        string Decrypt(string text, string key);
    }
}
