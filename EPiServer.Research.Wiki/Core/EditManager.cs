/*
 * Tracks short-lived edit locks on wiki pages, one holder per page, kept in memory by a single
 * shared EditManager. GetLock takes or refreshes a lock for the current profile's user name, and
 * IsLocked treats a lock as gone once it is 30 seconds old. ListLockedPages drops locks on pages
 * it can no longer find and returns the rest as loaded pages. All dictionary access goes through
 * one monitor object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;
using EPiServer.Personalization;
using System.Web.Profile;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer.Research.Wiki.Core
{
    public static class WikiExtensions
    {
        public static PageData GetWikiRoot(this PageData pd)
        {
            return WikiManager.Instance.GetWikiRoot(pd.PageLink);
        }
    }

    public struct EditData
    {
        public DateTime Timestamp;
        public string User;
    }

    public class EditManager
    {
        /// <summary>
        /// Monitor object that every member holds while reading or changing _locks, so concurrent
        /// requests see one consistent lock table.
        /// </summary>
        private object _locallock = new object();

        private static EditManager _instance = new EditManager();
        public static EditManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new EditManager();
                return _instance;
            }
        }

        /// <summary>
        /// Maps each locked page to the user holding it and when the lock was last taken or
        /// refreshed; an entry stays until it is released or IsLocked finds it expired.
        /// </summary>
        private Dictionary<PageReference, EditData> _locks;

        public EditManager()
        {
            _locks = new Dictionary<PageReference, EditData>();
        }

        public bool GetLock(PageReference id)
        {
            lock (_locallock)
            {
                // IsLocked takes the same monitor; C# monitors are re-entrant on one thread, so
                // this nested lock does not deadlock.
                if (IsLocked(id))
                {
                    // Another user's live lock blocks the caller; when the caller already holds
                    // the lock, execution falls through and only the timestamp is renewed.
                    if (_locks[id].User != EPiServerProfile.Current.UserName)
                        return false;
                }

                EditData ed = new EditData();
                ed.Timestamp = DateTime.Now;
                ed.User = EPiServerProfile.Current.UserName;
                // The indexer either adds the entry or overwrites an expired or own one, so an
                // editor must call GetLock again within 30 seconds to keep the page.
                _locks[id] = ed;
            }

            return true;
        }

        public void ReleaseLock(PageReference id)
        {
            lock (_locallock)
            {
                if (_locks.ContainsKey(id))
                    _locks.Remove(id);
            }
        }

        public EPiServerProfile WhoLocked(PageReference pr)
        {
            lock (_locallock)
                return EPiServerProfile.Get(_locks[pr].User);
        }

        public PageDataCollection ListLockedPages()
        {
            List<PageReference> listPr;
            lock (_locallock)
                listPr = _locks.Keys.ToList();
            PageListDB pList = new PageListDB();

            foreach (PageReference pr in listPr)
            {
                // A locked page that is not among the pages listed from the start page is
                // released.
                if (!pList.ListAll(PageReference.StartPage).Contains(pr))
                {
                    ReleaseLock(pr);
                }
            }

            // IsLocked removes expired entries as a side effect, so this also purges stale locks
            // before loading pages.
            listPr.RemoveAll(pr => !IsLocked(pr));
            PageDataCollection pc = new PageDataCollection(listPr.Select(pr => DataFactory.Instance.GetPage(pr)).ToArray());
            return pc;
        }

        public bool IsLocked(PageReference id)
        {
            lock (_locallock)
            {
                if (!_locks.ContainsKey(id))
                    return false;

                // A lock taken 29 seconds ago is still live; one taken 31 seconds ago falls
                // through and is removed here.
                if ((DateTime.Now - _locks[id].Timestamp).TotalSeconds < 30)
                    return true;

                _locks.Remove(id);
            }

            return false;
        }
    }
}
