// Stand-in for the online-account client and its server (not the real ones): each request is
// answered from files under the folder that the state-service URL setting names, one folder per
// user: the saved state per game id, the balance, and the friend list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LUFAPI.application;
using LUFAPI.events;
using LUFAPI.user;
using LUFAPI.util;

namespace LUFAPI.events
{
	/// <summary>
	/// Each request here runs synchronously inside execute: it makes a fresh event data object,
	/// resolves the signed-in user's folder (an unset folder setting or an I/O error goes to the
	/// fail listener, with the setting in the message), sends a user with no name to the
	/// not-signed-in listener, then lets the subclass's Answer fill the data. An exception from
	/// Answer, or any error text, goes to the fail listener; otherwise Succeed runs, which
	/// IsUserSignedIn turns into the signed-in listener. SaveState drops its file from the shared
	/// read cache that GetState fills, and the balance requests rewrite balance.txt through Change
	/// but refuse a result below zero.
	/// </summary>
	public interface IEventData
	{
		string ErrorText { get; }
		string getVal(string name);
	}

	public class EventData : IEventData
	{
		internal Dictionary<string, string> values = new Dictionary<string, string>();
		public string ErrorText { get; internal set; }

		public EventData() { ErrorText = string.Empty; }

		public string getVal(string name)
		{
			string value;
			return values.TryGetValue(name, out value) ? value : null;
		}
	}
}

namespace LUFAPI.util
{
	/// <summary>A request to the account server's stand-in, answered at once through its listeners.</summary>
	public abstract class Request<T> where T : EventData, new()
	{
		Action<T> _onSuccess;
		Action<IEventData> _onFail, _onSignedIn, _onNotSignedIn;

		public void setListeners(Action<T> onSuccess, Action<IEventData> onFail, Action<IEventData> onSignedIn, Action<IEventData> onNotSignedIn)
		{
			_onSuccess = onSuccess;
			_onFail = onFail;
			_onSignedIn = onSignedIn;
			_onNotSignedIn = onNotSignedIn;
		}

		public void execute()
		{
			T data = new T();
			string folder;
			try
			{
				folder = UserFolder(SignedInUser.name);
			}
			catch (Exception e)
			{
				data.ErrorText = "The state service at '" + ApplicationSettings.STATESERVICE_URL + "' cannot be used: " + e.Message;
				if (_onFail != null) _onFail(data);
				return;
			}
			if (SignedInUser.name == null)
			{
				if (_onNotSignedIn != null) _onNotSignedIn(data);
				return;
			}
			data.values["username"] = SignedInUser.name;
			try
			{
				Answer(folder, data);
			}
			catch (Exception e)
			{
				data.ErrorText = e.Message;
			}
			if (data.ErrorText.Length > 0) { if (_onFail != null) _onFail(data); }
			else Succeed(data);
		}

		protected virtual void Succeed(T data)
		{
			if (_onSuccess != null) _onSuccess(data);
		}

		protected void SignedIn(T data)
		{
			if (_onSignedIn != null) _onSignedIn(data);
		}

		protected abstract void Answer(string folder, T data);

		/// <summary>The user's folder under the state-service folder, made when missing.</summary>
		internal static string UserFolder(string user)
		{
			string root = ApplicationSettings.STATESERVICE_URL;
			if (string.IsNullOrEmpty(root)) throw new IOException("no state-service folder is set");
			Directory.CreateDirectory(root);
			if (user == null) return root;
			return Directory.CreateDirectory(Path.Combine(root, user)).FullName;
		}

		internal static string StateFile(string folder, string gameId)
		{
			return Path.Combine(folder, "state_" + gameId + ".xml");
		}
	}
}

namespace LUFAPI.net.stateservice
{
	public class StateServiceEventData : EventData
	{
		public string ResponseText = string.Empty;
	}

	public abstract class AStateServiceRequest : Request<StateServiceEventData>
	{
		/// <summary>Saved states already read, by file.</summary>
		protected static Dictionary<string, string> cache = new Dictionary<string, string>();

		public static void clearCache() { cache.Clear(); }
	}

