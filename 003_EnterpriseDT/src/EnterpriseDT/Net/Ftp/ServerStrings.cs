using System;
using System.Collections;
using System.ComponentModel;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// A collection that stores ServerStrings.
	/// </summary>
	public class ServerStrings : System.Collections.CollectionBase
	{
		/// <summary>
		/// A single handler, not an event: SetChangedHandler replaces whatever was stored, so only
		/// the last handler set is notified of changes.
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler data;

		#region ServerStrings Methods

		/// <summary>
		/// Access an individual FTP server string
		/// </summary>
		public string this[int index]
		{
			get
			{
				return (string) List[index];
			}
			set
			{
				// String equality compares text, so assigning the same text again raises no change
				// notification.
				if ((string) List[index] != value)
				{
					List[index] = value;
					OnPostChanged();
				}
			}
		}

		/// <summary>
		/// Add an FTP server string
		/// </summary>
		public void Add(string str) 
		{
			List.Add(str);	
			OnPostChanged();
		}

		/// <summary>
		/// Add FTP server strings
		/// </summary>
		public void AddRange(string[] strs) 
		{
			foreach (string str in strs)
				List.Add(str);
			// One notification is raised for the whole batch, even when strs is empty.
			OnPostChanged();
		}

		/// <summary>
		/// Indicate whether the given FTP server string exists in the collection or not
		/// </summary>
		public bool Contains(string str) 
		{
			return List.Contains(str);	
		}

		/// <summary> 
		/// Insert an FTP server string in the collection
		/// </summary>
		public void Insert(int index, string str) 
		{
			List.Insert(index, str);
			OnPostChanged();
		}

		/// <summary>
		/// Remove an FTP server string
		/// </summary>
		public void Remove(string str) 
		{
			List.Remove(str);	
			OnPostChanged();
		}

		/// <summary>
		/// Copies all the FTP server strings in the collection to an array at a
		/// specified index.
		/// </summary>
		public void CopyTo(string[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index in the collection or a given FTP server  string.
		/// </summary>
		public int IndexOf(string str)
		{
			return List.IndexOf(str);
		}

		/// <summary>
		/// Returns true if any FTP server string in the collection matches the given
		/// reply.
		/// </summary>
		public bool Matches(string reply)
		{
			// This is a case-insensitive substring test: a stored "ready" matches the reply "220
			// Server READY". A stored empty string matches every reply, and a null reply throws.
			string strUpper = reply.ToUpper();
			for (int i = 0; i < Count; i++)
			{
				string match = this[i];
				if (strUpper.IndexOf(match.ToUpper()) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Handle change to property
		/// </summary>
		private void OnPostChanged()
		{
			if (data != null)
				data(this, new PropertyChangedEventArgs(null));
		}

		/// <summary>
		/// Get the handler notified of changes
		/// </summary>
		internal System.ComponentModel.PropertyChangedEventHandler GetChangedHandler()
		{
			return data;
		}

		/// <summary>
		/// Set the handler notified of changes
		/// </summary>
		internal void SetChangedHandler(System.ComponentModel.PropertyChangedEventHandler value)
		{
			data = value;
		}
		#endregion ServerStrings Methods
	}
}
