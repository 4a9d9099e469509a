namespace CALDAREN.Client.Components
{
    /// <summary>
    /// Shows an error to the reader with a title and message.
    /// </summary>
    public interface IErrorComponent
    {
        /// <summary>
        /// Show the error component with a title and message
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        void ShowError(string title, string message);
    }
}
