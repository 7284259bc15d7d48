/*
 * A serializable record of a remote session: a token, creation and last-use times, a user id, an
 * application name, a properties string and an admin flag, each exposed through a get/set property
 * with no checks.
 */
namespace ZedData.AuthenticatedSession {
	
	using System;

	[Serializable()]
	public class RemoteServerSession {

		private string token;
		private DateTime createdOn = DateTime.MinValue;
		private DateTime lastUsedOn = DateTime.MinValue;
		private int userId = 0;
		private string appName;
		private string properties;
		private bool isAdmin = false;

		public RemoteServerSession() { }
		
		/// <summary>
		/// Copies each argument into its field as given; the parameterless constructor instead
		/// leaves both times at DateTime.MinValue, the user id at 0, the flag false and the strings
		/// null.
		/// </summary>
		public RemoteServerSession(string Token, DateTime CreatedOn, DateTime LastUsedOn, int UserId, string AppName, string Properties, bool IsAdmin) {
			this.token = Token;
			this.createdOn = CreatedOn;
			this.lastUsedOn = LastUsedOn;
			this.userId = UserId;
			this.appName = AppName;
			this.properties = Properties;
			this.isAdmin = IsAdmin;
		}

		public string Token {
			get { return token; }
			set { token = value; }
		}
		public DateTime CreatedOn {
			get { return createdOn; }
			set { createdOn = value; }
		}
		public DateTime LastUsedOn {
			get { return lastUsedOn; }
			set { lastUsedOn = value; }
		}
		public int UserId {
			get { return userId; }
			set { userId = value; }
		}
		public string AppName {
			get { return appName; }
			set { appName = value; }
		}
		public string Properties {
			get { return properties; }
			set { properties = value; }
		}

		public bool IsAdmin {
			get {
				return isAdmin;
			}
			set {
				isAdmin = value;
			}
		}
	}
}
