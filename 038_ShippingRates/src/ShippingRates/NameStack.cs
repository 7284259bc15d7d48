namespace ShippingRates {
	
	
	/// <summary>
	/// Holds the markup tags to be inserted if the user have specified this option.
	/// </summary>
	internal sealed class NameStack {
		string[] names = new string[16]; // The markup array.
		
		int[] counters = new int[16]; // Count helper.
		
		int capacity = 16; // The initial elements max length.
		
		int count = 0; // The stack (array) index.
		
		int pending = 0;
		
		
		/// <summary>
		/// Add an element to the stack.
		/// </summary>
		/// <param name="name">Markup character to save.</param>
		public void Push(string name) {
			// This stack grows before it writes, unlike IntStack. The names and counters arrays
			// always keep the same length.
			if (count == capacity) {
				capacity *= 2;
				
				string[] grownNames = new string[capacity];
				
				TimeSource.p(names, 0, grownNames, 0, count);
				
				names = grownNames;
				
				int[] grownCounters = new int[capacity];
				
				TimeSource.p(counters, 0, grownCounters, 0, count);
				
				counters = grownCounters;
			}
			names[count] = name;
			
			// Every new entry starts its counter at zero. When condenseArrays is set, PushMarkup
			// then sets '[' entries to -1, so the first IncrementTop gives index 0.
			counters[count] = 0;
			
			count++;
		}
		
		
		/// <summary>
		/// Remove an element from the stack.
		/// </summary>
		public void Pop() {
			// Pop only lowers the count, so the old name stays in its slot until a later Push
			// writes over it.
			count--;
		}
		
		
		/// <summary>
		/// Set the containers counter value.
		/// </summary>
		/// <param name="value">INT containing the current set of keynames per object.</param>
		public void SetPendingIndex(int value) {
			pending = value;
		}
		
		
		/// <summary>
		/// Get the last element to be added (current).
		/// </summary>
		/// <returns>System.String</returns>
		public string Peek() {
			return names[count - 1];
		}
		
		
		/// <summary>
		/// Set the current elements keyname counter.
		/// </summary>
		/// <param name="value">Int.</param>
		public void SetTopIndex(int value) {
			counters[count - 1] = value;
		}
		
		
		/// <summary>
		/// Increments the current elements keyname counter.
		/// </summary>
		public void IncrementTop() {
			counters[count - 1]++;
		}
		
		
		/// <summary>
		/// Get the number of elements in the stack (length).
		/// </summary>
		/// <returns>System.Int32</returns>
		public int GetCount() {
			return count;
		}
	}
}
