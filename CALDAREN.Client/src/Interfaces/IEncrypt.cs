/*
 * Turns a string value into its encrypted string form.
 */
namespace CALDAREN.Client.Interfaces
{
    public interface IEncrypt
    {
        string EncryptString(string value);
    }
}
