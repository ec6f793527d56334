/*
 * Stores items with weights and draws them at random in proportion to those weights, for example
 * from loot tables. Each entry holds a set weight and an active weight, and disabling an entry
 * zeroes only the active one. The list recomputes normalized and cumulative weights lazily:
 * changes mark it stale, and reads through Find, the indexer, the sum property or a draw
 * renormalize first. A draw without repeats disables each picked entry and renormalizes, then
 * re-enables the picked entries at the end.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZALVETIA.Essentials.Math
{
	/// <summary>
	/// This stuff is for randomly selecting an element depending on a probability associated with each element.
	/// Useful for loot tables etc.
	/// </summary>
	public class DataWithProbability<T>
	{
		public T						data;
		private double					_probabilityActual;
		private double					_probabilitySet;
		public double					normalizedProbability;
		/// <summary>
		/// Running total of normalized weights up to and including this entry; when the sum is
		/// positive, the last entry reaches about 1.
		/// </summary>
		public double					summedProbability;

		/// <summary>
		/// The getter returns the active weight, but the setter only stores a new set weight, which
		/// takes effect on the next Enable; setting it also leaves any list's cached sums
		/// unchanged.
		/// </summary>
		public double probability
		{
			get{ return _probabilityActual; }
			set { _probabilitySet = value; }
		}

		public void Disable()
		{
			_probabilityActual = 0;
		}

		public void Enable()
		{
			_probabilityActual = _probabilitySet;
		}

		public DataWithProbability(T _data, double _probability)
		{
			data = _data;
			_probabilitySet = _probability;
			_probabilityActual = _probability;
			summedProbability = 0;
			normalizedProbability = 0;
		} 
	};

	public class ProbabilityList<T> : IEnumerable<T>
	{
		private	List<DataWithProbability<T>>	_list;
		private bool							_isNormalized;
		private double							_probabilityValueSum;

		public int Count
		{
			get{ return (_list != null ? _list.Count : 0); }
		}

		public double probabilityValueSum
		{
			get { _Validate(); return _probabilityValueSum; }
		}

		public ProbabilityList(int capacity)
		{
			_list = new List<DataWithProbability<T>>(capacity);
		}

		private void _Invalidate()
		{
			_isNormalized = false;
		}

		private void _Validate()
		{
			if (!_isNormalized)
			{
				_Normalize();
				_isNormalized = true;
			}
		}

		/// <summary>
		/// With weights 1 and 3 the sum is 4, the normalized weights are 0.25 and 0.75, and the
		/// cumulative values are 0.25 and 1.0. A zero sum returns early and leaves the old
		/// normalized and cumulative values in place.
		/// </summary>
		private void _Normalize()
		{
			_probabilityValueSum = 0;
			if (_list == null) return;

			for (int i = 0; i < _list.Count; i++)
				_probabilityValueSum += _list[i].probability;

			if (_probabilityValueSum == 0) return;

			double summedProbability = 0;
			for (int i = 0; i < _list.Count; i++)
			{
				double normalizedProbability = _list[i].probability / _probabilityValueSum;
				_list[i].normalizedProbability = normalizedProbability;
				summedProbability += normalizedProbability;
				_list[i].summedProbability = summedProbability;
			}
		}

		public void Add(T element, double probability)
		{
			Add(new DataWithProbability<T>(element, probability));
		}

		public void Add(DataWithProbability<T> dataWithProbability)
		{
			if (_list == null)
				_list = new List<DataWithProbability<T>>();
			
			_list.Add(dataWithProbability);
			_Invalidate();
		}

		public DataWithProbability<T> Find(System.Predicate<DataWithProbability<T>> match)
		{
			if (_list != null)
			{
				_Validate();
				return _list.Find(match);
			}
			return null;
		}

		public List<DataWithProbability<T>> FindAll(System.Predicate<DataWithProbability<T>> match)
		{
			if (_list != null)
			{
				_Validate();
				return _list.FindAll(match);
			}
			return null;
		}

		public bool Remove(System.Predicate<DataWithProbability<T>> match)
		{
			if (_list != null)
			{
				int idx = _list.FindIndex(match);
				if (idx >= 0)
				{
					_list.RemoveAt(idx);
					_Invalidate();
					return true;
				}
			}
			return false;
		}

		public void Clear()
		{
			// Dropping the list makes Count 0, so draws return null or default, and a later Add
			// creates a new list.
			_list = null;
			_Invalidate();
		}

		public DataWithProbability<T> this[int index]
		{
			get { _Validate(); return _list[index]; }
			set { _Invalidate(); _list[index] = value; }
		}

		public T GetRandomElement()
		{
			return GetRandomElement(RandomGenerator.random);
		}

		public T GetRandomElement(System.Random random)
		{
			DataWithProbability<T> result = _GetRandomDataElement(random);
			return (result != null ? result.data : default(T));
		}

		/// <summary>
		/// r lies in [0, 1). The first entry with a positive active weight whose cumulative value
		/// reaches r wins, so with cumulative values 0.25 and 1.0 a roll of 0.6 picks the second
		/// entry. Null means no entry qualified.
		/// </summary>
		private DataWithProbability<T> _GetRandomDataElement(System.Random random)
		{
			if (_list == null) return null;
			_Validate();
			int i;
			double r = random.NextDouble();
			for (i = 0; i < _list.Count; i++)
			{
				if (_list[i].probability > 0 && _list[i].summedProbability >= r)
				{
					return _list[i];
				}
			}
			return null;
		}

		private void _EnableAll(List<DataWithProbability<T>> elements)
		{
			for (int i = 0; i < elements.Count; i++)
			{
				elements[i].Enable();
			}

			_Normalize();
			_isNormalized = true;
		}

		public T[] GetRandomElements(int count, bool eachElementOnlyOnce = true)
		{
			return GetRandomElements(RandomGenerator.random, count, eachElementOnlyOnce);
		}

		public T[] GetRandomElements(System.Random random, int count, bool eachElementOnlyOnce = true)
		{
			// Without repeats, asking for more than Count items returns null instead of a partial
			// array.
			if (_list == null || count > Count && eachElementOnlyOnce)
				return null;

			T[] values = new T[count];

			if (!eachElementOnlyOnce)
			{
				for (int trial = 0; trial < count; trial++)
					values[trial] = GetRandomElement(random);
			}
			else
			{
				var picked = new List<DataWithProbability<T>>(count);
				for (int trial = 0; trial < count; trial++)
				{
					var dataElement = _GetRandomDataElement(random);
					// Once every remaining entry is disabled, no pick qualifies, and the rest of
					// the array keeps default(T).
					if (dataElement == null) break;
					values[trial] = dataElement.data;
					dataElement.Disable();
					picked.Add(dataElement);
					// The last pick skips renormalizing because _EnableAll renormalizes anyway.
					if (trial < count - 1)
						_Normalize();
				}
				// Enable restores the stored weights of the picked elements only, including ones
				// set through the probability setter since; elements the caller disabled stay so.
				_EnableAll(picked);
			}

			return values;
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (_list == null)
				yield break;

			foreach (var element in _list)
			{
				yield return element.data;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
