// Stand-in for FastReport.Utils: object collections, settings and registered connection types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Utils
{
	/// <summary>
	/// A list of report objects.
	/// </summary>
	public class FRCollectionBase : CollectionBase
	{
		public Base this[int index]
		{
			get { return (Base)List[index]; }
		}

		public void Add(Base value)
		{
			List.Add(value);
		}

		public void Insert(int index, Base value)
		{
			List.Insert(index, value);
		}

		public void Remove(Base value)
		{
			List.Remove(value);
		}

		public void CopyTo(FRCollectionBase list)
		{
			foreach (Base item in List)
				list.Add(item);
		}
	}

	/// <summary>
	/// Settings of the report engine.
	/// </summary>
	public static class Config
	{
		private static readonly ReportSettings Settings = new ReportSettings();

		public static bool WebMode { get; set; }

		public static string TempFolder { get; set; }

		public static ReportSettings ReportSettings
		{
			get { return Settings; }
		}
	}

	public class ReportSettings
	{
		public bool ShowProgress { get; set; }
	}

	/// <summary>
	/// Connection types known to the engine, found by their name in a template.
	/// </summary>
	public static class RegisteredObjects
	{
		private static readonly List<Type> Connections = new List<Type>();

		public static void AddConnection(Type connectionType)
		{
			lock (Connections)
			{
				if (!Connections.Contains(connectionType))
					Connections.Add(connectionType);
			}
		}

		internal static Type FindConnection(string name)
		{
			lock (Connections)
			{
				return Connections.FirstOrDefault(t => t.Name == name);
			}
		}
	}
}
