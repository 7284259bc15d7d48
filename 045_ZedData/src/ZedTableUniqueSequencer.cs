/*
 * Hands out ids per entity type from a DbKeys table that holds a row per class name. Construction
 * makes sure each given type has an in-memory ZedKeyManager and a table row, and it inserts a row
 * with maxId 1 when one is missing. GetNextId serves ids from the reserved block under a lock on
 * that type's manager. When the block is used up, it reserves the next block with one Update whose
 * OUTPUT returns the value from before the increment.
 */
namespace ZedData {
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;

	[Serializable()]
	public class ZedTableUniqueSequencer : IZedSequencer {
		
		private const string KEYS_TABLE = "DbKeys";
		private const string GET_NEXT_KEY_SQL = "Update DbKeys Set maxId = maxId + @keyInc OUTPUT DELETED.maxId Where className = @ClassName";
		private const string CHECK_FOR_KEY_SQL = "SELECT [className] FROM [DbKeys] WHERE ([className] = @ClassName)";
		private const string ADD_NEW_CLASS_SQL = "INSERT INTO DbKeys (className, maxId) VALUES (@ClassName, 1)";

		//this dictionary maintains an entry for each type being tracked
		private static IDictionary<Type, ZedKeyManager> keyManagers = new Dictionary<Type, ZedKeyManager>();
        private string connectionString;
        private int keyIncrement;

        public ZedTableUniqueSequencer(string conString, ZedManagedType[] types)
            : this(conString, types, 10) {
        }

        public ZedTableUniqueSequencer(string conString, ZedManagedType[] types, int keyInc) {
            connectionString = conString;
            keyIncrement = keyInc;
            foreach (ZedManagedType type in types) {
                AddManagedType(type);
            }
        }

		private void AddManagedType(ZedManagedType type) {
			// A type that is already registered keeps its current cursor; the table row check
			// below still runs.
			if (!keyManagers.ContainsKey(type.EntityType)) {
				keyManagers.Add(type.EntityType, new ZedKeyManager(type.EntityType));
			}

			SqlConnection con = new SqlConnection(connectionString);
			SqlCommand sqlKeyExists = new SqlCommand();
			sqlKeyExists.Connection = con;
			sqlKeyExists.CommandText = CHECK_FOR_KEY_SQL;
			sqlKeyExists.Parameters.AddWithValue("@ClassName", type.EntityType.FullName);
			con.Open();
			try {
				SqlDataReader dr = sqlKeyExists.ExecuteReader();
				bool needToAdd = false;
				if (!dr.HasRows) {
					needToAdd = true;
				}
				// The reader is closed before the insert because a SqlConnection without multiple
				// active result sets allows only one open reader.
				dr.Close();
				if (needToAdd) {
					// add key row for this object
					SqlCommand sqlNewKey = new SqlCommand();
					sqlNewKey.Connection = con;
					sqlNewKey.CommandText = ADD_NEW_CLASS_SQL;
					sqlNewKey.Parameters.AddWithValue("@ClassName", type.EntityType.FullName);
					int rowsAdded = sqlNewKey.ExecuteNonQuery();
					if (rowsAdded != 1) throw new Exception("Class could not be added to DbKeys table.");
				}
			} finally {
				con.Close();
			}
		}

		private int GetNextId(IZedDataObject obj) {
			return GetNextId(obj.GetType());
		}

		private int GetNextId(Type type) {
			if (!keyManagers.ContainsKey(type)) throw new Exception("Key for unsupported classtype was requested [" + type.FullName + " ]");

			// Locking the per-type manager lets different types fetch blocks concurrently while
			// calls for one type take turns.
			lock (keyManagers[type]) {
				ZedKeyManager keyManager = keyManagers[type];
				//if we've run out then we need to go to the db and get more keys
				if (keyManager.curId >= keyManager.maxId) {
					SqlConnection con = new SqlConnection(connectionString);
					SqlCommand cmd = new SqlCommand();
					cmd.Connection = con;
					cmd.CommandText = GET_NEXT_KEY_SQL;
					cmd.Parameters.AddWithValue("@keyInc", keyIncrement);
					cmd.Parameters.AddWithValue("@ClassName", type.FullName);
					con.Open();
					try {
						SqlDataReader dr = cmd.ExecuteReader();
						if (dr.HasRows) {
							dr.Read();
							// Example with increment 10 and a fresh row at 1: the Update returns 1
							// and stores 11, so curId is 1 and maxId 11, the post-increment return
							// gives 1 through 10, and at curId 11 the next block starts at 11.
							keyManager.curId = int.Parse(dr["maxId"].ToString());
							keyManager.maxId = keyManager.curId + keyIncrement;
						} else {
							throw new Exception("Sequencer cannot retrieve keys for class <" + type.FullName + ">.  Check the table to ensure a row exists in DbKeys for this class");
						}
						dr.Close();
					} finally {
						con.Close();
					}
				}

				return keyManager.curId++;
			}
		}

		//IZedSequencer implementation
		public void SetNextId(IZedDataObject obj) {
			obj.Id = GetNextId(obj);
		}

	}
}
