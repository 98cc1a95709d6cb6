// Stand-in for the Parse SDK (ParseObject): a key/value record; SaveAsync stores a copy in memory
// (there is no Parse server), and Fetch reads the stored copy back.
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject : IEnumerable<KeyValuePair<string, object>>
	{
		static readonly Dictionary<string, Dictionary<string, object>> stored = new Dictionary<string, Dictionary<string, object>>();

		Dictionary<string, object> data = new Dictionary<string, object>();

		/// <summary>The key the record is stored under.</summary>
		internal string ObjectId { get; set; }

		public object this[string key]
		{
			get { return data[key]; }
			set { data[key] = value; }
		}

		public ICollection<string> Keys
		{
			get { return data.Keys; }
		}

		public Task SaveAsync()
		{
			lock (stored)
				stored[ObjectId] = new Dictionary<string, object>(data);
			return Task.CompletedTask;
		}

		/// <summary>False when nothing is stored under ObjectId.</summary>
		internal bool Fetch()
		{
			lock (stored)
			{
				Dictionary<string, object> copy;
				if (stored.TryGetValue(ObjectId, out copy))
					data = new Dictionary<string, object>(copy);
				return copy != null;
			}
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
