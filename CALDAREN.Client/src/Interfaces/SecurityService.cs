using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Shared.Requests;

namespace CALDAREN.Client.Interfaces
{
    public interface ISecurity
    {
        /// <summary>
        /// Gets the root url for the site in the correct environment
        /// </summary>
        /// <param name="site">Site</param>        
        /// <returns>The site url</returns>
        string GetCaldarenSiteRootUrl(CaldarenSite site);

        /// <summary>
        /// Gets the user id for the site specified, to be passed to the site for security handling
        /// </summary>        
        /// <param name="site">Site</param>        
        /// <returns>The user id guid as a string</returns>
        string GetUserIdForSite(CaldarenSite site);

        /// <summary>
        /// Get the user site access from state.  This is useful so we don't have to re-fetch security data from the database each time we want to check access.  If they don't have access it will throw an exception
        /// </summary>
        /// <param name="site">Site</param>        
        /// <returns>User site access</returns>
        UserSiteAccess GetUserSiteAccessFromState(CaldarenSite site);

        /// <summary>
        /// Get the users site accesses
        /// </summary>        
        /// <returns>List of User site access</returns>
        Task<List<UserSiteAccess>> GetUserSiteAccesses();

        /// <summary>
        /// Generate a secure file url with a time limit and user id encrypted that accesses the secure file server endpoint 
        /// </summary>
        /// <param name="site">Current Site</param>
        /// <param name="id">The id of the file</param>
        /// <param name="minuets">This many minuets from now the link isn't used to</param>
        /// <returns>An encrypted url to access the secure file</returns>
        string GenerateSecureFileUrl(CaldarenSite site, string id, int minuets);

        /// <summary>
        /// Replaces secure file url's within the specified input.  This is used instead of replacing anchor tags as the file URL is encrypted and requires the server endpoint
        /// It replaces resources/fileviewer/filename.  There can be multiple in the input, as is the markdown text.
        /// https://localhost:44349/resources/fileviewer/c8a34346-2c7e-4b25-ab19-1d77f22b6882 or even single quloted hrefs href=\"https://localhost:44349/resources/fileviewer/df32607e-926a-4e7c-9a22-d780766cf217\"
        /// </summary>
        /// <param name="site">Current Site</param>
        /// <param name="input">HTML or markdown to replace the urls in</param>
        /// <returns>HTML or markdown with the urls replaced with encrypted URL that links to the server endpoint</returns>
        string ReplaceSecureUrls(CaldarenSite site, string input);

        /// <summary>
        /// Generates a response that contains urls relevent to the caldaren commentary site to download pdf for specified commentary ids passed.
        /// Returns a correspoding list of file ids as well, so they can be shown in the correct order
        /// This is separate to GenerateSecureFileUrl, because the endpont is on the Commentary LMS, so we need to deal with the network request
        /// </summary>
        /// <param name="site">Current Site</param>
        /// <param name="ideaGuid">The id of the idea being accessed</param>
        /// <param name="commentaryIds">The commentary ids to combine into a pdf</param>
        /// <returns>A response that contains urls relevent to the caldaren commentary site to download pdf for specified commentary ids passed.  Also returns a correspoding list of file ids so they can be shown in the order of the commentaryids supplied</returns>
        Task<CaldarenSiteGeneratePdfResponse> GenerateCommentaryPdfUrlResponse(CaldarenSite site, string ideaGuid, List<int> commentaryIds);

        /// <summary>
        /// Assigns a random guid to the browser to track only being active on one page at a time.  This returns the guid so it can be subsequently checked
        /// This wires into signalR for checking if a device is active or not
        /// </summary>        
        /// <returns>The active user device with the id used</returns>
        Task<ActiveUserDevice> SetActiveUserDevice();

        /// <summary>
        /// Removes the device from being active.  Calls stopcharts on idea upon removal to save data when users leave the page
        /// </summary>
        /// <param name="postModel">The active user device</param>        
        Task RemoveActiveUserDevice(ActiveUserDevice postModel);

        /// <summary>
        /// Checks to see if the device used is active.  When pages query for data, we do check it is the active device, otherwise we stop charts and prevent any further send data
        /// </summary>
        /// <param name="postModel">The active user device</param>        
        /// <returns>If active or not</returns>
        Task<bool> IsActiveUserDeviceAvailable(ActiveUserDevice postModel);
    }

#pragma warning disable CS1591
    /// <summary>
    /// Site access is read from the shared app state rather than fetched, so the state methods and
    /// URL builders work only once UserSiteAccesses there has been populated.
    /// </summary>
    public class SecurityService : ISecurity
    {
        private readonly IEncrypt _encryptService;
        private readonly IAppViewState _state;
        private NavigationManager _navigationManager;
        private readonly HttpClient _http;

