using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torbebex.Falcon.RUNTIME.IO;

namespace Torbebex.Falcon.RUNTIME.CacheSystem
{
	/// <summary>
	/// Manage downloaded files.
	/// The URL is used as a key in order to get the data past a first request.
	/// </summary>
	[XmlRoot("cache")]
	public sealed class Cache
	{
		public class CacheSettings
		{
			private int sizeLimit;
			private int size;

			/// <summary>
			/// Gets or sets the size limit in bytes.
			/// </summary>
			/// <value>The size limit.</value>
			[XmlAttribute("size_limit")]
			public int SizeLimit
			{
				get
				{
					return sizeLimit;
				}
				set
				{
					sizeLimit = value;
				}
			}

			/// <summary>
			/// Gets or sets the size of the cache. Normally you don't change this since this will mess the cached size calculation.
			/// </summary>
			/// <value>The size.</value>
			[XmlIgnore]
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
		}

		//Important pour desesialise sur iOS, cela creer un code static en c++, sinon c'est a l'execution que cela prend conscience de cette classe non referencee et cela ne fonctionne plus comme avant...
		public static void Init()
		{
			EnsureCache();
		}


		#region static state

		protected static bool ensured = false;
		protected static bool areCacheItemsSaved = true;

		protected static string cacheDirFilename = "Caches";
		protected static string settingsFileFilename = "cache_settings.xml";
		protected static string itemsDataFileFilename = "items_data.xml";

		protected static string cacheFullPath = string.Empty;

		protected static CacheSettings settings;
		protected static List<CacheItem> cacheItems;

		protected static string itemLookedFor = string.Empty;
		protected static DateTime itemLastWriteTimeLookedFor = DateTime.MinValue;

		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <value>The settings.</value>
		public static CacheSettings Settings
		{
			get
			{
				return settings;
			}
		}


		/// <summary>
		/// Gets the cache full path.
		/// </summary>
		/// <value>The full path.</value>
		public static string CacheFullPath
		{
			get
			{
				return cacheFullPath;
			}
		}

		public static string GetCacheFullPath()
		{
			return cacheFullPath;
		}

		#endregion

		protected static bool cacheItemMatchPredicate(CacheItem item)
		{
			//Even tought the CacheItem could have a Hashtable field with a key==url to speed this up,
			//we keep the item serialization as small as possible.
			if (itemLookedFor == item.URL) return true;
			return false;
		}

		protected static bool cacheItemMatchPredicate_TakeInCountLastWriteTime(CacheItem item)
		{
			//Even tought the CacheItem could have a Hashtable field with a key==url to speed this up,
			//we keep the item serialization as small as possible.
			//If the item.SourceLastWriteTile==0, there is no source file on the local computer.
			if (itemLookedFor == item.URL && itemLastWriteTimeLookedFor == item.SourceLastWriteTime) return true;
			return false;
		}


		/// <summary>
		/// Gets the items count.
		/// </summary>
		/// <value>The items count.</value>
		public static int GetItemsCount()
		{
			if (cacheItems == null)
			{
				return 0;
			}

			return cacheItems.Count;
		}


		/// <summary>
		/// Adds an item to the cache.
		/// You should use this if for some reason you already have access to the bytes outside the WWW class scope
		/// or call Cache.SaveAll() at the end of the frame.
		/// </summary>
		/// <param name="url">URL.</param>
		public static void AddItem(string url)
		{
			AddItem(url, Path.GetFileName(url));
		}


		/// <summary>
		/// Adds an item to the cache.
		/// You should use this if for some reason you already have access to the bytes outside the WWW class scope
		/// or call Cache.SaveAll() at the end of the frame.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="localFilename">Local filename.</param>
		public static void AddItem(string url, string localFilename)
		{
			if (areCacheItemsSaved)
			{
				Debug.Log("Cache.AddItem: cache needs to be saved");
			}
			areCacheItemsSaved = false;

			Debug.Log("Cache.AddItem added (static): " + url + " ; local: " + localFilename);
			itemLookedFor = url;
			cacheItems.RemoveAll(cacheItemMatchPredicate);
			cacheItems.Add(new CacheItem(url, url, localFilename, DateTime.Now));
		}


