using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME.CacheSystem
{
	/// <summary>
	/// Cache item list, for serlialize the cache items files
	/// </summary>
	[XmlRoot("cache_items")]
	public class CacheItemList
	{
		private List<CacheItem> cacheItems = new List<CacheItem>();

		[XmlElement("item")]
		public List<CacheItem> CacheItems
		{
			get
			{
				return cacheItems;
			}
			set
			{
				cacheItems = value;
			}
		}


		[XmlIgnore]
		public bool CacheItemsSpecified
		{
			get
			{
				return cacheItems != null && cacheItems.Count > 0;
			}
			set
			{
				//this sucks but keeps XmlSerializer happy
			}
		}


		public CacheItemList(List<CacheItem> cacheItems)
		{
			this.cacheItems = cacheItems;
		}

		public CacheItemList()
		{

		}
	}
}
