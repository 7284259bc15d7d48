namespace ShippingRates {
	
	
	/// <summary>
	/// BackingCode class for JSON parsing.
	/// </summary>
	internal sealed class JsonParser : ITimeoutProvider
	    {
		private int tokenStart; // Marks the beginning of the current token.
		
		private IntStack containers = new IntStack(); // Array or Object containers stack.
		
		private NameStack markup = null; // JSON markup stack container.
		
		protected internal XmlEntry BuildNode = null; // The DOM element being built.
		
		protected internal XmlEntry CurrentNode = null; // Result of the last path query.
		
		private int position = 0; // Parser's Pos.
		
		private int phase = 0; // Parser's Phase.
		
		private string packet = null; // Packet.
		
		private string realPath = "";  // Last matched real path.
		
		private int escapeCount = 0; // Used to skip escaped characters.
		
		private int unescapeMode = 0; // Used for unescaping values.
		
		private bool trimQuotes = false; // TrimValues.
		
		private bool unescapeValues = false; // UnescapeValues.
		
		private int pathMode = 0; // Path syntax mode.
		
		private bool buildDom = false; // BuildDom.
		
		private bool reportRealPath = true; // ReportRealPath.
		
		private char previousChar = '\0'; // Previous token
		
		private bool jsonpCallback = false; // Jsonp callback detection.
		
		private bool simpleValue = false; // True only for values outside of any container.
		
		private bool allowIncomplete = false; // Alows incomplete documents.
		
		private bool insertMarkup = false; // Insert markup characters.
		
		private bool forceArray = false; // Force array in DOM.
		
		private bool cacheContent = true; // CacheContent.
		
		private bool condenseArrays = false; // Condences arrays.
		
		private bool notifyBeforePop = false; // Report closing markup before popping it.
		
		private bool rawValues = false; // Return raw values from the packet.
		
		private IHttpResponse owner = null;
		
		
		/// <summary>
		/// BackingCode constructor.
		/// </summary>
		/// <param name="owner">Proxy component (owner).</param>
		/// <param name="context">File base class reference.</param>
		public JsonParser(object owner, object context) : 
				base(context) {
            if (owner is IHttpResponse)
            {
                this.owner = (IHttpResponse)owner;
            }
            Initialize();
		}
		
		
		/// <summary>
		/// Initalizes private class variables.
		/// </summary>
		private void Initialize() {
			previousChar = '\0';
				
			escapeCount = 0;
				
			position = 0;
				
			phase = 0;
				
			jsonpCallback = false;
				
			simpleValue = false;
				
			containers.Reset();
				
			markup = null;
				
			tokenStart = 1;
				
			packet = null;
				
			BuildNode = null;
				
			CurrentNode = null;
			
			((IConfigurable)this).y("utf-8");
		}
		
		
		/// <summary>
		/// Resets the class.
		/// </summary>
		public void Clear() {
			Initialize();
				
			realPath = "";
			
			X(null);
		}
		
		
		/// <summary>
		/// Custom creation of the input data to be parsed.
		/// This override handles the CacheContent setting.
		/// </summary>
		/// <param name="request">Data object as obtained from the local cache.</param>
		/// <returns>System.String</returns>
		protected internal override string t(FieldReader request) {
			bool skip = !request.C("CacheContent");
			
			if (!skip) {
				skip = !request.r();
				
				if (!skip) {
					return "" + IncludesText();
				}
				
				SetIncludeText(request.h());
			}
			else {
				return base.t(request);
			}
			return "";
		}
		
		
		/// <summary>
		/// BuildDom property getter.
		/// </summary>
		/// <returns>Boolean.</returns>
		public bool IsStreamOnly() {
			return buildDom;
		}
		
		
		/// <summary>
		/// BuildDom property setter.
		/// </summary>
		/// <param name="value">Boolean.</param>
		public void SetStreamOnly(bool value) {
			buildDom = value;
		}
		
		
		/// <summary>
		/// Use CacheContent to cache keyvalue pairs insted of the whole file/packet.
		/// This method tells the parser to only cache fully parsed values (Not including)
		/// the root there may be unclosed markup.
		/// </summary>
		/// <param name="value">Boolean to turn this switch on/off.</param>
		public void SetIncludeText(bool value) {
			cacheContent = value;
		}
		
		
		/// <summary>
		/// Use CacheContent to cache keyvalue pairs insted of the whole file/packet.
		/// This method tells us is only complete nodes are cached.
		/// </summary>
		/// <returns>Boolean.</returns>
		public bool IncludesText() {
			return cacheContent;
		}
		
		
		/// <summary>
		/// Gets the children of the node found by the last query.
		/// </summary>
		/// <returns>ShippingRates.ItemList</returns>
		public ItemList CurrentMatches() {
			if (CurrentNode == null) {
				return new ItemList();
			}
			
			return CurrentNode.l();
		}
		
		
		/// <summary>
		/// Return the name of the last node.
		/// Only available if DOM is being built.
		/// </summary>
		public string CurrentText() {
			if (CurrentNode == null) {
				return "";
			}
			
			return CurrentNode.T();
		}
		
		
		/// <summary>
		/// Return the name of the last node's parent.
		/// Only available if DOM is being built.
		/// </summary>
		public string ParentText() {
			if (CurrentNode == null || CurrentNode.B() == null) {
				return "";
			}
			
			return CurrentNode.B().T();
		}
		
		
		/// <summary>
		/// Returns true if the path exists.
		/// </summary>
		/// <param name="path">String holding the path.</param>
		/// <returns>System.Boolean</returns>
		public bool SelectExists(string path) {
			bool jsonPath = IsJsonPathQuery(path);
			
			// An empty path, or "@" or "." on their own, are never treated as queries.
			if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : ".")) {
				return false;
			}
			
			if (BuildNode == null) {
				return false;
			}
			
			return !(FindNode(path, jsonPath) == null);
		}
		
		
		/// <summary>
		/// RealPath property getter.
		/// </summary>
		/// <returns>String.</returns>
		public string GetResult() {
			return realPath;
		}
		
		
		/// <summary>
		/// Moves to the node at the requested path.
		/// This method SET the current data member to the new node.
		/// </summary>
		/// <param name="path">The path to move to.</param>
		public void Select(string path) {
			bool jsonPath = IsJsonPathQuery(path);
			
			if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : ".")) {
				return;
			}
			
			if (!TrySelect(path, jsonPath)) {
				throw new EngineException(10233, "Invalid XPath.");
			}
		}
		
		
		/// <summary>
		/// This is helper method to allow reuse of XPathQuery() where we need to find the
		/// query type and deduce the location.
		/// </summary>
		/// <param name="path">Path to query.</param>
		/// <param name="jsonPath">XPath type.</param>
		/// <returns>System.Boolean</returns>
		public bool TrySelect(string path, bool jsonPath) {
			XmlEntry found;
			
			if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : ".")) {
				return false;
			}
			
			if (BuildNode == null) {
				throw new EngineException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			
			found = FindNode(path, jsonPath);
			
			if (found != null) {
				CurrentNode = found;
				
				if (reportRealPath) // RRP.
				{
					realPath = found.m(jsonPath);
				}
				else { // Just use the requested path.
					realPath = path;
				}
			}
			
			return !(found == null);
		}
		
		
		/// <summary>
		/// Returns a reference to the object at the given path.
		/// This method does NOT alter the current status of the class no properties are affected.
		/// </summary>
		/// <param name="path">String holding the query path.</param>
		/// <param name="jsonPath">True for dotted/bracket paths, false for slash paths.</param>
		/// <returns>ShippingRates.XmlEntry</returns>
		public XmlEntry FindNode(string path, bool jsonPath) {
			bool fromRoot;
			
			XmlEntry node = CurrentNode;
			
			if (jsonPath) // ATTRIBUTES
			{
				PathCursor cursor = new PathCursor();
				
				cursor.Load(path);
				
				// A dotted query starts from the root when it begins with '$' or when no earlier
				// query has matched.
				fromRoot = path.StartsWith("$") || CurrentNode == null; // should the query start at root.
				
				if (fromRoot) node = BuildNode;
				
				if (cursor.HasNext() && node != null) {
					node = node.d(cursor);
				}
			}
			
			else // Nodes, except root.
			{
				fromRoot = path.StartsWith("/") || CurrentNode == null; // should the query start at root.
				
				gr tokens = new gr(path, "/"); // Split by pathname delimiters.
				
				if (fromRoot) node = BuildNode;
				
				if (tokens.R() && node != null) {
					node = node.j(tokens, fromRoot, forceArray);
				}
			}
			
			return node;
		}
		
		
		/// <summary>
		/// Returns the current node value as a Copy. This means we make a new string and
		/// alter the values in it without affecting the original packet.
		/// </summary>
		/// <returns>System.String</returns>
		public string CurrentSlice() {
			if (CurrentNode == null || !cacheContent) { // We are in shallow mode without a good cache.
				return "";
			}
			
			return Slice(CurrentNode.att, CurrentNode.H);
		}
		
		
		/// <summary>
		/// Returns the part of the packet between the given offsets.
		/// </summary>
		/// <param name="start">The offset to begin at.</param>
		/// <param name="end">The offset to end at.</param>
		/// <returns>System.String</returns>
		public string Slice(int start, int end) {
			return HttpHelper.i(packet, start, end);
		}
		
		
		/// <summary>
		/// Returns the value of the node.
		/// Calling this method will not alter the active node path or the current match in
		/// any way.
		/// </summary>
		/// <returns>System.String</returns>
		public string MatchedText() {
			if (CurrentNode == null) {
				return "";
			}
			
			// A raw slice is returned only when the node holds no value text and its value offset
			// comes after its start offset.
			if (rawValues && CurrentNode.ats.y() <= 0 && CurrentNode.N > CurrentNode.att) {
				return HttpHelper.i(packet, CurrentNode.N, CurrentNode.H);
			}
			else {
				return CurrentNode.ats.l();
			}
		}
		
		
		/// <summary>
		/// This allows the caller tp inject more data into the parser.
		/// The parser will treat the supplied data and continue parsing with the existent data.
		/// </summary>
		/// <param name="data">A String holding the additional data.</param>
		public void Feed(string data) {
			System.Text.StringBuilder buffer;
			
			int end;
			
			// The first chunk becomes the packet as it is.
			if (packet == null) {
				packet = data;
			}
			else {
				// With caching, the whole packet is kept so the saved node offsets stay valid.
				if (cacheContent) {
					packet += data;
				}
				else {
					// Without caching, text before the current token is dropped and offsets are
					// rebased: tokenStart becomes 1 and position becomes the length of what is
					// left.
					buffer = new System.Text.StringBuilder();
					
					buffer.Append(HttpHelper.r(packet, tokenStart - 1));
					
					tokenStart = 1;
					
					position = buffer.Length;
					
					buffer.Append(data);
					
					packet = buffer.ToString();
				}
			}
			// Only the new characters are parsed. ParseNext can move past several characters in
			// one call, so the loop checks position rather than counting calls.
			end = position + data.Length;
			
			while (end > position) {
				ParseNext();
			}
		}
		
		
		/// <summary>
		///     Core parser.
		/// </summary>
		private void ParseNext() {
			
			// A character is looked up in CharClasses only below 128; anything else keeps class 8
			// and counts as ordinary token text. Class 1 is whitespace, 2 is a number character,
			// and 4 is a delimiter such as ',', ']' or '}'.
			char ch = packet[position];
			
			int charClass = 8;
			
			string text;
			
			int container;
			
			string top;
			
			int valueType; // Type.
			
			if (ch < 128) {
				charClass = CharClasses[ch];
			}
			
			// Position now points one past ch. Every TokenText slice and every "position--" rewind
			// below assumes this.
			position++;
			
			// Phase 0 runs only on the first character. It skips a leading byte order mark and
			// accepts one '(' for a JSONP wrapper before the document begins.
			if (phase == 0) {
				if (ch == '\uFEFF') { // Byte order mark.
					previousChar = ch;
					
					return;
				}
				
				phase = 1;
				
				if (ch == '(') { // Jsonp callback.
					jsonpCallback = true;
					
					tokenStart = position;
					
					previousChar = ch;
					
					return;
				}
			}
			
			switch (phase) {
				case 1: // Start of the document.
				
				{
					// A whitespace loop returns when the packet runs out, so the next Feed resumes
					// in the same phase. Each phase that skips whitespace does the same.
					while (charClass == 1) {
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
						
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					
					EmitToken(1);
					
					switch (ch) {
						case '{': // New object.
						OpenContainer(true, 2);
						break;
						
						case '[': // New array.
						OpenContainer(true, 3);
						break;
						
						default: // A single value without a container.
						simpleValue = true;
						
						// The token starts at ch itself, because position has already moved past
						// it.
						tokenStart = position - 1;
						
						if (ch == '"') {
							phase = 7;
						}
						else {
							if (charClass == 2) {
								while (charClass == 2) {
									if (position >= packet.Length) {
										// At the end of the packet, position moves one past the
										// length so that TokenText, which stops at position - 1,
										// keeps the last character.
										position++; // Include the last character in the token.
										
										break;
									}
									
									ch = packet[position++];
									
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								
								EmitToken(0);
								
								phase = 13;
								
								return;
							}
							else {
								// A bare keyword runs until whitespace. For input "true", the
								// token is the four characters and it is accepted.
								while (charClass != 1) {
									if (position >= packet.Length) {
										position++; // Include the last character in the token.
										
										break;
									}
									
									ch = packet[position++];
									
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								
								text = TokenText();
								
								// Check it's in the accepted list
								
								if (text.Equals("true") || text.Equals("false") || text.Equals("null")) {
									EmitToken(0);
									
									phase = 13;
								}
								else {
									throw new EngineException(10232, "Invalid JSON markup.");
								}
							}
						}
						break;
					}
					break;
				}
				
				case 4: // Expecting a keyname or the end of an object.
				
				{
					while (charClass == 1) {
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
						
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					
					escapeCount = 0;
					
					EmitToken(1);
					
					switch (ch) {
						case '}':
						phase = 11;
						
						// Stepping back and recursing lets phase 11 handle '}' as the close of an
						// empty object.
						position--;
						
						ParseNext();
						break;
						
						case '"':
						phase = 6;
						break;
						
						default:
						throw new EngineException(10232, "Invalid JSON markup.");
					}
					break;
				}
				
				case 5: // Expecting a value.
				
				{
					while (charClass == 1) {
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
						
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					
					escapeCount = 0;
					
					EmitToken(1);
					
					// Moves the token start back onto the first value character, so the DOM node's
					// value offset N covers the opening quote or digit.
					tokenStart--;
					
					if (buildDom) {
						BuildNode.N = tokenStart;
					}
					
					// Number characters are checked before the switch, so '-' and digits go to
					// phase 8 and never reach the default keyword case.
					if (charClass == 2) {
						phase = 8;
						
						break;
					}
					
					switch (ch) {
						case '"':
						phase = 7;
						break;
						
						case '{':
						OpenContainer(true, 2);
						break;
						
						case '[':
						OpenContainer(true, 3);
						break;
						
						case ']':
						phase = 11;
						
						// Handles ']' right after '[' as an empty array by sending it again
						// through phase 11.
						position--;
						
						ParseNext();
						break;
						
						default:
						// Any other character is taken as the start of true, false or null, and
						// phase 9 checks it.
						phase = 9;
						break;
					}
					break;
				}
				
				case 10: // Expecting ':' character.
				
				{
					while (charClass == 1) {
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
						
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					
					EmitToken(1);
					
					if (ch == ':') {
						phase = 5;
					}
					else {
						throw new EngineException(10232, "Invalid JSON markup.");
					}
					break;
				}
				
				case 11: // Comma, End Of Object '}' or ']'.
				
				{
					while (charClass == 1) { // Skip spaces.
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
						
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					
					EmitToken(1);
					
					switch (ch) {
						case ',':
						// A comma reopens the same container type without pushing a new one. In an
						// object this leads back to expecting a key, in an array to expecting a
						// value.
						OpenContainer(false, containers.Peek());
						break;
						
						case '}':
						
						{
							container = containers.Pop();
							
							// A closer has to match the container on top of the stack. For
							// example, "[1}" fails here.
							if (container != 2) { // Must be 2 for '{' tag.
								throw new EngineException(10232, "Invalid JSON markup.");
							}
							
							// An object closed right after '{' or ',' never received a key node,
							// so the empty child made for it is dropped by moving up to its
							// parent.
							if (buildDom && (previousChar == '{' || previousChar == ',')) { // Removed empty object.
								BuildNode = BuildNode.B();
							}
							
							if (insertMarkup) {
								CloseMarkup("}");
								
								if (buildDom) {
									CloseContainer(0);
								}
								else {
									top = markup.Peek();
									if (!top.Equals("[")) {
										// The pending index only forces CloseMarkup to pop a
										// non-array top; its value here has no other meaning.
										markup.SetPendingIndex(0); // Fake, Will force pop.
										CloseMarkup(top);
									}
								}
							}
							else {
								CloseContainer(0);
							}
							
							// When the last container closes, the document is finished, and only
							// whitespace or a JSONP ')' may follow.
							if (containers.GetCount() == 0) {
								phase = 13;
							}
							break;
						}
						case ']':
						
						{
							container = containers.Pop();

							if (container != 3) { // Must be 3 for '[' tag.
								throw new EngineException(10232, "Invalid JSON markup.");
							}
							
							if (previousChar == '[') { // Removed empty array.
								if (!insertMarkup) CloseMarkup("");
								if (buildDom) BuildNode = BuildNode.B();
							}
							
							if (insertMarkup) {
								CloseMarkup("]");
								
								if (buildDom) {
									CloseContainer(1);
								}
								else {
									top = markup.Peek();
									if (!top.Equals("[")) {
										if (condenseArrays && previousChar == '"') {
											markup.IncrementTop();
										}
										markup.SetPendingIndex(1); // Fake, Will force pop.
										CloseMarkup(top);
									}
								}
							}
							else {
								CloseContainer(1);
							}
							
							if (containers.GetCount() == 0) {
								phase = 13;
							}
							break;
						}
						default:
						throw new EngineException(10232, "Invalid JSON markup.");
					}
					break;
				}
				
				case 6: // Double quoted keyname.
				
				{
					while (true) {
						if (escapeCount == 0) {
							if (ch == '\\') {
								escapeCount = 1;
							}
							else {
								if (ch == '"') {
									if (BuildNode != null) {
										// The key text goes to the current DOM node before
										// EmitToken moves tokenStart past it.
										BuildNode.a(unescapeMode == 0 ? TokenText() : Unescape(packet, tokenStart, position - 1));
									}
									
									EmitToken(2);
									
									phase = 10;
									
									break;
								}
							}
						}
						else { // { \,/,b,f,n,r,t,u }
							escapeCount--;

							if (ch == 'u') {
								escapeCount = 4;
							}
						}
						
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
					}
					break;
				}
				
				case 7: // Double quoted string value.
				
				{
					while (true) {
						if (escapeCount == 0) {
							if (ch == '\\') {
								escapeCount = 1;
							}
							else {
								if (ch == '"') {
									// The closing quote is taken into the value token, then
									// stepped back over so that phase 11 starts right after the
									// string.
									position++;
									
									EmitToken(0);
									
									if (simpleValue) {
										position--;
										
										phase = 13;
										
										return;
									}
									
									// When markup is inserted without a DOM, array elements are
									// counted on the '[' entry instead of closing a per-value
									// entry.
									if (insertMarkup && !buildDom && markup.Peek().Equals("[")) {
										if (condenseArrays) markup.IncrementTop();
										this.CloseMarkup("");
									}
									else {
										CloseContainer(2);
									}
									
									phase = 11;
									
									position--;
									
									tokenStart = position;
									
									break;
								}
							}
						}
						else { // { \,/,b,f,n,r,t,u }
							escapeCount--;
							
							if (ch == 'u') {
								escapeCount = 4;
							}
						}
						
						if (position >= packet.Length) {
							return;
						}
						
						ch = packet[position++];
					}
					break;
				}
				
				case 8: // Numeric values.
				
				// A whitespace or delimiter character ends the number. The same character is then
				// read again by phase 11 because of the rewind below.
				if ((charClass & 5) > 0) {
					EmitToken(0);
					
					if (insertMarkup && !buildDom && markup.Peek().Equals("[")) {
						if (condenseArrays) markup.IncrementTop();
						this.CloseMarkup("");
					}
					else {
						CloseContainer(3);
					}
					
					phase = 11;
					
					position--;
					
					tokenStart = position;
				}
				else {
					if (charClass == 2) {
						// Digits are consumed in a tight loop. It stops one short so the loop in
						// Feed advances to the ending character on the next call.
						while (true) {
							if (position >= packet.Length) {
								return;
							}
							
							ch = packet[position++];
							
							charClass = ch < 128 ? CharClasses[ch] : 8;
							
							if (charClass != 2) {
								break;
							}
						}
						
						position--;
					}
					else {
						throw new EngineException(10232, "Invalid JSON markup.");
					}
				}
				break;
				
				case 9: // Keyword values.
				
				if ((charClass & 5) > 0) {
					text = TokenText();
					
					valueType = 0;
					
					if (HttpHelper.v(text, "true") || HttpHelper.v(text, "false")) {
						valueType = 4;
					}
					else {
						if (HttpHelper.v(text, "null")) {
							valueType = 5;
						}
						else {
							throw new EngineException(10232, "Invalid JSON markup.");
						}
					}
					EmitToken(0);
					if (insertMarkup && !buildDom && markup.Peek().Equals("[")) {
						if (condenseArrays) markup.IncrementTop();
						this.CloseMarkup("");
					}
					else {
						CloseContainer(valueType);
					}
					phase = 11;
					position--;
					tokenStart = position;
				}
				else {
					// Any token five or more characters long that has no delimiter cannot be
					// "true", "false" or "null", so it fails early.
					if (position - tokenStart - 1 >= 5) { // Longer than any keyword.
						throw new EngineException(10232, "Invalid JSON markup.");
					}
				}
				break;
				
				case 13: // Finished.
				
				if (jsonpCallback && ch == ')') { // Jsonp closing parenthesis.
					jsonpCallback = false;
				}
				else {
					// Once the document is finished, any non-whitespace character is an error
					// unless allowIncomplete is set.
					if (!allowIncomplete && charClass != 1) {
						throw new EngineException(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			
			// The closing logic compares previousChar with '{', '[', ',' and '"' to detect empty
			// containers and string values.
			previousChar = ch;
		}
		
		
		/// <summary>
		/// Search a string for a match.
		/// </summary>
		/// <param name="target">Char to find.</param>
		/// <param name="source">String to search.</param>
		/// <param name="start">Int the offset (pos) to begin.</param>
		/// <param name="end">Int the maximum length (pos) to check.</param>
		/// <returns>System.Int32</returns>
		private int FindChar(char target, string source, int start, int end) {
			int index = start;
			
			while (index < end) {
				
				if (target == source[index]) return index;
				
				index++;
			}
			
			return -1;
		}
		
		
		/// <summary>
		/// Convert some javascript (escaped) to regular string.
		/// </summary>
		/// <param name="source">The string holding the data.</param>
		/// <param name="start">An int pointing to the begining of the string.</param>
		/// <param name="end">An int pointing to the end of the string.</param>
		/// <returns>System.String</returns>
		private string Unescape(string source, int start, int end) {
			int slash;
			
			XmlPathNavigator builder;
			
			char escaped;
			
			byte[] bytes;
			
			if (trimQuotes) {
				
				// With trimQuotes, one surrounding quote is removed from each end. For "\"ab\""
				// only ab is left.
				if (start < end && source[start] == '\"') start++;
				
				if (start < end && source[end - 1] == '\"') end--;
			}
			
			// An empty or reversed range gives "" and never null.
			if (end - start < 1) return ""; // We will not get bugged with null values.
			
			if (unescapeValues) {
				slash = FindChar('\\', source, start, end);
				
				if (slash < 0) return HttpHelper.i(source, start, end);
				
				builder = new XmlPathNavigator();
				
				while (slash >= 0) {
					
					if (start < slash) builder.V(HttpHelper.i(source, start, slash));
					
					slash++;
					
					start = slash + 1;
					
					// A backslash at the very end of the range is kept as it is.
					if (slash >= end) {
						builder.V('\\');
						
						break;
					}
					
					escaped = source[slash];
					
					switch (escaped) {
						case '"':
						case '/':
						case '\\':
						builder.V(escaped);
						break;
						case 'b':
						builder.V('\b');
						break;
						case 'f':
						builder.V('\f');
						break;
						case 'n':
						builder.V('\n');
						break;
						case 'r':
						builder.V('\r');
						break;
						case 't':
						builder.V('\t');
						break;
						case 'u':
						
						if (slash + 4 >= end) {
							builder.V('\\');
							builder.V(escaped);
						}
						else {
							bytes = new byte[2];
							bytes[0] = (byte)(int.Parse(HttpHelper.i(source, slash + 1, slash + 3), System.Globalization.NumberStyles.HexNumber) & (byte)0xFF);
							bytes[1] = (byte)(int.Parse(HttpHelper.i(source, slash + 3, slash + 5), System.Globalization.NumberStyles.HexNumber) & (byte)0xFF);

							builder.V(
								(char)(
									((bytes[0] & 0xFF) << 8) | (bytes[1] & 0xFF)
								)
							);
							
							// Skips the four hex digits; start was already set past the 'u'.
							start += 4;
						}
						break;
						// Unknown escapes keep both the backslash and the character.
						default:
						builder.V('\\');
						builder.V(escaped);
						break;
					}
					
					slash = FindChar('\\', source, start, end);
				}
				
				if (start < end) {
					builder.V(HttpHelper.i(source, start, end));
				}
				
				return builder.l();
			}
			else {
				return HttpHelper.i(source, start, end);
			}
		}
		
		
		/// <summary>
		/// Records the array or newobject being created if req.
		/// </summary>
		/// <param name="isNew">Sets if is a new obj/arry or a helper switch from ',' .</param>
		/// <param name="type">The type of the container opened.</param>
		private void OpenContainer(bool isNew, int type) {
			if (isNew) { // This is a container switch.
				containers.Push(type);
			}
			
			if (buildDom) { // Build a DOM tree.
				// The first container also creates the "json" root, so the root always sits above
				// the outermost object or array.
				if (BuildNode == null) {
					BuildNode = new XmlEntry(BuildNode, "json", position - 1);
					
					PushMarkup("json");
				}
			}
			else {
				if (markup == null) {
					markup = new NameStack();
					
					PushMarkup("json");
				}
			}
			
			// Type 2 is an object and type 3 is an array, the same codes that IntStack holds.
			if (type == 2) { // "{"
				if (buildDom) {
					BuildNode = new XmlEntry(BuildNode, position);
				}
				
				if (insertMarkup && isNew) { // Insert tag.
					if ((!buildDom && condenseArrays) && markup.Peek().Equals("[")) {
						markup.IncrementTop();
					}
					PushMarkup("{");
				}
				
				phase = 4;
			}
			else { // "["
				if (buildDom) {
					BuildNode = new XmlEntry(BuildNode, "", position);
				}
				
				if (insertMarkup) {
					if (isNew) { // Insert tag.
						if ((!buildDom && condenseArrays) && markup.Peek().Equals("[")) {
							markup.IncrementTop();
						}
						PushMarkup("[");
					}
				}
				else PushMarkup("");
				
				phase = 5;
			}
			
			// The next token starts right after the opening bracket or comma.
			tokenStart = position;
		}
		
		
		/// <summary>
		/// Closes the current node or markup element.
		/// </summary>
		/// <param name="type">The type of tag closed.</param>
		private void CloseContainer(int type) {
			// The node's end offset is set at close time, so CurrentSlice covers the text from its
			// start offset to here.
			if (buildDom) {
				BuildNode.H = position;
				BuildNode.k(type);
				NotifyToken(BuildNode.T());
				// The root is never attached to a parent or left, so BuildNode keeps pointing at
				// it after parsing.
				if (BuildNode.B() != null) // Do not remove the root element.
				{
					BuildNode.B().J(BuildNode);
					BuildNode = BuildNode.B();
				}
			}
			else {
				markup.SetPendingIndex(type);
				CloseMarkup(markup.Peek());
			}
		}
		
		
		/// <summary>
		/// Extracts the string that was parsed.
		/// </summary>
		/// <returns>System.String</returns>
		private string TokenText() {
			return HttpHelper.i(packet, tokenStart, position - 1);
		}
		
		
		/// <summary>
		/// Called when a token has been parsed.
		/// </summary>
		/// <param name="kind">Int the type of action to take: 0=Value, 1=Text between tokens, 2=Keyname.</param>
		private void EmitToken(int kind) {
			switch (kind) {
				case 0:
				
				// Tokens of zero length are not reported; a value needs at least one character
				// before position - 1.
				if (position - tokenStart > 1) {
					string value = unescapeMode == 0 ? TokenText() : Unescape(packet, tokenStart, position - 1);
					NotifyNameValue(value);
					if (BuildNode != null) { // place the value in the keyname
						BuildNode.ats.V(value);
					}
				}
				break;
				case 1:
				
				if (position - tokenStart > 1) {
					NotifyScalar(TokenText());
				}
				break;
				case 2:
				PushMarkup(TokenText());
				break;
			}
			
			// Every kind of emit moves tokenStart to position, so the next token starts fresh.
			tokenStart = position;
		}
		
		
		/// <summary>
		/// Reports that an Array, Object or keyname is being created
		/// so the owner is able to keep track of the current depth
		/// "{" = Object and "[" = Array, is sent as is.
		/// </summary>
		/// <param name="token">A String ("[", "{" ,or simple String).</param>
		private void PushMarkup(string token) {
			if (!buildDom) {
				markup.Push(token);
				
				if (condenseArrays) markup.SetTopIndex(token.Equals("[") ? -1 : 0);
			}
			NotifyStructure(token);
		}
		
		
		/// <summary>
		/// Reports that an Array or Object have ended
		/// so the owner is able to keep track of the current depth
		/// "}" = Object and "]" = Array, is sent as is.
		/// </summary>
		/// <param name="token">String.</param>
		private void CloseMarkup(string token) {
			string top;
			if (!buildDom && markup.GetCount() > 0) {
				if (insertMarkup) {
					if (notifyBeforePop) NotifyToken(token);
					top = markup.Peek();
					bool keep = false;
					// With inserted markup, the top is popped only when it matches the closer or
					// when '}' closes a non-array entry. A '[' left open by a non-array closer
					// stays on the stack.
					if (!top.Equals(token) && (!token.Equals("]") || !top.Equals("["))) {
						keep = !token.Equals("}") || top.Equals("[");
					}
					if (!keep) {
						markup.Pop();
					}
				}
				else {
					if (notifyBeforePop) NotifyToken(token);
					markup.Pop();
				}
			}
			// notifyBeforePop decides whether the owner sees the closing token before or after the
			// stack changes.
			if (!notifyBeforePop) NotifyToken(token);
		}
		
		
		/// <summary>
		/// Tells whether the given path uses the dotted/bracket syntax.
		/// </summary>
		/// <param name="path">A String containing the path to check.</param>
		/// <returns>System.Boolean</returns>
		private bool IsJsonPathQuery(string path) {
			// Path mode 2 forces dotted/bracket parsing for every query.
			if (pathMode == 2) return true;
			return PathCursor.IsJsonPath(path);
		}
		
		
		/// <summary>
		/// Called when a value has been parsed.
		/// </summary>
		/// <param name="value">String.</param>
		public void NotifyNameValue(string value) {
			if (owner != null)
			{
                owner.nG(value);
			}
		}
		
		
		/// <summary>
		/// Called when a new element is closing.
		/// </summary>
		/// <param name="token">String.</param>
		public void NotifyToken(string token) {
			if (owner != null) {
                owner.Kb(token);
			}
		}
		
		
		/// <summary>
		/// Called when an error had occured to report.
		/// </summary>
		/// <param name="code">Error code.</param>
		/// <param name="message">Error message.</param>
		public override void n(int code, string message) {
			if (owner != null)
			{
                owner.n(code, message);
			}
		}
		
		
		/// <summary>
		/// Called when text between tokens has been parsed.
		/// </summary>
		/// <param name="text">String.</param>
		public void NotifyScalar(string text) {
			if (owner != null) {
                owner.nS(text);
			}
		}
		
		
		/// <summary>
		/// Called when an Array, Object or keyname is opened.
		/// </summary>
		/// <param name="token">String.</param>
		public void NotifyStructure(string token) {
			if (owner != null)
			{
                owner.KS(token);
			}
		}
		
		
		/// <summary>
		/// This table has 128 entries, one for each ASCII code.
		/// </summary>
		private static readonly int[] CharClasses = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8}; // Character classes. Tells the parser the meaning for the character being evaluated.
	}
}
