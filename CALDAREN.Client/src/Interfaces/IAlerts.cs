/*
 * Reads the user's alerts as an unread count or read-filtered pages, and marks all as read.
 */
using System.Threading.Tasks;

using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IAlerts
    {
        Task<int> GetUnreadCount();
     
        Task<PagedResult<AlertDto>> GetAlertsPaged(int page, int pageSize, bool isRead);
       
        Task MarkAllAsReadAsync();
    }
}
