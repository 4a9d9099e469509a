/*
 * Reads and updates the user's preferences; detail and password updates return the raw
 * HttpResponseMessage, so callers check the status themselves.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IPreferences
    {
        Task UpdateDateFormat(string displayDateFormat);

        Task<UserPreferences> GetUserPreferences();
        
        Task<HttpResponseMessage> UpdateUserDetails(UserPreferences postModel);
        
        Task<HttpResponseMessage> UpdateUserPassword(UserPassword postModel);
    }
}
