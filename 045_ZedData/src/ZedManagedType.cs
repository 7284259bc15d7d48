using System;

namespace ZedData
{
	/// <summary>
	/// Pairs an entity type with the type of the manager that handles it.
	/// </summary>
	[Serializable()]
	public class ZedManagedType
	{
		/// <summary>
		/// Serializable, so both types travel with the object when it is serialized.
		/// </summary>
		private Type entityType;
		private Type managerType;

		public ZedManagedType(Type entityType, Type managerType)
		{
			this.entityType = entityType;
			this.managerType = managerType;
		}

		public Type EntityType
		{
			get { return entityType; }
		}

		public Type ManagerType
		{
			get { return managerType; }
		}
	}
}