		/// <summary>
		/// Adds an item to the cache.
		/// You should use this if for some reason you already have access to the bytes outside the WWW class scope
		/// or call Cache.SaveAll() at the end of the frame.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="bytes">Bytes.</param>
		public static void AddItem(string url, byte[] bytes)
		{
			AddItem(url, url, bytes);
		}


		/// <summary>
		/// Adds an item to the cache.
		/// You should use this if for some reason you already have access to the bytes outside the WWW class scope
		/// or call Cache.SaveAll() at the end of the frame.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="originalFilename">Original filename.</param>
		/// <param name="bytes">Bytes.</param>
		public static void AddItem(string url, string originalFilename, byte[] bytes)
		{
			if (areCacheItemsSaved)
			{
				Debug.Log("Cache.AddItem: cache needs to be saved");
			}
			areCacheItemsSaved = false;

			int bytesLength = bytes.Length;
			if (settings.SizeLimit != default(int) && bytesLength > settings.SizeLimit)
			{
				throw new InvalidOperationException("Item size is superior to cache size limit. Check first against Cache.Instance.CacheSettings.SizeLimit or with Cache.Instance.IsCachable(string, int).");
			}

			string filename = null;
			//Cache item: create a new cache filename OR modify cache item last used and reuse its cache filename
			if (!HasItem(url))
			{
				filename = System.Guid.NewGuid().ToString() + Path.GetExtension(originalFilename);
				cacheItems.Add(new CacheItem(url, originalFilename, filename, DateTime.Now) { Size = bytesLength });
			}
			else
			{
				itemLookedFor = url;
				CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
				filename = item.Filename;
				item.LastUsed = DateTime.Now;
				settings.Size -= item.Size;
				item.Size = bytesLength;
			}

			settings.Size += bytesLength;
			FileStream writeStream = File.Create(cacheFullPath + filename);
			writeStream.Write(bytes, 0, bytesLength);
			writeStream.Close();
			Debug.Log("Cache.AddItem wrote: " + cacheFullPath + filename);
		}


