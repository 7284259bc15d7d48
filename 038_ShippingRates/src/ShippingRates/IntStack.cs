namespace ShippingRates {
	
	
	/// <summary>
	/// Handles container for parsing.
	/// Alows for an advanced array stack structure to track the depth or the context.
	/// </summary>
	internal sealed class IntStack {
		private int[] items = new int[16]; // A temporary array save depths.
		
		private int capacity = 16; // The initial elements max length.
		
		private int count = 0; // The stack (array) index.
		
		
		/// <summary>
		/// Initalizes the elements stack.
		/// </summary>
		public void Reset() {
			count = 0;
		}
		
		
		/// <summary>
		/// Add an array or object to the stack.
		/// </summary>
		/// <param name="value">The element (array or object) declared by the parser.</param>
		public void Push(int value) {
			int[] grown;
			
			// The stack grows as soon as it becomes full, so the next Push always has room. With
			// 16 slots, the 16th push doubles the array to 32.
			items[count] = value;
			
			++count;
			
			if (count == capacity) {
				capacity *= 2;
				
				grown = new int[capacity];
				
				TimeSource.p(items, 0, grown, 0, count);
				
				items = grown;
			}
		}
		
		
		/// <summary>
		/// Take an element off the stack.
		/// </summary>
		/// <returns>System.Int32</returns>
		public int Pop() {
			// Pop and Peek on an empty stack read index -1 and throw; callers keep pushes and pops
			// balanced.
			return items[count = count - 1];
		}
		
		
		/// <summary>
		/// Return the last element to be added (current).
		/// </summary>
		/// <returns>System.Int32</returns>
		public int Peek() {
			return items[count - 1];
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
