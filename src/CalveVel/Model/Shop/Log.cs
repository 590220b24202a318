/*
 * Keeps shop transactions, with at most one per ID when they are added through LogTransaction,
 * which raises TransactionAdded only for a new ID. Clone and Merge rebuild a log through
 * LogTransaction, so the first transaction seen for an ID wins. ToJSON and Parse store the log as
 * a JSON object keyed by transaction ID.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Model.Shop
{
	public class Log
	{
		private List<Transaction> _transactions;

		public event Action<Transaction> TransactionAdded;

		private Log()
		{
			_transactions = new List<Transaction>();
		}

		public static Log Empty
		{
			get
			{
				var log = new Log();
				return log;
			}
		}

		public static Log Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static Log Parse(JSONObject obj)
		{
			Log log = new Log();
			// Keys are ignored, and each value is parsed and added directly, without the ID check
			// or the event.
			foreach (var kvp in obj)
			{
				log._transactions.Add(Transaction.Parse(kvp.Value.Obj));
			}
			return log;
		}

		/// <summary>
		/// log1's entries come first. An entry from log2 whose ID is already present is skipped, so
		/// log1 wins on conflicts.
		/// </summary>
		public static Log Merge(Log log1, Log log2)
		{
			Log newLog = log1.Clone();
			for (int i = 0; i < log2._transactions.Count; i++)
			{
				newLog.LogTransaction(log2._transactions[i].Clone());
			}
			return newLog;
		}
		
		public void LogTransaction(Transaction transaction)
		{
			var idx = _transactions.FindIndex(x => x.ID == transaction.ID);
			if (idx < 0)
			{
				_transactions.Add(transaction);
				if (TransactionAdded != null)
					TransactionAdded(transaction);
			}
		}

		public IEnumerable<Transaction> GeTransactions()
		{
			return _transactions;
		}

		public Transaction Find(string id)
		{
			return _transactions.Find(x => x.ID == id);
		}

		public JSONObject ToJSON()
		{
			JSONObject json = new JSONObject();
			for (int i = 0; i < _transactions.Count; i++)
			{
				json.Add(_transactions[i].ID, _transactions[i].ToJSON());
			}
			return json;
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}

		public Log Clone()
		{
			// The new log starts with no TransactionAdded handlers, so copying raises no events.
			var log = new Log();
			for (int i = 0; i < _transactions.Count; i++)
			{
				log.LogTransaction(_transactions[i].Clone());
			}
			return log;
		}

		public override bool Equals(object obj)
		{
			var other = obj as Log;
			if (other == null)
			{
				return false;
			}

			return Equals(other);
		}

		protected bool Equals(Log other)
		{
			return Equals(_transactions, other._transactions);
		}

		public override int GetHashCode()
		{
			return (_transactions == null ? 0 : _transactions.GetHashCode());
		}
	}
}
