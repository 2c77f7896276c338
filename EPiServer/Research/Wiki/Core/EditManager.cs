/*
 * Keeps an in-memory record of which user is editing each page, keyed by page reference and
 * expiring 30 seconds after the last stamp. GetLock stores the current profile's user name with
 * the current time, and IsLocked removes an expired entry when it checks it. Every dictionary
 * access goes through the single lock object. ListLockedPages copies the keys under that lock,
 * then filters them and loads the pages.
 */
using System;
using System.Collections.Generic;
using EPiServer.Personalization;
using System.Linq;
using EPiServer;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Core {
	public class EditManager {
		private static EditManager _instance = new EditManager();

		#region +Instance

		public static EditManager Instance { get { if (_instance == null)
					_instance = new EditManager();
				 return _instance; } }

		#endregion

		#region -Create

		public EditManager() {
			_locks = new Dictionary<PageReference, EditData>();
		}

		#endregion

		#region +GetLock

		/// <summary>
		/// Returns true if lock was acquired
		/// </summary>
		public bool GetLock(PageReference id) {
			lock ( _locallock ) {
				// An expired entry from another user is removed here, so it no longer blocks; the
				// nested lock is re-entrant.
				if ( IsLocked(id) ) {
					if ( _locks[ id ].User != EPiServerProfile.Current.UserName )
						return false;
				}
				EditData ed = new EditData();
				ed.Timestamp = DateTime.Now;
				ed.User = EPiServerProfile.Current.UserName;
				// When the same user calls again, the timestamp is refreshed, extending the lock.
				_locks[ id ] = ed;
			}
			return true;
		}
		#endregion

		#region +ReleaseLock()

		public void ReleaseLock(PageReference id) {
			lock ( _locallock ) {
				if ( _locks.ContainsKey(id) )
					_locks.Remove(id);
			}
		}
		
		#endregion

		private object _locallock = new object();
		#region +WhoLocked()

		public EPiServerProfile WhoLocked(PageReference pr) {
			lock ( _locallock )
				return EPiServerProfile.Get(_locks[ pr ].User);
		}

		Dictionary<PageReference, EditData> _locks;
		#endregion

		#region +ListLockedPages()

		public PageDataCollection ListLockedPages() {
			List<PageReference> list;
			lock ( _locallock )
				list = _locks.Keys.ToList();
			// Each IsLocked call takes the lock on its own and removes expired keys as it goes.
			list.RemoveAll(pr => !IsLocked(pr));
			return new PageDataCollection(list.Select(pr => DataFactory.Instance.GetPage(pr)).ToArray());
		}

		#endregion

		/// <summary>
		/// Auto removes expired locks
		/// </summary>
		public bool IsLocked(PageReference id) {
			lock ( _locallock ) {
				if ( !_locks.ContainsKey(id) ) return false;
				// For example, a stamp at 10:00:00 still counts as locked at 10:00:29, but is
				// removed at 10:00:30.
				if ( (DateTime.Now - _locks[ id ].Timestamp).TotalSeconds < 30 ) return true;
				_locks.Remove(id);
			}
			return false;
		}
	}
}
