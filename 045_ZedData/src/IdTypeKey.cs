/*
 * A composite dictionary key that pairs an id with an exact runtime Type; the unit of work uses it
 * to key its identity maps.
 */
namespace ZedData {
	using System;

	[Serializable]
	class IdTypeKey {
		private int id;
		private Type type;

		public IdTypeKey(int id, Type type) {
			this.id = id;
			this.type = type;
		}

		public override bool Equals(object obj) {
			if (obj is IdTypeKey) {
				IdTypeKey key = (IdTypeKey)obj;
				return (type == key.type && id == key.id);
			} else return false;
		}

		public override int GetHashCode() {
			return (id.ToString() + type.ToString()).GetHashCode();
		}
	}
}
