/*
 * Defines shared view state: the site, the view toggle, archive and alert flags, filters, user
 * preferences, site access, and stored data with update times. It extends INotifyPropertyChanged
 * so listeners can observe changes.
 */
using CALDAREN.Shared.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CALDAREN.Shared.Models;

public interface IAppViewState : INotifyPropertyChanged
{
    /// <summary>
    /// The property shares its type's name, so implementations may need the full enum name to tell
    /// them apart.
    /// </summary>
    public CaldarenSite CaldarenSite { get; set; }
    public ViewToggle ViewToggle { get; set; }
    public bool ShowMAArchived { get; set; }
    public bool ShowSSArchived { get; set; }
    public bool ShowReadAlerts { get; set; }
    public int UnreadAlertCount { get; set; }
    public List<IdeaType> Filters { get; set; }
    public List<IdeaNavBtns> IdeaNavBtns { get; set; }
    public UserPreferences UserPreferences { get; set; }
    public List<UserSiteAccess> UserSiteAccesses { get; set; }
    public StoredDashboardData StoredDashboardData { get; set; }
    public StoredMostReadData StoredMostReadData { get; set; }
    public StoredEventsData StoredEventsData { get; set; }
    public StoredResearchData StoredResearchData { get; set; }
    public List<GlobalCommentary> GlobalCommentariesData { get; set; }
    /// <summary>
    /// An unset DateTime reads as DateTime.MinValue, not null.
    /// </summary>
    public DateTime GlobalLastUpdated { get; set; }
    public List<IdeaSearchResult> SearchIdeasData { get; set; }
    public DateTime SearchIdeasLastUpdated { get; set; }
    public void ToggleMAArchived();
    public void ToggleSSArchived();
    public bool UserHasSiteAccess(CaldarenSite site);
    /// <summary>
    /// Nullable, so callers must handle having no active device.
    /// </summary>
    public ActiveUserDevice? ActiveUserDevice { get; set; }
}
