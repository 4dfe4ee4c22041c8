using System;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.ErrorHandling;
using TalbeVia.Diagnostics;

namespace TalbeVia.Connection
{
	public static class ITalbeViaConnectionExtenders
	{
		/// <summary>
		/// Returns default(T) for both a null array and an empty one, so callers cannot tell "no
		/// array" from "no elements"; otherwise returns the element at index 0.
		/// </summary>
		internal static T _FirstOrDefault<T>(this T[] collection)
		{
			if (collection == null || collection.Length == 0)
				return default(T);
			return collection[0];
		}

		/// <summary>
		/// Counts every row the server call returned, from the return value plus all out
		/// parameters. A null result counts as 0 rows rather than throwing.
		/// </summary>
		internal static int _GetRowCount(this CallMethodResult result)
		{
			if (result == null) return 0;
			// The return value is counted first, then each out-parameter value is added, so one
			// call returning a DataSet and also a DataTable out parameter reports both.
			int retval = GetRowCount(result.ReturnValue);
			// OutParameters may be null when the call had none; only its values are read, and the
			// keys are ignored.
			if (result.OutParameters != null)
			{
				foreach (var val in result.OutParameters.Values)
				{
					retval += GetRowCount(val);
				}
			}
			return retval;
		}

		/// <summary>
		/// Only DataTable and DataSet contribute rows. Null, scalars and any other type count as 0,
		/// so the total never fails on an unexpected value.
		/// </summary>
		private static int GetRowCount(object returnValue)
		{
			// DataTable is tested before DataSet. A table that belongs to a set is counted here on
			// its own, not through its owning set.
			DataTable dt = returnValue as DataTable;
			if (dt != null)
				return dt.Rows.Count;
			DataSet ds = returnValue as DataSet;
			if (ds == null) return 0;
			// Sums the rows of all tables in the set. For example, tables with 3, 0 and 5 rows
			// give 8. An empty set gives 0. The LINQ int Sum is checked and throws
			// OverflowException if the total exceeds int.MaxValue.
			return ds.Tables.Cast<DataTable>().Sum(t => t.Rows.Count);
		}


		/// <summary>
		/// Αυθεντικοποίηση τού <see cref="ITalbeViaConnection"/> στον εξυπηρετητή με την επιλογή TalbeVia.
		/// Μετά από αυτήν την κλήση, σε περίπτωση επιτυχίας, ο εξυπηρετητής θα είναι διαθέσιμος για την επικοινωνία
		/// αποθηκεύοντας το αποτέλεσμα στην προεπιλεγμένη-διαμορφώσιμη θέση αποθήκευσης-προσωρινής μνήμης των <see cref="System.Net.ICredentials"/>.
		/// Επακόλουθα, για την ίδρυση τού ελέγχου ταυτότητας, μπορούν να χρησιμοποιηθούν τα <see cref="System.Net.ICredentials"/> που υπάρχουν αποθηκευμένα, με είσοδο το URL τού εξυπηρετητή.
		/// </summary>
		/// <param name="conn">Το target <see cref="ITalbeViaConnection"/>.</param>
		/// <param name="login">Το όνομα τού χρήστη.</param>
		/// <param name="password">Ο κωδικός τού χρήστη.</param>
		/// <exception cref="InvalidOperationException">Δεν έχει αρχικοποιηθεί το WCF κανάλι επικοινωνίας.</exception>
		/// <exception cref="CommunicationException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή.</exception>
		/// <exception cref="TimeoutException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή μέσα σε συγκεκριμένο διάστημα.</exception>
		/// <exception cref="TalbeViaAuthenticationException">Ο χρήστης δεν είναι εξουσιοδοτημένος.</exception>
		public static void Authenticate(this ITalbeViaConnection conn, string login, string password)
		{
			var ad = new AuthenticationData();
			ad.Login = login;
			ad.Password = password;
			ad.IsWindowsAuthentication = false;
			// Password login with no client version string (null) and the default client type.
			conn.Authenticate(ad, null, ClientType.TalbeVia);
		}

