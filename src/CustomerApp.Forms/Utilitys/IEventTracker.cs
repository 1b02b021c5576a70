/*
 * Contract for recording named events with no parameter, one parameter or a dictionary of them,
 * plus screen names, user properties and a user ID.
 */
using System.Collections.Generic;

namespace CustomerApp.Utilitys
{
	public interface IEventTracker
	{
		void SendEvent(string eventId);

		void SendEvent(string eventId, string paramName, string value);

		void SendEvent(string eventName, IDictionary<string, string> parameters);

		/// <summary>
		/// Callers may leave out screenClass, which then defaults to null.
		/// </summary>
		void SetScreenName(string screenName, string screenClass = null);

		void SetUserProperty(string name, string value);

		void SetEventUserID(string UserId);
	}
}
