using System;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// It is recommended that you use more specific interfaces to ensure that you are not passing this object around as a dependency.
	/// </summary>
	public abstract class CircularEventDispatcher<T> where T : class 
	{
		private int numListeners;

		protected uint dispatchIteration;

		protected T[] listeners;
		protected bool[] isOccupied;
		private int[] hashCodes;
		/// <summary>
		/// Stamps each slot with dispatchIteration at insertion, for subclasses to compare.
		/// </summary>
		protected uint[] addedOnDispatchIteration;
		private int nextFreeIndex;

		protected int capacity;
		private int growthStepSize;

		protected abstract void dispatchToListeners();

		public CircularEventDispatcher(int capacity, int growthStepSize)
		{
			this.capacity = capacity;
			this.growthStepSize = growthStepSize;

			listeners = new T[capacity];
			isOccupied = new bool[capacity];
			hashCodes = new int[capacity];
			addedOnDispatchIteration = new uint[capacity];
		}

		public int NumListeners
		{
			get{ return numListeners; }
		}

		/// <summary>
		/// Adds a listener at a unique hashcode. Can be grow if not enough available slots
		/// </summary>
		/// <param name="listener">Listener.</param>
		public void AddUniqueListener(T listener)
		{
			var hashCode = listener.GetHashCode();

			//starting from the next available index, iterate through to check existing
			//hashCodes. also finds next available free index for inserting while we're at it.
			int i = 0;
			int freeIndex = -1;
			int nextFreeIndexTemp = nextFreeIndex;
			// Scans every slot, wrapping from the cursor, both to detect duplicates and to take
			// the first free slot found.
			for (; i < capacity; i++)
			{
				if (nextFreeIndexTemp == capacity)
				{
					nextFreeIndexTemp = 0;
				}

				if (hashCodes[nextFreeIndexTemp] == hashCode)
				{
					throw new Exception("Listener already exists in collection");
				}

				if (freeIndex == -1 && isOccupied[nextFreeIndexTemp] == false)
				{
					freeIndex = nextFreeIndexTemp;
				}

				//check the next one
				nextFreeIndexTemp++;
			}

			if (freeIndex == -1)
			{
				// No free slot remains. For example, a full capacity of 4 with step 4 grows to 8
				// and uses index 4.
				freeIndex = grow();
			}

			//move the index cursor to the next available free index
			nextFreeIndex = freeIndex + 1;

			listeners[freeIndex] = listener;
			isOccupied[freeIndex] = true;
			hashCodes[freeIndex] = hashCode;
			addedOnDispatchIteration[freeIndex] = dispatchIteration;
			numListeners++;
		}

		/// <summary>
		/// Adds a listener (can be double added) at an empty index. Can be grow if not enough available slots.
		/// </summary>
		public void AddListener(T listener)
		{
			//starting from the next available index, iterate through to find the first available
			//free index to insert.
			int i = 0;
			int freeIndex = -1;
			for (; i < capacity; i++)
			{
				// Moves the shared cursor directly, wrapping at capacity. Duplicates are allowed
				// here.
				if (nextFreeIndex == capacity)
				{
					nextFreeIndex = 0;
				}
				if (isOccupied[nextFreeIndex] == false)
				{
					freeIndex = nextFreeIndex;
					nextFreeIndex++;
					break;
				}

				//check the next one
				nextFreeIndex++;
			}

			if (freeIndex == -1)
			{
				freeIndex = grow();

				// The cursor may already equal capacity, so it is moved past the new slot.
				nextFreeIndex = freeIndex + 1;
			}

			listeners[freeIndex] = listener;
			isOccupied[freeIndex] = true;
			hashCodes[freeIndex] = listener.GetHashCode();
			addedOnDispatchIteration[freeIndex] = dispatchIteration;
			numListeners++;
		}

		private int grow()
		{
			// Existing slots keep their indices. New slots are appended at the end.
			var newCapacity = capacity + growthStepSize;

			Debug.Log("Growing to " + newCapacity);

			var newListeners = new T[newCapacity];
			var newIsOccupied = new bool[newCapacity];
			var newHashCodes = new int[newCapacity];
			var newAddedOnDispatchIteration = new uint[newCapacity];

			for (int i = 0; i < capacity; i++)
			{
				newListeners[i] = listeners[i];
				newIsOccupied[i] = isOccupied[i];
				newHashCodes[i] = hashCodes[i];
				newAddedOnDispatchIteration[i] = addedOnDispatchIteration[i];
			}

			var firstNewIndex = capacity;

			listeners = newListeners;
			isOccupied = newIsOccupied;
			hashCodes = newHashCodes;
			addedOnDispatchIteration = newAddedOnDispatchIteration;

			capacity = newCapacity;

			return firstNewIndex;
		}

		public void RemoveListener(T listener)
		{
			var hashCode = listener.GetHashCode();
			for (int i = 0; i < capacity; i++)
			{
				// Clears only the lowest-index slot with this hash code. The cursor is not moved,
				// so the freed slot is reused once the cursor wraps round to it. If nothing
				// matches, nothing changes.
				if (hashCodes[i] == hashCode)
				{
					listeners[i] = null;
					isOccupied[i] = false;
					hashCodes[i] = 0;
					numListeners--;
					break;
				}
			}
		}
	}
}
