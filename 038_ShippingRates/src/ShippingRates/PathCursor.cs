namespace ShippingRates {
	
	
	/// <summary>
	/// Path object for queries.
	/// </summary>
	internal sealed class PathCursor {
		private ItemList segments = null; // The path parsed.
		
		private int index = 0; // current element of the Path
		
		
		/// <summary>
		/// Set the path to use.
		/// </summary>
		/// <param name="path">String.</param>
		public void Load(string path) {
			segments = Tokenize(path);
			
			index = 0;
		}
		
		
		/// <summary>
		/// Returns the next keyname of the path if it exists.
		/// </summary>
		/// <returns>System.String</returns>
		public string NextSegment() {
			if (segments != null && HasNext()) {
				return (string)segments.C(index++);
			}
			return null;
		}
		
		
		/// <summary>
		/// Returns true if there are more keyname in the path.
		/// </summary>
		/// <returns>System.Boolean</returns>
		public bool HasNext() {
			return (segments != null && index < segments.r());
		}
		
		
		/// <summary>
		/// This method looks at the path and tells if it uses the dotted/bracket syntax
		/// or is just a normal slash path.
		/// There is no expclicit specifier prefix.
		/// </summary>
		/// <param name="path">String containing the query path.</param>
		/// <returns>System.Boolean</returns>
		public static bool IsJsonPath(string path) {
			int dot;
			
			// Only these types of paths allowed, the rest are handeled as slash paths.
			
			if (HttpHelper.qW(path)) return false; // Not valid.
			
			// A leading '$' always means dotted syntax, and a leading '/' always means slash
			// syntax.
			if (path[0] == '$') return true;
			
			if (path[0] == '/') return false;
			
			// A quoted bracket such as ['a b'] means dotted syntax.
			if (path.IndexOf("['") >= 0 && path.IndexOf("']") > 0) return true;
			
			dot = path.IndexOf('.'); // Scan for '.'.
			
			if (b(dot, path)) return true;
			
			return false;
		}
		
		
		/// <summary>
		/// Tells whether the '.' at the given position separates two keynames.
		/// </summary>
		/// <param name="dot">Position of the first '.'.</param>
		/// <param name="path">String containing the query path.</param>
		/// <returns>System.Boolean</returns>
		private static bool b(int dot, string path) {
			// The dot has to come after at least one character and be followed by a character that
			// is not '.' or '/'. "a.b" qualifies; ".a", "a." and "a./" do not.
			return dot > 0 && path.Length > dot + 1 && path[dot + 1] != '.' && path[dot + 1] != '/';
		}
		
		
		/// <summary>
		/// Splits the query path into its keynames using a minimal state machine.
		/// </summary>
		/// <param name="path">A String containing the querypath.</param>
		/// <returns>ShippingRates.ItemList</returns>
		private static ItemList Tokenize(string path) {
			
			ItemList parts = new ItemList();
			
			int start = 0; // Hold the begin position of the token.
			
			int length = path.Length;
			
			char current; // Current token.
			
			char last = '0'; // Last token.
			
			int i;
			
			if (length <= 0) return parts; // Return empty array.
			
			for (i = 0; i < length; i++) { // Take one char at the time.
				current = path[i];
				
				switch (current) {
					
					case '.':
					
					// Is a '..' dot keyname?
					
					if (last == '.') {
						// ".." is added as its own segment. In "a..b", the second dot adds ".."
						// and the segments are a, .., b.
						parts.Add("..");
					}
					
					else
					
					// discard empty path.
					
					if (i - start > 0) {
						parts.Add(HttpHelper.i(path, start, i));
					}
					
					start = i + 1;
					break;
					
					case '[':
					
					if (i - start > 0) {
						parts.Add(HttpHelper.i(path, start, i));
					}
					
					// The segment starts at '[' so the brackets can be kept or stripped when ']'
					// is reached.
					start = i;
					break;
					
					case ']':
					
					// For ['key'], the bracket and quote on each side are stripped, leaving key.
					// For [0], the segment is kept whole as "[0]".
					if (last == '\'') { // make sure its not a part of a named node
						parts.Add(HttpHelper.i(path, start + 2, i - 1));
					}
					else {
						parts.Add(HttpHelper.i(path, start, i + 1));
					}
					
					start = i + 1;
					break;
					
					case '\\': // Ignore quoting.
					
					break;
				}
				
				last = current;
			}
			
			// Any text after the last separator becomes the final segment.
			if (start < length) {
				parts.Add(HttpHelper.r(path, start));
			}
			
			return parts;
		}
	}
}