		//Get the last used time for a item specified in the item predicate.
		//This function uses the static last used time field.
		protected static bool LastUsedItemMatchPredicate(CacheItem item)
		{
			if (item.LastUsed < lastUsedTime)
			{
				lastUsedTime = item.LastUsed;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Remove a item from the cache. Use this method to clear a specific item saved in the cache.
		/// </summary>
		/// <param name="url">URL.</param>
		public static void RemoveItem(string url)
		{
			if (!HasItem(url))
			{
				return;
			}

			itemLookedFor = url;
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
			File.Delete(cacheFullPath + item.Filename);
			settings.Size -= item.Size;
			cacheItems.Remove(item);
			areCacheItemsSaved = false;

			SaveAll();

			if (HasItem(url))
				Debug.LogError("URL tjs presente apres remove !!!");
		}

		static protected DateTime lastUsedTime;

		/// <summary>
		/// Private method to remove the last used cache item. 
		/// This method is used to keep the cache size equal or below the item size limit.
		/// </summary>
		static void RemoveLastUsedItem()
		{
			//Remove last used item from the cached items list
			lastUsedTime = DateTime.MaxValue;
			List<CacheItem> found = cacheItems.FindAll(LastUsedItemMatchPredicate);
			CacheItem item = found[found.Count - 1];

			//Delete the cached file from the file system
			File.Delete(cacheFullPath + item.Filename);

			settings.Size -= item.Size;
			cacheItems.Remove(item);
		}


		/// <summary>
		/// Determines whether the cache has an item for the specified url.
		/// </summary>
		/// <returns><c>true</c> if the cache has an item for the specified url; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL.</param>
		public static bool HasItem(string url)
		{
			itemLookedFor = url;
			return cacheItems.Exists(cacheItemMatchPredicate);
		}


		/// <summary>
		/// Determines whether the cache has an item for the specified url that has the same LastWriteTime as the file at the url in the local file system.
		/// </summary>
		/// <returns><c>true</c> if the cache has such an item; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL.</param>
		public static bool HasItemWithSameLastWriteTime(string url)
		{
			itemLookedFor = url;

			if (File.Exists(url))
			{
				itemLastWriteTimeLookedFor = File.GetLastWriteTime(url);
				return cacheItems.Exists(cacheItemMatchPredicate_TakeInCountLastWriteTime);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the cache has an item for the specified url that has the same LastWriteTime as a file in the local file system.
		/// Specify the mediaFilename in order to check against a local system file != from the url.
		/// </summary>
		/// <returns><c>true</c> if the cache has such an item; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL.</param>
		/// <param name="mediaFilename">Local media filename.</param>
		public static bool HasItemWithSameLastWriteTime(string url, string mediaFilename)
		{
			itemLookedFor = url;

			if (File.Exists(mediaFilename))
			{
				itemLastWriteTimeLookedFor = File.GetLastWriteTime(mediaFilename);
				return cacheItems.Exists(cacheItemMatchPredicate_TakeInCountLastWriteTime);
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Determines whether the request dataset with its size is cachable.
		/// </summary>
		/// <returns><c>true</c> if an item of the specified itemSize is cachable; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL.</param>
		/// <param name="itemSize">Item size.</param>
		public static bool IsCachable(string url, int itemSize)
		{
			if (settings.SizeLimit == default(int) || itemSize <= settings.SizeLimit)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Gets the item bytes given a key url.
		/// </summary>
		/// <returns>The item bytes.</returns>
		/// <param name="url">URL.</param>
		public static byte[] GetItemBytes(string url)
		{
			if (!HasItem(url))
			{
				throw new InvalidOperationException("Cache item with url '" + url + "' does not exist. Call HasItem(string) first.");
			}

			itemLookedFor = url;
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
			item.LastUsed = DateTime.Now;

			if (File.Exists(cacheFullPath + item.Filename))
			{
				FileStream readStream = File.Open(cacheFullPath + item.Filename, FileMode.Open);
				byte[] bytes = new byte[readStream.Length];
				readStream.Read(bytes, 0, (int)readStream.Length);
				readStream.Close();
				return bytes;
			}
			else
			{
				Debug.LogError("Cahce.GetItemBytes: Fichier non existant dans le cache !!!!  " + url);
				RemoveItem(url);
				return null;
			}
		}


		/// <summary>
		/// Gets the item path.
		/// </summary>
		/// <returns>The item path.</returns>
		/// <param name="url">URL.</param>
		public static string GetItemPath(string url)
		{
			if (!HasItem(url))
			{
				throw new InvalidOperationException("Cache item with url '" + url + "' does not exist. Call HasItem(string) first.");
			}

			itemLookedFor = url;
			CacheItem item = cacheItems.Find(cacheItemMatchPredicate);
			item.LastUsed = DateTime.Now;

			return cacheFullPath + item.Filename;
		}


		/// <summary>
		/// Saves the settings.
		/// </summary>
		public static void SaveSettings()
		{
			string filePath = cacheFullPath + settingsFileFilename;

			try
			{
				TextWriter writer = new StreamWriter(filePath);
				XmlSerializer serializer = new XmlSerializer(typeof(CacheSettings));
				serializer.Serialize(writer, settings);
				writer.Close();

				Debug.Log("Cache settings saved to: " + filePath);
			}
			catch (Exception ex)
			{
				Debug.LogError("Cache settings NOT saved to: " + filePath);
				Debug.LogError(ex.ToString());
			}
		}


		/// <summary>
		/// Saves the items data.
		/// </summary>
		public static void SaveItemsData()
		{
			string filePath = cacheFullPath + itemsDataFileFilename;
			if (areCacheItemsSaved)
			{
				Debug.Log("Cache items data were saved earlier to: " + filePath);
				return;
			}

			try
			{
				TextWriter writer = new StreamWriter(filePath);
				XmlSerializer serializer = new XmlSerializer(typeof(CacheItemList));
				CacheItemList cacheItemList = new CacheItemList(cacheItems);

				serializer.Serialize(writer, cacheItemList);
				writer.Close();

				Debug.Log("Cache items data saved to: " + filePath);
				areCacheItemsSaved = true;
			}
			catch (Exception ex)
			{
				Debug.LogError("Cache items data NOT saved to: " + filePath);
				Debug.LogError(ex.ToString());
			}
		}


		/// <summary>
		/// Saves the item data and settings together.
		/// </summary>
		public static void SaveAll()
		{
			SaveSettings();
			SaveItemsData();
		}


		/// <summary>
		/// Clears the items data.
		/// </summary>
		public static void ClearItemsData()
		{
			if (areCacheItemsSaved)
			{
				Debug.Log("Cache.ClearItemsData: cache needs to be saved");
			}
			areCacheItemsSaved = false;

			foreach (CacheItem item in cacheItems)
			{
				File.Delete(cacheFullPath + item.Filename);
			}

			cacheItems.Clear();
			SaveItemsData();

			Debug.Log("Cache cleared.");
		}

		/// <summary>
		/// Checks the state of the items.
		/// </summary>
		public static void CheckItems()
		{
			foreach (CacheItem item in cacheItems)
			{
				if (File.Exists(cacheFullPath + item.Filename))
					Debug.Log("Item is cached: " + cacheFullPath + item.Filename);
				else
					Debug.Log("Item is NOT cached: " + cacheFullPath + item.Filename);
			}
		}


		#region internal/private methods

		/// <summary>
		/// Loads the data and ensures the cache directory.
		/// </summary>
		static void EnsureCache()
		{
			if (ensured)
			{
				return;
			}
			ensured = true;

			// Getting path
			switch (Application.platform)
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					cacheFullPath = Path.Combine(Application.persistentDataPath + "/..", cacheDirFilename + "/");
					break;
				case RuntimePlatform.IPhonePlayer:
					cacheFullPath = Path.Combine(Application.dataPath, "../../Library/Caches/");
					break;
				case RuntimePlatform.Android:
					cacheFullPath = Path.Combine(Application.persistentDataPath, cacheDirFilename + "/");
					break;
				case RuntimePlatform.WebGLPlayer:
					cacheFullPath = Path.Combine(Application.persistentDataPath, cacheDirFilename + "/");
					break;
				default:
					// Assume not supported platform
					Debug.LogError("Not supported platform for cache: " + Application.platform.ToString());
					break;
			}

			// Create cache directory if needed
			if (!Directory.Exists(cacheFullPath))
			{
				try
				{
					Directory.CreateDirectory(cacheFullPath);
				}
				catch (Exception ex)
				{
					Debug.LogError("Create Cache Directory " + cacheFullPath + " error\n" + ex.ToString());
				}
			}

			// Load cache settings
			string settingsFilePath = cacheFullPath + settingsFileFilename;
			if (File.Exists(settingsFilePath))
			{
				TextReader reader = new StreamReader(settingsFilePath);
				try
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(CacheSettings));
					settings = (CacheSettings)deserializer.Deserialize(reader);
					Debug.Log("Cache settings loaded from: " + settingsFilePath);
				}
				catch (Exception ex)
				{
					reader.Close();
					reader = new StreamReader(settingsFilePath);
					Debug.LogError("Cache settings loading failed: " + reader.ReadToEnd());
					Debug.LogError(ex.Message);
					Debug.LogError(ex.StackTrace);
					Debug.LogError(ex.Source);
					settings = new CacheSettings();
				}
				finally
				{
					reader.Close();
				}
			}
			else
			{
				settings = new CacheSettings();
			}

			// Load cache items data
			string itemsDataFilePath = cacheFullPath + itemsDataFileFilename;
			if (File.Exists(itemsDataFilePath))
			{
				TextReader reader = new StreamReader(itemsDataFilePath);
				try
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(CacheItemList));
					cacheItems = ((CacheItemList)deserializer.Deserialize(reader)).CacheItems;
				}
				catch (Exception ex)
				{
					Debug.LogError(ex.Message);
					Debug.LogError(ex.StackTrace);
					Debug.LogError(ex.Source);
					cacheItems = new List<CacheItem>();
				}
				finally
				{
					reader.Close();
				}

				Debug.Log("Cache items data loaded from: " + itemsDataFilePath);
			}
			else
			{
				cacheItems = new List<CacheItem>();
			}

			GC.Collect(0);
		}


		private static void OnDestroy()
		{
			Debug.Log("Cache OnDestroy()");
			SaveSettings();
			SaveItemsData();
		}
		#endregion

	}
}
