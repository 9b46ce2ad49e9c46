/*
 * All URL reservations of the http.sys store. Load lists them with their users; Save deletes the
 * reservations removed or changed since and writes the new and changed ones, raising EUrlException
 * with the URL (and the user) it failed on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using EUrlApi;
using EUrlApi.AccessControl;

namespace SybeNix
{
    public class UrlDataCollection : ObservableCollection<UrlData>
    {
        /// <summary>
        /// Reserved entries taken out of the collection; Save deletes their reservations.
        /// </summary>
        private readonly List<UrlData> m_Removed = new List<UrlData>();

        public void Load()
        {
            foreach (KeyValuePair<string, string> reservation in UrlAclApi.Query())
            {
                // scheme://host:port/service/
                Match match = Regex.Match(reservation.Key, @"^(\w+)://([^/]+):(\d+)/(.*?)/?$");
                if (!match.Success)
                {
                    continue;
                }
                UrlData urlData = new UrlData(true) { Scheme = match.Groups[1].Value, Host = match.Groups[2].Value, Port = int.Parse(match.Groups[3].Value), Service = match.Groups[4].Value };
                foreach (string user in UrlAclApi.ReadSddl(reservation.Value))
                {
                    urlData.Users.Add(new User(user));
                }
                Add(urlData);
            }
        }

        public bool allValid()
        {
            return this.All(urlData => urlData.Check() == "");
        }

        public void Save()
        {
            UrlData invalid = this.FirstOrDefault(urlData => urlData.Check() != "");
            if (invalid != null)
            {
                throw new EUrlException(invalid.URL, "", invalid.Check());
            }

            foreach (UrlData urlData in m_Removed.ToList())
            {
                Call(urlData.ReservedUrl, "", () => UrlAclApi.Delete(urlData.ReservedUrl));
                m_Removed.Remove(urlData);
            }

            foreach (UrlData urlData in this)
            {
                if (urlData.Reserved && urlData.ReservedUrl == urlData.URL && urlData.ReservedUsers == urlData.UserNames)
                {
                    continue;
                }
                if (urlData.Reserved)
                {
                    Call(urlData.ReservedUrl, "", () => UrlAclApi.Delete(urlData.ReservedUrl));
                    urlData.Reserved = false;
                }

                List<SecurityIdentifier> sids = new List<SecurityIdentifier>();
                foreach (User user in urlData.Users)
                {
                    // a user Load could only show by its SID stays that SID
                    Call(urlData.URL, user.Name, () => sids.Add(user.Name.StartsWith("S-1-") ? new SecurityIdentifier(user.Name) : LsaApi.LookupName(user.Name)));
                }
                Call(urlData.URL, "", () => UrlAclApi.Set(urlData.URL, UrlAclApi.WriteSddl(sids)));
                urlData.ErrorMessage = "";
                Keep(urlData);
            }
        }

        private static void Call(string url, string user, Action call)
        {
            try
            {
                call();
            }
            catch (Exception exc)
            {
                throw new EUrlException(url, user, exc.Message + " ");
            }
        }

        /// <summary>
        /// Marks the entry as held by the store with its URL and users as they are now.
        /// </summary>
        private static void Keep(UrlData urlData)
        {
            urlData.Reserved = true;
            urlData.ReservedUrl = urlData.URL;
            urlData.ReservedUsers = urlData.UserNames;
        }

        protected override void InsertItem(int index, UrlData item)
        {
            if (item.Reserved && item.ReservedUrl == null)
            {
                Keep(item);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index].Reserved)
            {
                m_Removed.Add(this[index]);
            }
            base.RemoveItem(index);
        }
    }
}
