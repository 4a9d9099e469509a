/*
 * Holds view state: cached search results, global commentary, per-region stored data, site access,
 * user preferences, the active device and several UI toggles and filters. Every property setter
 * stores its value and then raises PropertyChanged with the property's name, so subscribers react
 * after each assignment. Most setters skip the event when the new value equals the old one, but
 * the search, global commentary and Stored* setters fire on every assignment. List and object
 * properties are compared by reference, so changing a list in place raises nothing and a new
 * instance must be assigned. The Toggle methods flip a flag through its setter, so the event
 * always fires.
 */
using System.Security.Principal;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Subscribers receive only the sender and the property name; they must read the new value back
    /// from this instance.
    /// </summary>
    public class AppViewState : IAppViewState, INotifyPropertyChanged
    {
        /// <summary>
        /// Null while nobody subscribes, which is why every setter invokes it with the
        /// null-conditional operator.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// This setter has no equality check, so assigning the same list instance again still
        /// raises the event, for example after its contents were edited in place.
        /// </summary>
        public List<IdeaSearchResult>? SearchIdeasData
        {
            get => _searchIdeasData;
            set
            {
                _searchIdeasData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchIdeasData)));
            }
        }
        /// <summary>
        /// Raises on every assignment, even when the timestamp is unchanged.
        /// </summary>
        public DateTime SearchIdeasLastUpdated {
            get => _searchIdeasLastUpdated;
            set
            {
                _searchIdeasLastUpdated = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchIdeasLastUpdated)));
            }
        }
        public List<GlobalCommentary> GlobalCommentariesData
        {
            get => _globalCommentariesData;
            set
            {
                _globalCommentariesData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GlobalCommentariesData)));
            }
        }
        /// <summary>
        /// This and the other Stored* setters always notify; edits made inside the Asia, Eu or Usa
        /// objects raise nothing until the container is assigned again.
        /// </summary>
        public StoredEventsData StoredEventsData
        {
            get => _storedEventsData;
            set
            {
                _storedEventsData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StoredEventsData)));
            }
        }
        public StoredResearchData StoredResearchData
        {
            get => _storedResearchData;
            set
            {
                _storedResearchData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StoredResearchData)));
            }
        }
        public StoredDashboardData StoredDashboardData
        {
            get => _storedDashboardData;
            set
            {
                _storedDashboardData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StoredDashboardData)));
            }
        }
        public StoredMostReadData StoredMostReadData
        {
            get => _storedMostReadData;
            set
            {
                _storedMostReadData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StoredMostReadData)));
            }
        }
        /// <summary>
        /// Notifies only when the value differs; DateTime equality compares ticks, so reassigning
        /// the same time is silent.
        /// </summary>
        public DateTime GlobalLastUpdated
        {
            get => _globalLastUpdated;
            set
            {
                if (value != _globalLastUpdated)
                {
                    _globalLastUpdated = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GlobalLastUpdated)));
                }
            }
        }
        private bool _showMAArchived;
        public bool ShowMAArchived {
            get => _showMAArchived;
            set
            {
                if (value != _showMAArchived)
                {
                    _showMAArchived = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowMAArchived)));
                }
            }
        }
        /// <summary>
        /// Goes through the property rather than the field so PropertyChanged fires; flipping
        /// always changes the value, so the equality guard never suppresses it.
        /// </summary>
        public void ToggleMAArchived()
        {
                ShowMAArchived = !ShowMAArchived;
        }

        private int _unreadAlertCount;
        /// <summary>
        /// Assigning the current count again raises no event.
        /// </summary>
        public int UnreadAlertCount
        {
            get => _unreadAlertCount;
            set
            {
                if(value != _unreadAlertCount)
                {
                    _unreadAlertCount = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UnreadAlertCount)));
                }
            }
        }

        private bool _showReadAlerts;
        public bool ShowReadAlerts
        {
            get => _showReadAlerts;
            set
            {
                if (value != _showReadAlerts)
                {
                    _showReadAlerts = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowReadAlerts)));
                }
            }
        }
        public void ToggleReadAlerts()
        {
            ShowReadAlerts = !ShowReadAlerts;
        }


        private bool _showSSArchived;
        public bool ShowSSArchived
        {
            get => _showSSArchived;
            set
            {
                if (value != _showSSArchived)
                {
                    _showSSArchived = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSSArchived)));
                }
            }
        }
        public void ToggleSSArchived()
        {
            ShowSSArchived = !ShowSSArchived;
        }

        private CaldarenSite _caldarenSite;
        public CaldarenSite CaldarenSite {
            get => _caldarenSite;
            set
            {
                if (value != _caldarenSite)
                {
                    _caldarenSite = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CaldarenSite)));
                }
            }
        }
        private ViewToggle _viewToggle;
        public ViewToggle ViewToggle
        {
            get => _viewToggle;
            set
            {
                if (value != _viewToggle)
                {
                    _viewToggle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewToggle)));
                }
            }
        }
        /// <summary>
        /// Starts with all four idea types selected. The setter compares list references, so Add or
        /// Remove on this list raises nothing; assign a new list to notify.
        /// </summary>
        private List<Enums.IdeaType> _filters = new List<Enums.IdeaType> { IdeaType.MA, IdeaType.HC, IdeaType.SS, IdeaType.SC };
        public List<Enums.IdeaType> Filters
        {
            get => _filters;
            set
            {
                if (value != _filters)
                {
                    _filters = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Filters)));
                }
            }
        }

        /// <summary>
        /// Starts with a single Overview entry.
        /// </summary>
        private List<Enums.IdeaNavBtns> _ideaNavBtns = new List<Enums.IdeaNavBtns> { Enums.IdeaNavBtns.Overview };
        public List<Enums.IdeaNavBtns> IdeaNavBtns
        {
            get => _ideaNavBtns;
            set
            {
                if (value != _ideaNavBtns)
                {
                    _ideaNavBtns = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IdeaNavBtns)));
                }
            }
        }



        /// <summary>
        /// Starts empty, so UserHasSiteAccess returns false for every site until entries are
        /// assigned.
        /// </summary>
        private List<UserSiteAccess> _userSiteAccesses = new List<UserSiteAccess>();
        public List<UserSiteAccess> UserSiteAccesses
        {
            get => _userSiteAccesses;
            set
            {
                if (value != _userSiteAccesses)
                {
                    _userSiteAccesses = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserSiteAccesses)));
                }
            }
        }



        private UserPreferences? _userPreferences;
        public UserPreferences? UserPreferences
        {
            get => _userPreferences;
            set
            {
                if (value != _userPreferences)
                {
                    _userPreferences = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserPreferences)));
                }
            }
        }

        /// <summary>
        /// True when at least one entry has the given site; duplicate entries change nothing.
        /// Example: two entries for one site, then asking for another site gives false. Where
        /// throws ArgumentNullException if UserSiteAccesses has been set to null.
        /// </summary>
        public bool UserHasSiteAccess(CaldarenSite site)
        {
            return UserSiteAccesses.Where(x => x.Site == site).Any();
        }

        /// <summary>
        /// Each Stored* container is created up front, and each one creates its own regional
        /// objects, so readers can use Asia, Eu or Usa without a null check.
        /// </summary>
        private StoredDashboardData _storedDashboardData = new StoredDashboardData();

        private StoredMostReadData _storedMostReadData = new StoredMostReadData();

        private StoredEventsData _storedEventsData = new StoredEventsData();
        private StoredResearchData _storedResearchData = new StoredResearchData();
        /// <summary>
        /// ActiveUserDevice defines no equality override, so the check below is by reference: a new
        /// object with the same Id and Date still notifies.
        /// </summary>
        private ActiveUserDevice? _activeUserDevice;
        public ActiveUserDevice? ActiveUserDevice
        {
            get => _activeUserDevice;
            set
            {
                if(value != _activeUserDevice)
                {
                    _activeUserDevice = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActiveUserDevice)));
                }
            }
        }

        private List<GlobalCommentary> _globalCommentariesData = new List<GlobalCommentary>();
        /// <summary>
        /// Both timestamps start at local construction time, not DateTime.MinValue.
        /// </summary>
        private DateTime _globalLastUpdated = DateTime.Now;
        /// <summary>
        /// Declared nullable, but starts as an empty list rather than null.
        /// </summary>
        private List<IdeaSearchResult>? _searchIdeasData = new List<IdeaSearchResult>();
        private DateTime _searchIdeasLastUpdated = DateTime.Now;
    }
}
