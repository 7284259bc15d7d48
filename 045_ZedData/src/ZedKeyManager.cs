/*
 * Holds the id cursor curId and the block end maxId that the sequencers advance, plus a type.
 */
namespace ZedData {
    
    using System;
	
	[Serializable()]
	public class ZedKeyManager {
		public Type type;
		public int curId;
		public int maxId;

		public ZedKeyManager() {
			type = typeof(IZedDataObject);
		}

		public ZedKeyManager(Type type) {
			this.type = type;
		}
	}
}