        public SecurityService(IHttpClientFactory clientFactory, NavigationManager navigationManager, IEncrypt encryptService, IAppViewState state)
        {
            _navigationManager = navigationManager;
            _encryptService = encryptService;
            _state = state;
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public string GetCaldarenSiteRootUrl(CaldarenSite site)
        {
            // Any site other than Asia and Eu, including enum values added later, falls through to
            // the US root.
            switch (site)
            { 
                case CaldarenSite.Asia: return "https://asia.research-portal.example";                
                case CaldarenSite.Eu: return "https://eu.research-portal.example";                
                default: return "https://us.research-portal.example";                
            }                        
        }

        public string GetUserIdForSite(CaldarenSite site)
        {
            return GetUserSiteAccessFromState(site).UserID.ToString();
        }

        public UserSiteAccess GetUserSiteAccessFromState(CaldarenSite site)
        {
            // SingleOrDefault throws InvalidOperationException if the state holds two entries for
            // one site. It returns null only when none match.
            var result = _state.UserSiteAccesses.Where(x => x.Site == site).SingleOrDefault();

            // A missing entry counts as no access. GetUserIdForSite and both URL builders
            // therefore throw for a site the user cannot use.
            if (result == null)
            {
                throw new Exception("User tried to access a site they do not have access to");
            }

            return result;
        }

        public async Task<List<UserSiteAccess>> GetUserSiteAccesses()
        {
            var response = await _http.GetAsync("api/Security/SiteAccess");
            var result = await response.Content.ReadFromJsonAsync<List<UserSiteAccess>>();

            return result;
        }

        public string GenerateSecureFileUrl(CaldarenSite site, string id, int minuets)
        {
            var url = GetCaldarenSiteRootUrl(site);

            // The "u" format does not convert time zones and always appends Z, so ToUniversalTime
            // must come first or local time would be labelled as UTC. The result looks like
            // yyyy-MM-dd HH:mm:ssZ.
            var expiryDate = DateTime.Now.AddMinutes(minuets).ToUniversalTime().ToString("u"); //sortable +1 GMT/UTC

            // Only the expiry is encrypted, while id and userId travel as plain query values.
            // UrlEncode stops characters such as + or & in the ciphertext from altering the query.
            var code = HttpUtility.UrlEncode(_encryptService.EncryptString(expiryDate));

            return url + "/resources/fileviewerapi?id=" + id + "&userId=" + GetUserIdForSite(site) + "&code=" + code;
        }

        public string ReplaceSecureUrls(CaldarenSite site, string input)
        {
            // For a string, ToString gives back the same value, so this is just a working variable
            // that the replacements build on. A null input throws here.
            string inputCopy = input.ToString();

            // Group 1 captures a double-quoted value, a single-quoted value or an unquoted run up to
            // whitespace, without its quotes.
            Regex regex = new Regex("href\\s*=\\s*(?:\"(?<1>[^\"]*)\"|'(?<1>[^']*)'|(?<1>\\S+))", RegexOptions.IgnoreCase);  //anchor tags

            MatchCollection matches = regex.Matches(input);
            foreach (Match m in matches)
            {
                // For href="X", href='X' or HREF = "X" this leaves X.
                var url = m.Groups[1].Value;

                // A match always starts with href, so the marker can never sit at index 0.
                // Generated links contain fileviewerapi? rather than fileviewer/, so they are not
                // picked up again.
                if (m.Value.IndexOf("resources/fileviewer/") > 0)
                {
                    // The file id is everything after the last slash, so
                    // .../resources/fileviewer/abc gives abc.
                    var fileId = url.Substring(url.LastIndexOf('/') + 1);

                    var newUrl = GenerateSecureFileUrl(site, fileId, 30);//30 minuets just for a download

                    // Replace swaps every occurrence in the whole text at once. Later matches of
                    // the same link find nothing left to replace, so all copies share the first
                    // generated URL.
                    inputCopy = inputCopy.Replace(url, newUrl);
                }
            }

            return inputCopy;
        }

        public async Task<CaldarenSiteGeneratePdfResponse> GenerateCommentaryPdfUrlResponse(CaldarenSite site, string ideaGuid, List<int> commentaryIds)
        {
            //add a code with the expiry date 
            var expiryDate = DateTime.UtcNow.AddDays(1).ToString("u");

            CaldarenSiteGeneratePdfRequest request = new()
            {
                code = _encryptService.EncryptString(expiryDate),
                commentaryItems = string.Join('|', commentaryIds.Select(i => i.ToString()).ToArray()),
                ideaguid = ideaGuid,
                userID = GetUserIdForSite(site),
                url = GetCaldarenSiteRootUrl(site) + "/Admin/Commentary/CommentaryConsolidatorApi"
            };

            var postRequest = await _http.PostAsJsonAsync("api/Security/GeneratePdfs", request);
            var result = await postRequest.Content.ReadFromJsonAsync<CaldarenSiteGeneratePdfResponse>();

            return result;
        }

        public async Task<ActiveUserDevice> SetActiveUserDevice()
        {
            // Date is local time, while the expiry codes use UTC.
            ActiveUserDevice postModel = new ActiveUserDevice()
            {
                Id = Guid.NewGuid(),
                Date = DateTime.Now
            };

            // The response is not checked, so the new device is returned whether or not the server
            // stored it.
            await _http.PostAsJsonAsync("api/Security/SetActiveUserDevice", postModel);

            return postModel;
        }

        public async Task RemoveActiveUserDevice(ActiveUserDevice postModel)
        {
            await _http.PostAsJsonAsync("api/Security/RemoveActiveUserDevice", postModel);
        }

        public async Task<bool> IsActiveUserDeviceAvailable(ActiveUserDevice postModel)
        {
            var response = await _http.PostAsJsonAsync("api/Security/IsActiveDeviceAvailable", postModel);
            // ReadFromJsonAsync<bool> throws JsonException if the body is not a JSON boolean.
            var result = await response.Content.ReadFromJsonAsync<bool>();

            return result;
        }
    }
#pragma warning restore CS1591
}
