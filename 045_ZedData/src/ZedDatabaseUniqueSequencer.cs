/*
 * Hands out ids from blocks reserved in the key table: when the cached block is used up, one batch
 * reads maxId and raises it by the increment, and later calls are served from memory under a lock
 * on this instance.
 */
namespace ZedData {
	using System;
	using System.Data.SqlClient;
	
	[Serializable()]
	public class ZedDatabaseUniqueSequencer : IZedSequencer {

		private ZedKeyManager keyManager = new ZedKeyManager();
		private string connectionString;
		private string keyTable;
		private int keyIncrement;

		public ZedDatabaseUniqueSequencer(string conString,	string keyTable)
			: this(conString, keyTable, 10) {
		}

		public ZedDatabaseUniqueSequencer(string conString, string keyTable, int keyInc) {
            if (keyInc <= 0) throw new ZedException("The key increment must be greater than zero.  Currently set to " + keyInc.ToString());
			connectionString = conString;
			keyIncrement = keyInc;
			this.keyTable = keyTable;
		}

		private string GetNextKeySql() {
			// The Select runs before the Update, so the reader sees the value from before the
			// increment.
			return "Select maxId From " + keyTable + ";Update " + keyTable + " Set maxId = maxId + " + keyIncrement;
		}

		// IZedSequencer implementation
		public void SetNextId(IZedDataObject obj) {
			lock (this) {
				// Example with increment 10 and table maxId 100: curId becomes 100 and maxId 110,
				// the pre-increment below yields 101 through 110, and at 110 the next call fetches
				// again.
				if (keyManager.curId >= keyManager.maxId) {
					SqlConnection con = new SqlConnection(connectionString);
					SqlCommand cmd = new SqlCommand();
					cmd.Connection = con;
					cmd.CommandText = GetNextKeySql();
					con.Open();
					SqlDataReader dr = cmd.ExecuteReader();
					if (dr.HasRows) {
						dr.Read();
                        keyManager.curId = int.Parse(dr["maxId"].ToString());
						keyManager.maxId = keyManager.curId + keyIncrement;
					} else {
						throw new Exception("Sequencer cannot retrieve key.  Check the table to ensure a row exists in " + keyTable);
					}
					dr.Close();
					con.Close();
				}
				obj.Id = ++keyManager.curId;
			}
		}
	}
}
