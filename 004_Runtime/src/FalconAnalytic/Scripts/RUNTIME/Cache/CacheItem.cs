/*
 * Holds one cached download as attributes of an "item" element: its URL key, its file name inside
 * the cache directory, when it was last used, its local source file's last write time and its size
 * in bytes. Cache creates these in AddItem, reloads them through CacheItemList, and matches on URL
 * and SourceLastWriteTime.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Torbebex.Falcon.RUNTIME.CacheSystem
{
	/// <summary>
	/// Encapsulates a cached item.
	/// </summary>
	[XmlRoot("item")]
	public class CacheItem
	{
		private string url;
		private string filename;
		private DateTime lastUsed;
		/// <summary>
		/// Stays DateTime.MinValue when no local source file existed at construction.
		/// </summary>
		private DateTime sourceLastWriteTime;
		private int size;

		[XmlAttribute("url")]
		public string URL
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}


		[XmlAttribute("filename")]
		public string Filename
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}


		[XmlAttribute("last_used")]
		public DateTime LastUsed
		{
			get
			{
				return lastUsed;
			}
			set
			{
				lastUsed = value;
			}
		}


		[XmlAttribute("source_last_write_time")]
		public DateTime SourceLastWriteTime
		{
			get
			{
				return sourceLastWriteTime;
			}
			set
			{
				sourceLastWriteTime = value;
			}
		}


		[XmlAttribute("size")]
		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}


		/// <summary>
		/// Size is not set here and stays 0 until the caller assigns it, as Cache.AddItem does.
		/// </summary>
		public CacheItem(string url, string originalFilename, string filename, DateTime lastUsed)
		{
			Init(url, originalFilename, filename, lastUsed);
		}


		/// <summary>
		/// originalFilename is only probed on disk for its last write time and is not stored. A
		/// null or empty url or filename throws before any field is set.
		/// </summary>
		void Init(string url, string originalFilename, string filename, DateTime lastUsed)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			if (url == string.Empty)
				throw new ArgumentException("Equals String.Empty", "url");
			if (filename == null)
				throw new ArgumentNullException("filename");
			if (filename == string.Empty)
				throw new ArgumentException("Equals String.Empty", "filename");

			this.url = url;
			this.filename = filename;
			this.lastUsed = lastUsed;

			if (File.Exists(originalFilename))
				this.sourceLastWriteTime = File.GetLastWriteTime(originalFilename);
			else
				this.sourceLastWriteTime = DateTime.MinValue;

		}

		/// <summary>
		/// XmlSerializer uses this when loading items; it skips validation and leaves every field
		/// at its default.
		/// </summary>
		public CacheItem()
		{

		}
	}
}