		/// <summary>
		/// Αυθεντικοποίηση τού <see cref="ITalbeViaConnection"/> στον εξυπηρετητή.
		/// Μετά από αυτήν την κλήση, σε περίπτωση επιτυχίας, ο εξυπηρετητής θα είναι διαθέσιμος για την επικοινωνία
		/// αποθηκεύοντας το αποτέλεσμα στην προεπιλεγμένη-διαμορφώσιμη θέση αποθήκευσης-προσωρινής μνήμης των <see cref="System.Net.ICredentials"/>.
		/// Επακόλουθα, για την ίδρυση τού ελέγχου ταυτότητας, μπορούν να χρησιμοποιηθούν τα <see cref="System.Net.ICredentials"/> που υπάρχουν αποθηκευμένα, με είσοδο το URL τού εξυπηρετητή.
		/// </summary>
		/// <param name="conn">Το target <see cref="ITalbeViaConnection"/>.</param>
		/// <param name="login">Το όνομα τού χρήστη.</param>
		/// <param name="password">Ο κωδικός τού χρήστη.</param>
		/// <param name="agent">Το <see cref="ClientType"/> που χρησιμοποιεί για να συνδεθεί.</param>
		/// <exception cref="InvalidOperationException">Δεν έχει αρχικοποιηθεί το WCF κανάλι επικοινωνίας.</exception>
		/// <exception cref="CommunicationException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή.</exception>
		/// <exception cref="TimeoutException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή μέσα σε συγκεκριμένο διάστημα.</exception>
		/// <exception cref="TalbeViaAuthenticationException">Ο χρήστης δεν είναι εξουσιοδοτημένος.</exception>
		public static void Authenticate(this ITalbeViaConnection conn, string login, string password, ClientType agent)
		{
			var ad = new AuthenticationData();
			ad.Login = login;
			ad.Password = password;
			ad.IsWindowsAuthentication = false;
			// Same as the two-argument overload, but the caller chooses the client type; the
			// version is still null.
			conn.Authenticate(ad, null, agent);
		}

		/// <summary>
		/// Αυθεντικοποίηση τού <see cref="ITalbeViaConnection"/> στον εξυπηρετητή.
		/// </summary>
		/// <param name="conn">Το target <see cref="ITalbeViaConnection"/>.</param>
		/// <param name="login">Το όνομα τού χρήστη.</param>
		/// <param name="password">Ο κωδικός τού χρήστη.</param>
		/// <param name="version">Η έκδοση+build τού Client.</param>
		/// <param name="windowsAuthentication">Αν ορίζεται <c>true</c> τότε θα επιχειρήσει να συνδεθεί στον εξυπηρετητή με διαπιστευτήρια τα οποία έχουν αρχικοποιηθεί ως τώρα.</param>
		/// <exception cref="InvalidOperationException">Δεν έχει αρχικοποιηθεί το WCF κανάλι επικοινωνίας.</exception>
		/// <exception cref="CommunicationException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή.</exception>
		/// <exception cref="TimeoutException">Δεν ήταν δυνατή η επαφή με τον εξυπηρετητή μέσα σε συγκεκριμένο διάστημα.</exception>
		/// <exception cref="TalbeViaAuthenticationException">Ο χρήστης δεν είναι εξουσιοδοτημένος.</exception>
		public static void Authenticate(this ITalbeViaConnection conn, string login, string password, string version, bool windowsAuthentication)
		{
			var ad = new AuthenticationData();
			ad.Login = login;
			ad.Password = password;
			// When windowsAuthentication is true, the login and password are still sent unchanged.
			// How they are used is decided inside conn.Authenticate.
			ad.IsWindowsAuthentication = windowsAuthentication;
			// This is the only overload that forwards a version; the client type is fixed to
			// ClientType.TalbeVia.
			conn.Authenticate(ad, version, ClientType.TalbeVia);
		}
	}
}