	public class IsUserSignedIn : AStateServiceRequest
	{
		protected override void Answer(string folder, StateServiceEventData data) { }

		protected override void Succeed(StateServiceEventData data) { SignedIn(data); }
	}

	/// <summary>Saves what the document's root element holds, for the user and the game id.</summary>
	public class SaveState : AStateServiceRequest
	{
		XmlDocument _xml;

		public SaveState(XmlDocument xml, int slot, int version) { _xml = xml; }

		protected override void Answer(string folder, StateServiceEventData data)
		{
			string file = StateFile(folder, ApplicationSettings.STATESERVICE_GAME_ID);
			File.WriteAllText(file, _xml.DocumentElement.InnerXml);
			cache.Remove(file);
			data.ResponseText = "saved " + new FileInfo(file).Length + " bytes";
		}
	}

	/// <summary>Reads the saved state as the value "save"; a user who has saved nothing gets no such value.</summary>
	public class GetState : AStateServiceRequest
	{
		public GetState(int slot, int version) { }

		protected override void Answer(string folder, StateServiceEventData data)
		{
			string file = StateFile(folder, ApplicationSettings.STATESERVICE_GAME_ID);
			string state;
			if (!cache.TryGetValue(file, out state) && File.Exists(file))
				cache[file] = state = File.ReadAllText(file);
			if (state != null) data.values["save"] = state;
			data.ResponseText = state ?? string.Empty;
		}
	}

	public class GetLoginUrl : AStateServiceRequest
	{
		public string LoginUrl = string.Empty;

		protected override void Answer(string folder, StateServiceEventData data)
		{
			LoginUrl = new Uri(Path.Combine(Path.GetFullPath(ApplicationSettings.STATESERVICE_URL), "login")).AbsoluteUri;
		}
	}
}

namespace LUFAPI.net.friends
{
	public class FriendsEventData : EventData
	{
		public XmlDocument XmlData;
	}

	public abstract class ABalanceRequest : Request<FriendsEventData>
	{
		public int value;

		protected override void Answer(string folder, FriendsEventData data)
		{
			string file = Path.Combine(folder, "balance.txt");
			value = File.Exists(file) ? int.Parse(File.ReadAllText(file).Trim()) : 0;
			int changed = Change(value);
			if (changed < 0) throw new InvalidOperationException("insufficient funds: the balance is " + value);
			if (changed != value) File.WriteAllText(file, changed.ToString());
			value = changed;
			data.values["balance"] = value.ToString();
		}

		protected virtual int Change(int balance) { return balance; }
	}

	public class GetBalance : ABalanceRequest { }

	public class DepositCurrency : ABalanceRequest
	{
		int _amount;
		public DepositCurrency(int amount) { _amount = amount; }
		protected override int Change(int balance) { return balance + _amount; }
	}

	public class WithdrawCurrency : ABalanceRequest
	{
		int _amount;
		public WithdrawCurrency(int amount) { _amount = amount; }
		protected override int Change(int balance) { return balance - _amount; }
	}

	/// <summary>The friends named in the user's friends.txt, each as the state it saved under the game id in use.</summary>
	public class GetFriendshipList : Request<FriendsEventData>
	{
		public string[] friends = new string[0];

		protected override void Answer(string folder, FriendsEventData data)
		{
			string file = Path.Combine(folder, "friends.txt");
			List<string> states = new List<string>();
			XmlDocument xml = new XmlDocument();
			xml.AppendChild(xml.CreateElement("friends"));
			if (File.Exists(file))
				foreach (string friend in File.ReadAllLines(file))
				{
					if (friend.Trim().Length == 0) continue;
					string stateFile = StateFile(UserFolder(friend.Trim()), ApplicationSettings.STATESERVICE_GAME_ID);
					string state = File.Exists(stateFile) ? File.ReadAllText(stateFile) : string.Empty;
					states.Add(state);
					XmlElement element = xml.CreateElement("friend");
					element.SetAttribute("name", friend.Trim());
					element.InnerText = state;
					xml.DocumentElement.AppendChild(element);
				}
			friends = states.ToArray();
			data.XmlData = xml;
		}
	}
}
